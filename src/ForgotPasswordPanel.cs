/*
 * Handles the forgot-password form. Submit or the Enter key trims the email, checks it locally,
 * sends it to the server and shows the reply in a message panel. The form closes after the user
 * dismisses a success message. Local failures are written to txtMessage instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgotPasswordPanel : MonoBehaviour
{
    #region INSPECTOR_VARIABLES

    public InputField inputFieldEmail;
    public Text txtMessage;

    #endregion

    #region PRIVATE_MEMBER_VARIABLES

    #endregion

    #region UNITY_CALLBACKS

    private void OnEnable()
    {
        txtMessage.text = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {

        // Enter submits the form from the keyboard while no request or message is open.
        if ((Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            && !UIManager.Instance.IsLoadingSomething && !UIManager.Instance.IsMessagePanelOpen)
        {
            OnSubmitButtonTap();
        }

    }


    #endregion

    #region PRIVATE_METHODS
    #endregion

    #region PUBLIC_METHODS
    #endregion

    #region BUTTON_TAPS

    public void OnSubmitButtonTap()
    {

        txtMessage.text = string.Empty;

        // The trimmed email is sent, and IsEmailValid checks it trimmed too.
        string email = inputFieldEmail.text.Trim();

        if (string.IsNullOrEmpty(email))
        {
            txtMessage.text = "Email is empty.";
        }
        else if (IsEmailValid())
        {
            UIManager.Instance.DisplayLoader("Please wait..");

            PokerAPIManager.Instance.ForgotPassword(email, (socket, packet, args) =>
             {

                 Debug.Log(packet.ToString());

                 UIManager.Instance.HideLoader();

                 // This reply is read with JSONArray and JSON_Object rather than SimpleJSON; the
                 // first array element carries message and status.
                 JSONArray objects = new JSONArray(packet.ToString());
                 JSON_Object obj = objects.getJSONObject(0);

                 UIManager.Instance.DisplayMessagePanel(obj.getString("message"), () =>
                 {
                     if (obj.getString("status").Equals("success"))
                     {
                         this.Close();
                     }
                 });

             });
        }
        else
        {
            txtMessage.text = "Email is invalid.";
        }
    }



    #endregion

    #region GETTER_SETTER_METHODS
    #endregion

    /// <summary>
    /// Reads and trims the input field itself rather than taking the email as a parameter.
    /// </summary>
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

        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
        System.Text.RegularExpressions.Match match = regex.Match(email);
        if (!match.Success)
        {
            return false;
        }

        return true;
    }
}
