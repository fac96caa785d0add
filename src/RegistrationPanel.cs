/*
 * Collects a new account's details, checks them in a fixed order and, when all pass, sends them
 * through PokerAPIManager.RegisterPlayer. Each failed check writes one message to txtMessage and
 * starts RemoveMessage to clear it after a second. The server's reply is always shown in a message
 * panel, and only a success status closes the form when that message is dismissed. Closing the
 * panel, by success or Cancel, re-enables the login form that LoginPanel hid.
 */
using System.Collections;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using SimpleJSON;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class RegistrationPanel : Singleton<RegistrationPanel>
{
    #region Public Data Members

    public Text txtTitle;

    [Header("- Fields -")]
    public InputField inputFieldFirstName;
    public InputField inputFieldLastName;
    public InputField inputFieldEmail;
    public InputField inputFieldUsername;
    public InputField inputFieldPassword;
    public InputField inputFieldConfirmPassword;
    public InputField inputFieldMobile;
    public Dropdown ddGender;
    public Text txtMessage;
    public Button btnRegister;
    public Button btnCancel;

    public Button btnPreview;
    public Image imgPreviewScreen;

    #endregion

    #region Private Data Members

    private bool _isPreviewOpen;

    #endregion

    #region Setter/Getter Methods
    public bool IsPreviewOpen
    {
        get
        {
            return _isPreviewOpen;
        }
        set
        {
            _isPreviewOpen = value;
            imgPreviewScreen.gameObject.SetActive(_isPreviewOpen);
            btnPreview.GetComponentInChildren<Text>().text = "PREVIEW\n" + (_isPreviewOpen ? "OFF" : "ON");
        }
    }
    #endregion

    #region Unity System Methods

    /// <summary>
    /// Each activation rebuilds the gender options and empties every field, so a reopened form
    /// starts blank with "Male" selected.
    /// </summary>
    private void OnEnable()
    {
        btnPreview.gameObject.SetActive(UIManager.Instance.canPreviewUI);
        IsPreviewOpen = false;

        //Gender Dropdown
        ddGender.ClearOptions();
        // Clearing the options first keeps repeated activations from stacking duplicates. The
        // order Male, Female, Other must match the indices GetSelectedGenderString maps.
        List<Dropdown.OptionData> optionList = new List<Dropdown.OptionData>();
        optionList.Add(new Dropdown.OptionData() { text = "Male" });
        optionList.Add(new Dropdown.OptionData() { text = "Female" });
        optionList.Add(new Dropdown.OptionData() { text = "Other" });
        ddGender.AddOptions(optionList);

        ResetAllInputFields();
    }

    private void OnDisable()
    {
        // Restores the login form that LoginPanel.OnRegisterButtonTap hid, whichever way this
        // panel closes.
        UIManager.Instance.loginPanel.loginObject.SetActive(true);
    }

    #endregion

    #region Buttons Methods

    /// <summary>
    /// Email and username are trimmed before checking and sending; names, passwords and mobile are
    /// used exactly as typed.
    /// </summary>
    public void OnRegisterButtonTap()
    {
        string firstName = inputFieldFirstName.text;
        string lastName = inputFieldLastName.text;
        string email = inputFieldEmail.text.Trim();
        string username = inputFieldUsername.text.Trim();
        string password = inputFieldPassword.text;
        string confirmPassword = inputFieldConfirmPassword.text;
        string mobile = inputFieldMobile.text;

        SoundManager.Instance.PlayButtonSound();
        // A message of an earlier tap is not cleared early by its RemoveMessage.
        StopAllCoroutines();

        // Only the first failing check reports. For example, a valid email with a 5-character
        // password stops at the length check and never reaches the confirmation comparison.
        if (string.IsNullOrEmpty(firstName))
        {
            txtMessage.text = "First name is empty.";
            StartCoroutine(RemoveMessage());
        }
        else if (string.IsNullOrEmpty(lastName))
        {
            txtMessage.text = "Last name is empty.";
            StartCoroutine(RemoveMessage());
        }
        else if (string.IsNullOrEmpty(email))
        {
            txtMessage.text = "Email is empty.";
            StartCoroutine(RemoveMessage());
        }
        else if (!IsEmailValid())
        {
            txtMessage.text = "Email is invalid.";
            StartCoroutine(RemoveMessage());
        }
        else if (string.IsNullOrEmpty(username))
        {
            txtMessage.text = "Username is empty.";
            StartCoroutine(RemoveMessage());
        }
        else if (string.IsNullOrEmpty(password))
        {
            txtMessage.text = "Password is empty.";
            StartCoroutine(RemoveMessage());
        }
        else if (password.Length < 6)
        {
            txtMessage.text = "Password must be at least 6 characters.";
            StartCoroutine(RemoveMessage());
        }
        else if (string.IsNullOrEmpty(confirmPassword))
        {
            txtMessage.text = "Confirm password is empty.";
            StartCoroutine(RemoveMessage());
        }
        else if (!password.Equals(confirmPassword))
        {
            txtMessage.text = "Password not matched.";
            StartCoroutine(RemoveMessage());
        }
        else if (string.IsNullOrEmpty(mobile))
        {
            txtMessage.text = "Mobile is empty.";
            StartCoroutine(RemoveMessage());
        }
        else if (inputFieldMobile.text.Length < 10)
        {
            // A mobile shorter than 10 characters, such as "98765", lands here; only the length is
            // checked, not which characters were typed.
            txtMessage.text = "Mobile is invalid.";
            StartCoroutine(RemoveMessage());
        }
        else
        {
            // The loader shown here is hidden by the reply callback.
            txtMessage.text = string.Empty;
            UIManager.Instance.DisplayLoader("Please wait..");
            PokerAPIManager.Instance.RegisterPlayer(
                firstName,
                lastName,
                email,
                username,
                password,
                mobile,
                GetSelectedGenderString(),
                delegate (Socket socket, Packet packet, object[] args)
                {
                    Log(packet.ToString());
                    UIManager.Instance.HideLoader();
                    // The reply is parsed with SimpleJSON, and its first element is written back
                    // to JSON text for JsonUtility to read into a PokerEventResponse.
                    JSONNode resp = JSON.Parse(packet.ToString());

                    PokerEventResponse registrationResp = JsonUtility.FromJson<PokerEventResponse>(resp[0].ToString());
                    UIManager.Instance.DisplayMessagePanel(registrationResp.message, () =>
                    {
                        // The status is checked only when the message is dismissed, so a failed
                        // registration keeps the form and its entries for correction.
                        if (registrationResp.status.Equals("success"))
                        {
                            MyExtension.Close(this);
                        }
                    });
                }
            );
        }
    }

    public void OnCancelButtonTap()
    {
        MyExtension.Close(this);
        SoundManager.Instance.PlayButtonSound();
    }

    public void OnPreviewButtonTap()
    {
        IsPreviewOpen = !IsPreviewOpen;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Maps the dropdown index to the text sent to the server: 0 is Male, 1 is Female, 2 is Other,
    /// and anything else gives an empty string.
    /// </summary>
    private string GetSelectedGenderString()
    {
        switch (ddGender.value)
        {
            case 0:
                return "Male";
            case 1:
                return "Female";
            case 2:
                return "Other";
            default:
                return string.Empty;
        }
    }

    private string GetGender()
    {
        switch (ddGender.value)
        {
            case 0:
                return "Male";
            case 1:
                return "Female";
            case 2:
                return "Other";
        }
        return string.Empty;
    }

    private bool IsEmailValid()
    {
        string email = inputFieldEmail.text.Trim();
        if (email.Contains("@") && email.Contains("."))
        {
            if (Mathf.Abs(email.IndexOf("@") - email.IndexOf(".")) == 1)
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
        Match match = regex.Match(email);
        if (!match.Success)
        {
            return false;
        }
        return true;
    }

    private void ResetAllInputFields()
    {
        inputFieldFirstName.text = string.Empty;
        inputFieldLastName.text = string.Empty;
        inputFieldEmail.text = string.Empty;
        inputFieldUsername.text = string.Empty;
        inputFieldPassword.text = string.Empty;
        inputFieldConfirmPassword.text = string.Empty;
        inputFieldMobile.text = string.Empty;
        ddGender.value = 0;
        txtMessage.text = string.Empty;
    }

    /// <summary>
    /// Clears the message after one second unless StopAllCoroutines in OnRegisterButtonTap cancels
    /// it first.
    /// </summary>
    private IEnumerator RemoveMessage()
    {
        yield return new WaitForSeconds(1f);
        txtMessage.text = string.Empty;
    }

    #endregion
}
