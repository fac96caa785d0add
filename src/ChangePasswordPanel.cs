/*
 * Changes the account password. It validates the three input fields locally, then sends the old
 * and new passwords to the server and reports the reply in a message panel. Each time the panel is
 * enabled it clears the fields and hides the preview image. The preview button appears only when
 * UIManager allows UI preview.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class ChangePasswordPanel : Singleton<ChangePasswordPanel>
{
    #region INSPECTOR_VARIABLES

    public Text txtTitle;
    public InputField inputFieldOldPassword;
    public InputField inputFieldNewPassword;
    public InputField inputFieldConfirmPassword;
    public Text txtMessage;
    public Button btnPreview;
    public Image imgPreviewScreen;

    #endregion

    #region PRIVATE_MEMBER_VARIABLES

    private bool _isPreviewOpen;

    #endregion

    #region UNITY_CALLBACKS

    private void OnEnable()
    {
        btnPreview.gameObject.SetActive(UIManager.Instance.canPreviewUI);
        IsPreviewOpen = false;
        ResetAllInputFields();
    }

    private void OnDisable()
    {

    }

    #endregion

    #region PRIVATE_METHODS
    #endregion

    #region PUBLIC_METHODS
    #endregion

    #region BUTTON_TAPS

    /// <summary>
    /// The checks run in order and stop at the first failure, writing its text to txtMessage: old
    /// password present and at least 6 characters, new password present and at least 6,
    /// confirmation present and equal to the new password. For example, an old password of "abc"
    /// fails the length check before the new password is looked at.
    /// </summary>
    public void OnChangeButtonTap()
    {

        string oldPassword = inputFieldOldPassword.text;
        string newPassword = inputFieldNewPassword.text;
        string confirmPassword = inputFieldConfirmPassword.text;

        SoundManager.Instance.PlayButtonSound();

        if (string.IsNullOrEmpty(oldPassword))
        {
            txtMessage.text = "Password is empty.";
            return;
        }
        if (oldPassword.Length < 6)
        {
            txtMessage.text = "Password must be at least 6 characters.";
            return;
        }

        if (string.IsNullOrEmpty(newPassword))
        {
            txtMessage.text = "New password is empty.";
            return;
        }
        if (newPassword.Length < 6)
        {
            txtMessage.text = "Password must be at least 6 characters.";
            return;
        }

        if (string.IsNullOrEmpty(confirmPassword))
        {
            txtMessage.text = "Confirm password is empty.";
            return;
        }
        // string.Equals compares ordinally, so "Secret1" and "secret1" do not match.
        if (!newPassword.Equals(confirmPassword))
        {
            txtMessage.text = "Password not matched.";
            return;
        }

        UIManager.Instance.DisplayLoader("Please wait..");

        PokerAPIManager.Instance.ChangePassword(oldPassword, newPassword, (socket, packet, args) =>
         {
             UIManager.Instance.HideLoader();
             Log(packet.ToString());

             JSONNode msg = JSON.Parse(packet.ToString());
             PokerEventResponse resp = JsonUtility.FromJson<PokerEventResponse>(msg[0].ToString());

             // The server message is shown in every case. The panel closes only after that message
             // is dismissed, and only when the status is "success", so a failure leaves the
             // entered fields in place.
             UIManager.Instance.DisplayMessagePanel(resp.message, () =>
             {
                 if (resp.status.Equals("success"))
                 {
                     this.Close();
                 }
             });
         });
    }

    public void OnCancelButtonTap()
    {
        this.Close();
        SoundManager.Instance.PlayButtonSound();
    }

    public void OnPreviewButtonTap()
    {
        IsPreviewOpen = !IsPreviewOpen;
    }


    #endregion

    #region GETTER_SETTER_METHODS

    /// <summary>
    /// Setting the flag also shows or hides the preview image. It relabels the button with the
    /// state a tap would switch to: PREVIEW OFF while the preview is open, PREVIEW ON while it is
    /// closed.
    /// </summary>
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

    /// <summary>
    /// This also clears txtMessage, so a validation message from an earlier visit does not remain.
    /// </summary>
    private void ResetAllInputFields()
    {
        inputFieldOldPassword.text = string.Empty;
        inputFieldNewPassword.text = string.Empty;
        inputFieldConfirmPassword.text = string.Empty;
        txtMessage.text = string.Empty;
    }
}
