/*
 * Drives the login screen. When shown, it connects the socket if needed and checks the typed
 * username and password. It then sends them through PokerAPIManager.Login and, on a success
 * response, stores the player, swaps to the lobby and saves or drops the remembered credentials in
 * DataManager. Once the socket connects, a remembered account logs in at once, using the fields
 * that ResetAllInputFields filled from DataManager. Tab and Enter mirror the form's controls, but
 * only while no other overlay panel or loader is up.
 */
using System.Collections;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginPanel : Singleton<LoginPanel>
{
    #region Public Data Members

    public Text txtTitle;
    public GameObject loginObject;

    [Header("- Fields -")]
    public InputField inputFieldUsername;
    public InputField inputFieldPassword;
    public Toggle toggleRememberMe;
    public Text txtMessage;
    public Button btnLogin;
    public Button btnRegister;
    public bool fblogin = false;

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
        // Setting the flag also updates the UI. The overlay image follows the value, and the
        // button label names the next action, so true gives "PREVIEW\nOFF" and false gives
        // "PREVIEW\nON".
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
    /// Unity calls Start after the first OnEnable. In the editor, these values therefore replace
    /// what OnEnable's ResetAllInputFields set on first activation; later activations run only
    /// OnEnable.
    /// </summary>
    private void Start()
    {
        UIManager.Instance.registrationPanel.Close();

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            inputFieldUsername.text = "demo_user";
            inputFieldPassword.text = "<PASSWORD>";
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // Nothing to do here.
        }
        else
        {
            ResetAllInputFields();
        }
    }

    /// <summary>
    /// Runs on every activation, so the fields, the preview state and the connection check are
    /// redone each time the login screen comes back.
    /// </summary>
    private void OnEnable()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            inputFieldUsername.text = "demo_user";
            inputFieldPassword.text = "<PASSWORD>";
        }

        btnPreview.gameObject.SetActive(UIManager.Instance.canPreviewUI);

        logEnabled = true;

        IsPreviewOpen = false;

        StartCoroutine("CheckSocketConnection");

        // Runs after the editor defaults above, so remembered credentials, or empty fields, take
        // their place.
        ResetAllInputFields();

        // A connection is started only when there is no manager or its state is not Open. The
        // handlers are then registered on the manager left by connectToSocket, so this relies on
        // that call having created it.
        if (UIManager.Instance.socketManager == null || UIManager.Instance.socketManager.State != SocketManager.States.Open)
        {
            UIManager.Instance.DisplayLoader("Please wait..");
            UIManager.Instance.connectToSocket();
            UIManager.Instance.socketManager.Socket.On("connect", OnConnect);
            UIManager.Instance.socketManager.Socket.On("error", OnError);
        }
    }

    /// <summary>
    /// Removing the error handler keeps a later socket error from opening this panel's message and
    /// scene reload while the panel is hidden.
    /// </summary>
    private void OnDisable()
    {
        UIManager.Instance.socketManager.Socket.Off("error", OnError);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab and Enter are ignored while registration, forgot-password, a loader or a message
            // panel is showing, so keys typed there do not move focus or submit a login here.
            if (!UIManager.Instance.registrationPanel.gameObject.activeSelf
                && !UIManager.Instance.IsLoadingSomething
                && !UIManager.Instance.IsMessagePanelOpen
                && !UIManager.Instance.forgotPasswordPanel.gameObject.activeSelf)
            {
                // From the username field, Tab goes to the password; from anywhere else, including
                // the password, it goes back to the username.
                if (inputFieldUsername.isFocused)
                {
                    inputFieldPassword.ActivateInputField();
                }
                else
                {
                    inputFieldUsername.ActivateInputField();
                }
            }
        }
        else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            if (!UIManager.Instance.registrationPanel.gameObject.activeSelf
                && !UIManager.Instance.IsLoadingSomething
                && !UIManager.Instance.IsMessagePanelOpen
                && !UIManager.Instance.forgotPasswordPanel.gameObject.activeSelf)
            {
                OnLoginButtonTap();
            }
        }
    }
    #endregion

    #region SocketOn Methods

    /// <summary>
    /// With remember-me on, the fields already hold the stored credentials, so the login goes out
    /// without user input.
    /// </summary>
    private void OnConnect(Socket socket, Packet packet, params object[] args)
    {
        Debug.LogWarning("---> CONNECTED <---");
        UIManager.Instance.HideLoader();

        if (DataManager.IsRememberMe)
        {
            OnLoginButtonTap();
        }
    }

    private void OnError(Socket socket, Packet packet, params object[] args)
    {
        UIManager.Instance.HideLoader();
        Debug.LogError("ERROR FROM SERVER");
        // Dismissing this message reloads the current scene by build index, which starts the
        // connection attempt over.
        UIManager.Instance.DisplayMessagePanel("Server could not connect, try checking after sometime.", () =>
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        });
    }

    #endregion

    #region Buttons Methods
    /// <summary>
    /// A validation failure stops here with a message in txtMessage and no request; on a valid
    /// form, the loader stays up until the response callback hides it.
    /// </summary>
    public void OnLoginButtonTap()
    {
        SoundManager.Instance.PlayButtonSound();

        fblogin = false;
        if (IsLoginDetailValid())
        {
            string username = inputFieldUsername.text;
            string password = inputFieldPassword.text;

            UIManager.Instance.DisplayLoader("Please wait..");
            PokerAPIManager.Instance.Login(username, password, delegate (Socket socket, Packet packet, object[] args)
            {
                Log("login response  : " + packet.ToString());
                UIManager.Instance.HideLoader();
                // The packet is read as a JSON array whose first element is the event's JSON text,
                // which JsonUtility turns into a response with a PlayerLoginResponse result.
                JSONArray jArray = new JSONArray(packet.ToString());
                PokerEventResponse<PlayerLoginResponse> resp = JsonUtility.FromJson<PokerEventResponse<PlayerLoginResponse>>(jArray.getString(0));
                if (resp.status.Equals("success"))
                {
                    // Player info and id are stored globally before the lobby opens, so the lobby
                    // and the profile panel can read them.
                    Constants.Player.PlayerInfo = resp.result;
                    PokerAPIManager.Instance.playerId = resp.result.id;
                    UIManager.Instance.loginPanel.Close();
                    UIManager.Instance.lobbyPanel.Open();
                    // Remember-me is decided only on a successful login. An unchecked box clears
                    // the flag, so the next ResetAllInputFields empties the fields.
                    if (toggleRememberMe.isOn)
                    {
                        DataManager.IsRememberMe = true;
                        DataManager.Username = username;
                        DataManager.Password = password;
                    }
                    else
                    {
                        DataManager.IsRememberMe = false;
                    }
                }
                else
                {
                    UIManager.Instance.DisplayMessagePanel(resp.message, null);
                }
            });
        }
    }

    public void OnRegisterButtonTap()
    {
        UIManager.Instance.registrationPanel.Open();
        loginObject.SetActive(false);
        SoundManager.Instance.PlayButtonSound();
    }


    public void OnFacebookButtonTap()
    {
        fblogin = true;
    }

    public void OnForgotPasswordButtonTap()
    {
        UIManager.Instance.forgotPasswordPanel.Open();
    }

    public void OnPreviewButtonTap()
    {
        IsPreviewOpen = !IsPreviewOpen;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Checks stop at the first failure: a username empty after trimming, an empty password, then a
    /// password under 6 characters, so "abcde" fails and "abcdef" passes. The untrimmed username is
    /// what gets sent.
    /// </summary>
    private bool IsLoginDetailValid()
    {
        txtMessage.text = string.Empty;

        string username = inputFieldUsername.text;
        string password = inputFieldPassword.text;

        if (string.IsNullOrEmpty(username.Trim()))
        {
            txtMessage.text = "Username is empty.";
            txtMessage.color = Color.white;
            return false;
        }
        else if (string.IsNullOrEmpty(password))
        {
            txtMessage.text = "Password is empty.";
            txtMessage.color = Color.white;
            return false;
        }
        else if (password.Length < 6)
        {
            txtMessage.text = "Password must be at least 6 characters.";
            txtMessage.color = Color.white;
            return false;
        }
        return true;
    }

    /// <summary>
    /// With remember-me on, the fields are filled from DataManager and txtMessage is kept;
    /// otherwise both fields and the message are cleared.
    /// </summary>
    private void ResetAllInputFields()
    {
        if (DataManager.IsRememberMe)
        {
            inputFieldUsername.text = DataManager.Username;
            inputFieldPassword.text = DataManager.Password;
        }
        else
        {
            inputFieldUsername.text = string.Empty;
            inputFieldPassword.text = string.Empty;
            txtMessage.text = string.Empty;
        }
    }

    IEnumerator CheckSocketConnection()
    {
        yield return 0;
    }
    #endregion
}
