/*
 * Edits the signed-in player's profile. On enable it fills the form from the stored player info
 * and copies the lobby avatar. A new picture comes from a fixed texture in the editor or from the
 * native picker on Android and iOS. The update button validates the fields in order before sending
 * them, with the current avatar texture, to the API. On a success reply the server's player record
 * replaces the stored one, the panel closes and the profile image is fetched again. A preview
 * toggle shows or hides an overlay image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;
using SimpleJSON;

public class UpdateProfilePanel : Singleton<UpdateProfilePanel>
{
    public Text txtTitle;

    public InputField inputFieldFirstName;
    public InputField inputFieldLastName;
    public InputField inputFieldEmail;
    public InputField inputFieldUsername;
    public InputField inputFieldMobile;

    public Dropdown ddGender;

    public Image imgPlayerProfile;

    public Text txtMessage;

    public Texture2D textureProfileUpdate;

    public Button btnPreview;
    public Image imgPreviewScreen;

    /// <summary>
    /// Tells UpdateProfile whether the avatar was picked during this showing of the panel. It is
    /// cleared on both enable and disable.
    /// </summary>
    private bool isProfileImageChanged;

    private bool _isPreviewOpen;

    private void OnEnable()
    {
        // The preview button appears only when UIManager allows it. Setting IsPreviewOpen here
        // also hides the overlay and sets the button label.
        btnPreview.gameObject.SetActive(UIManager.Instance.canPreviewUI);
        IsPreviewOpen = false;

        imgPlayerProfile.sprite = UIManager.Instance.lobbyPanel.imgPlayerProfile.sprite;

        SetInputFieldsAsProfile();

        isProfileImageChanged = false;
    }

    private void OnDisable()
    {
        isProfileImageChanged = false;
    }

    public void OnUpdateProfilePicButtonTap()
    {
        Log("OnUpdateProfilePicButtonTap");
        SoundManager.Instance.PlayButtonSound();

        // In the editor the texture is applied at once. On platforms other than the two editors,
        // Android and iOS, the tap does nothing.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            isProfileImageChanged = true;

            Texture2D texture = UIManager.Instance.ttt;
            imgPlayerProfile.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ImagePickerManager.GetInstance().PickImage();
        }
    }

    public void OnImagePickerImagePicked(Texture2D texture)
    {
        isProfileImageChanged = true;

        // Uses the full texture with a bottom-left pivot.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        if (sprite != null)
        {
            imgPlayerProfile.sprite = sprite;
        }
        // Kept on the panel, but the upload reads imgPlayerProfile.sprite.texture instead.
        textureProfileUpdate = texture;
    }

    public void OnUpdateButtonTap()
    {
        string firstName = inputFieldFirstName.text;
        string lastName = inputFieldLastName.text;
        string email = inputFieldEmail.text;
        string username = inputFieldUsername.text;
        string mobile = inputFieldMobile.text;

        SoundManager.Instance.PlayButtonSound();

        // Checks run in fixed order, and only the first failure is shown. RemoveMessage clears it
        // after a second, and nothing is sent.
        if (string.IsNullOrEmpty(firstName))
        {
            txtMessage.text = "First name is empty.";
            StartCoroutine(RemoveMessage());
            return;
        }

        if (string.IsNullOrEmpty(lastName))
        {
            txtMessage.text = "Last name is empty.";
            StartCoroutine(RemoveMessage());
            return;
        }

        if (string.IsNullOrEmpty(email))
        {
            txtMessage.text = "Email is empty.";
            StartCoroutine(RemoveMessage());
            return;
        }
        else if (!IsEmailValid())
        {
            txtMessage.text = "Email is invalid.";
            StartCoroutine(RemoveMessage());
            return;
        }

        if (string.IsNullOrEmpty(username))
        {
            txtMessage.text = "Username is empty.";
            StartCoroutine(RemoveMessage());
            return;
        }

        if (string.IsNullOrEmpty(mobile))
        {
            txtMessage.text = "Mobile is empty.";
            StartCoroutine(RemoveMessage());
            return;
        }
        else if (inputFieldMobile.text.Length < 10)
        {
            txtMessage.text = "Mobile is invalid.";
            StartCoroutine(RemoveMessage());
            return;
        }

        // The loader stays up until the reply callback hides it.
        UIManager.Instance.DisplayLoader("Please wait..");
        PokerAPIManager.Instance.UpdateProfile(firstName, lastName, email, username, mobile, GetGender(), imgPlayerProfile.sprite.texture, isProfileImageChanged, (socket, packet, args) =>
        {
            Log(packet.ToString());
            UIManager.Instance.HideLoader();

            // The packet text is a JSON array whose first element is the response JSON as a
            // string, which JsonUtility then deserializes.
            JSONArray data = new JSONArray(packet.ToString());

            PokerEventResponse<PlayerLoginResponse> resp = JsonUtility.FromJson<PokerEventResponse<PlayerLoginResponse>>(data.getString(0));
            UIManager.Instance.DisplayMessagePanel(resp.message, () =>
            {
                // Runs inside the callback handed to DisplayMessagePanel, so stored info changes
                // only when that callback is invoked.
                if (resp.status.Equals("success"))
                {
                    Constants.Player.PlayerInfo.firstname = firstName;
                    Constants.Player.PlayerInfo.lastname = lastName;
                    Constants.Player.PlayerInfo.mobile = mobile;
                    Constants.Player.PlayerInfo.gender = GetGender();
                    // Replaces the whole PlayerInfo, so the values in effect afterward are the
                    // server's, not the four written just above.
                    Constants.Player.PlayerInfo = resp.result;
                    this.Close();
                    PokerAPIManager.Instance.GetProfileImage();
                }
            });
        });
    }

    public void OnCancelButtonTap()
    {
        this.Close();
        SoundManager.Instance.PlayButtonSound();
    }

    #region PREVIEW_TOGGLE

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
            // The label names what the next tap does: "PREVIEW\nOFF" while open, "PREVIEW\nON"
            // while closed.
            btnPreview.GetComponentInChildren<Text>().text = "PREVIEW\n" + (_isPreviewOpen ? "OFF" : "ON");
        }
    }

    public void OnPreviewButtonTap()
    {
        IsPreviewOpen = !IsPreviewOpen;
    }

    #endregion PREVIEW_TOGGLE

    private void SetInputFieldsAsProfile()
    {
        // Options are rebuilt on each enable so they do not pile up. Their order (Male 0, Female
        // 1, Other 2) must match GetGender.
        ddGender.ClearOptions();
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        options.Add(new Dropdown.OptionData() { text = "Male" });
        options.Add(new Dropdown.OptionData() { text = "Female" });
        options.Add(new Dropdown.OptionData() { text = "Other" });
        ddGender.AddOptions(options);

        inputFieldFirstName.text = Constants.Player.PlayerInfo.firstname;
        inputFieldLastName.text = Constants.Player.PlayerInfo.lastname;
        inputFieldEmail.text = Constants.Player.PlayerInfo.email;
        inputFieldUsername.text = Constants.Player.PlayerInfo.username;
        inputFieldMobile.text = Constants.Player.PlayerInfo.mobile;

        // Any other stored gender, including empty, falls back to index 0. A null gender throws at
        // the first Equals.
        int genderIndex = 0;
        if (Constants.Player.PlayerInfo.gender.Equals("Male"))
        {
            genderIndex = 0;
        }
        else if (Constants.Player.PlayerInfo.gender.Equals("Female"))
        {
            genderIndex = 1;
        }
        else if (Constants.Player.PlayerInfo.gender.Equals("Other"))
        {
            genderIndex = 2;
        }
        ddGender.value = genderIndex;

        txtMessage.text = string.Empty;

        // Email and username are read-only here and are faded to half alpha instantly (duration 0,
        // ignoring time scale).
        inputFieldEmail.interactable = inputFieldUsername.interactable = false;
        inputFieldEmail.textComponent.CrossFadeAlpha(0.5f, 0, true);
        inputFieldUsername.textComponent.CrossFadeAlpha(0.5f, 0, true);
    }

    #region VALIDATION

    bool IsEmailValid()
    {
        string email = inputFieldEmail.text;
        // Rejects text without both "@" and "." and text whose first "@" and first "." are
        // adjacent: in "a@.com" they sit at 1 and 2, so it fails.
        if (email.Contains("@") && email.Contains("."))
        {
            if (Mathf.Abs(email.IndexOf("@") - email.IndexOf(".")) == 1)
                return false;
        }
        else
        {
            return false;
        }

        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
        System.Text.RegularExpressions.Match match = regex.Match(email);
        if (!match.Success)
        {
            return false;
        }
        return true;
    }

    string GetGender()
    {
        // Inverse of the option order; any other index gives an empty string.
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

    #endregion VALIDATION

    #region UI_HELPER

    /// <summary>
    /// Clears every field and the message, and puts gender back to index 0.
    /// </summary>
    void ResetAllInputFields()
    {
        inputFieldFirstName.text = string.Empty;
        inputFieldLastName.text = string.Empty;
        inputFieldEmail.text = string.Empty;
        inputFieldUsername.text = string.Empty;
        inputFieldMobile.text = string.Empty;
        ddGender.value = 0;
        txtMessage.text = string.Empty;
    }

    IEnumerator RemoveMessage()
    {
        // Waits one second of scaled time, then clears whatever message is shown at that moment.
        yield return new WaitForSeconds(1);

        txtMessage.text = string.Empty;
    }

    #endregion UI_HELPER
}
