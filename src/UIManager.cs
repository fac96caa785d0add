using System;
using BestHTTP.SocketIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene's panels and the one connection to the game server, with its "/omaha" and
/// "/tournament" namespaces, and shows the shared loader, message box and confirmation box.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    #region DELEGATE

    /// <summary>
    /// Raised when the server changes the player's chips outside a table; PlayerInfo.chips holds the
    /// new balance.
    /// </summary>
    public static event Action updateChips;

    #endregion

    #region Public Data Members

    [Header("Panels")]
    public LoginPanel loginPanel;
    public RegistrationPanel registrationPanel;
    public ForgotPasswordPanel forgotPasswordPanel;
    public LobbyPanel lobbyPanel;
    public TexasGameManager texasGamePanel;
    public ProfilePanel profilePanel;
    public UpdateProfilePanel updateProfilePanel;
    public ChangePasswordPanel changePasswordPanel;
    public InAppPanel inAppPanel;
    public HistoryPanel historyPanel;
    public TournamentWinnerPanel tournamentWinnerPanel;

    [Header("Loader")]
    public GameObject loaderPanel;
    public Text txtLoader;

    [Header("Message")]
    public GameObject messagePanel;
    public Text txtMessage;

    [Header("Confirmation")]
    public GameObject confirmationPanel;
    public Text txtConfirmation;

    [Header("Others")]
    public Sprite spDefaultProfileImage;

    /// <summary>
    /// Shows the panels' preview buttons.
    /// </summary>
    public bool canPreviewUI;

    /// <summary>
    /// The picture the editor takes instead of the phone's image picker.
    /// </summary>
    public Texture2D ttt;

    /// <summary>
    /// The connection; its Socket is the "/" namespace (accounts, lobby, Texas tables).
    /// </summary>
    public SocketManager socketManager;
    public Socket omahaSocket;
    public Socket texasTournamentSocket;

    #endregion

    #region Private Data Members

    private Action _onMessageOk;
    private Action _onConfirmationYes;
    private Action _onConfirmationNo;

    #endregion

    #region Setter/Getter Methods

    public bool IsLoadingSomething
    {
        get { return loaderPanel.activeSelf; }
    }

    public bool IsMessagePanelOpen
    {
        get { return messagePanel.activeSelf; }
    }

    #endregion

    #region Unity System Methods

    /// <summary>
    /// Connects before any Start runs, because PokerAPIManager.Start listens on the connection.
    /// </summary>
    private void Awake()
    {
        connectToSocket();
    }

    #endregion

    #region Socket Methods

    /// <summary>
    /// Makes the connection to Constants.PokerAPI.SocketUrl, or opens the one there is again after it
    /// closed. One on its way already is left to finish.
    /// </summary>
    public void connectToSocket()
    {
        if (socketManager == null)
        {
            socketManager = new SocketManager(new Uri(Constants.PokerAPI.SocketUrl));
            omahaSocket = socketManager["/omaha"];
            texasTournamentSocket = socketManager["/tournament"];
        }
        else if (socketManager.State == SocketManager.States.Closed)
        {
            socketManager.Open();
        }
    }

    /// <summary>
    /// Registers the events outside any table. It runs on every connect, so each handler is taken
    /// off before it is put on, never twice.
    /// </summary>
    public void registerEvent()
    {
        socketManager.Socket.Off("UpdatePlayerChips", OnUpdatePlayerChips);
        socketManager.Socket.On("UpdatePlayerChips", OnUpdatePlayerChips);
    }

    /// <summary>
    /// Payload at index 1: {playerId, chips}, the player's new balance.
    /// </summary>
    private void OnUpdatePlayerChips(Socket socket, Packet packet, params object[] args)
    {
        Log("OnUpdatePlayerChips  : " + packet.ToString());

        if (Constants.Player.PlayerInfo == null)
        {
            return;
        }

        JSONArray jsonArray = new JSONArray(packet.ToString());
        JSON_Object jsonObject = new JSON_Object(jsonArray.getString(1));

        if (jsonObject.getString("playerId") != Constants.Player.PlayerInfo.id)
        {
            return;
        }

        Constants.Player.PlayerInfo.chips = jsonObject.getLong("chips");

        if (updateChips != null)
        {
            updateChips();
        }
    }

    #endregion

    #region Loader, Message and Confirmation

    public void DisplayLoader(string message)
    {
        txtLoader.text = message;
        loaderPanel.SetActive(true);
    }

    public void HideLoader()
    {
        loaderPanel.SetActive(false);
    }

    /// <summary>
    /// Shows a message with an OK button; onOk runs after the box closes. A message shown while
    /// another is open replaces it.
    /// </summary>
    public void DisplayMessagePanel(string message, Action onOk = null)
    {
        txtMessage.text = message;
        _onMessageOk = onOk;
        messagePanel.SetActive(true);
    }

    /// <summary>
    /// Asks a yes-or-no question; the chosen action runs after the box closes.
    /// </summary>
    public void DisplayConfirmationPanel(string message, Action onYes, Action onNo)
    {
        txtConfirmation.text = message;
        _onConfirmationYes = onYes;
        _onConfirmationNo = onNo;
        confirmationPanel.SetActive(true);
    }

    public void OnMessageOkButtonTap()
    {
        Action onOk = _onMessageOk;
        _onMessageOk = null;
        messagePanel.SetActive(false);

        if (onOk != null)
        {
            onOk();
        }
    }

    public void OnConfirmationYesButtonTap()
    {
        CloseConfirmationPanel(_onConfirmationYes);
    }

    public void OnConfirmationNoButtonTap()
    {
        CloseConfirmationPanel(_onConfirmationNo);
    }

    /// <summary>
    /// Closes the box, then runs the chosen action (which may open the box again).
    /// </summary>
    private void CloseConfirmationPanel(Action chosen)
    {
        _onConfirmationYes = _onConfirmationNo = null;
        confirmationPanel.SetActive(false);

        if (chosen != null)
        {
            chosen();
        }
    }

    #endregion
}
