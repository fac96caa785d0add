/*
 * Connects the Unity client's UI to a poker server. Most methods build a JSON_Object payload, log
 * it, turn it back into plain objects with Json.Decode and emit a named event on a socket held by
 * UIManager, passing the caller's acknowledgement callback through unchanged. Many methods choose
 * between the main socket and omahaSocket by GameType, and SendPlayerAction can switch to
 * texasTournamentSocket. Connection state comes from connect and disconnect handlers registered in
 * Start: they set IsConnected, call UIManager.registerEvent, and send the UI back to the login
 * panel after a drop. Profile pictures go over HTTP instead, as a multipart form posted with
 * UnityWebRequest and a WWW download turned into one sprite shared by three panels. Many payloads
 * read the static Constants.Player.PlayerInfo and Constants.Poker.TableId, so those must be filled
 * before table or profile calls are made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using BestHTTP.JSON;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;

/// <summary>
/// A MonoBehaviour, because it uses Unity lifecycle methods and StartCoroutine. The HTTP profile
/// requests run as coroutines on this component.
/// </summary>
public class PokerAPIManager : Singleton<PokerAPIManager>
{
    /// <summary>
    /// Card face sprites, one list per suit. They are public serialized fields, so they are
    /// assigned in the Inspector rather than by code in this class.
    /// </summary>
    public List<Sprite> spadesCardsList;
    public List<Sprite> diamondsCardsList;
    public List<Sprite> clubsCardsList;
    public List<Sprite> heartsCardsList;
    public Sprite cardBackSprite;

    /// <summary>
    /// Only Logout reads this field. The other payloads either take a playerId parameter or read
    /// Constants.Player.PlayerInfo.id.
    /// </summary>
    public string playerId;
    /// <summary>
    /// Set true by OnConnect and false by OnDisconnect. It starts false, so IsConnected reads false
    /// until the first connect event arrives.
    /// </summary>
    private bool _isConnected;
    /// <summary>
    /// Assigned in Awake. Unity runs every Awake in a scene before any Start, so other components
    /// can use it from their Start methods.
    /// </summary>
    public static PokerAPIManager Instance;

    public bool IsConnected
    {
        get { return _isConnected; }
    }

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Registration reads UIManager.Instance.socketManager.Socket, so UIManager and its socket
        // manager must already exist when Start runs. A connect event raised before this point
        // does not reach OnConnect.
        UIManager.Instance.socketManager.Socket.On("connect", OnConnect);
        UIManager.Instance.socketManager.Socket.On("disconnect", OnDisconnect);
    }

    private void OnEnable()
    {
        // Sets logEnabled each time the component is enabled. OnDisable leaves it unchanged.
        logEnabled = true;
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// This function is called when connect with server
    /// </summary>
    /// <param name="socket"></param> Specify socket
    /// <param name="packet"></param> Specify packet
    /// <param name="arg"></param> Pass another argument
    void OnConnect(Socket socket, Packet packet, params object[] arg)
    {
        Log("---> CONNECTED <---");
        _isConnected = true;
        // registerEvent runs on every connect event, reconnects included, and IsConnected is
        // already true by then.
        UIManager.Instance.registerEvent();
    }

    /// <summary>
    /// This function is called when disconnect with server
    /// </summary>
    /// <param name="socket"></param> Specify socket
    /// <param name="packet"></param> Specify packet
    /// <param name="arg"></param> Pass another argument
    void OnDisconnect(Socket socket, Packet packet, params object[] arg)
    {
        Log("---> DISCONNECTED <---");
        // The flag is cleared before the early returns below, so IsConnected reports the drop even
        // when no message is shown.
        _isConnected = false;

        // Returns without UI work when UIManager or its login panel no longer exists, for example
        // during teardown.
        if (UIManager.Instance == null || UIManager.Instance.loginPanel == null)
        {
            return;
        }

        // When the login panel is already showing, no message is displayed, so a disconnect at the
        // login screen stays silent.
        if (UIManager.Instance.loginPanel.gameObject.activeSelf)
        {
            return;
        }

        // The delegate passed to DisplayMessagePanel opens the login panel and closes each other
        // panel listed here. This returns the player to sign-in from any screen.
        UIManager.Instance.DisplayMessagePanel("Disconnected from the server.", delegate
        {
            UIManager.Instance.loginPanel.Open();
            UIManager.Instance.lobbyPanel.Close();
            UIManager.Instance.registrationPanel.Close();
            UIManager.Instance.texasGamePanel.Close();
            UIManager.Instance.updateProfilePanel.Close();
            UIManager.Instance.changePasswordPanel.Close();
            UIManager.Instance.inAppPanel.Close();
        });
    }

    /// <summary>
    /// Updates the profile image.
    /// </summary>
    /// <param name="firstName">First name.</param>
    /// <param name="lastName">Last name.</param>
    /// <param name="email">Email.</param>
    /// <param name="username">Username.</param>
    /// <param name="mobile">Mobile.</param>
    /// <param name="gender">Gender.</param>
    public void UpdateProfileImage(string firstName, string lastName, string email, string username, string mobile, string gender)
    {
        // Passes a null texture, so the form carries only the text fields and no profilePic part.
        // The loader shown here is hidden after the request completes in
        // UpdateProfileImageRequest.
        if (HasInternetConnection())
        {
            UIManager.Instance.DisplayLoader(string.Empty);
            StartCoroutine(UpdateProfileImageRequest(firstName, lastName, email, username, mobile, gender, null));
        }
    }

    /// <summary>
    /// Gets the profile image.
    /// </summary>
    public void GetProfileImage()
    {
        // Skips the download when the stored profilePic path is null or empty, leaving the current
        // sprites as they are.
        if (HasInternetConnection() && !string.IsNullOrEmpty(Constants.Player.PlayerInfo.profilePic))
        {
            StartCoroutine(GetProfileImageRequest());
        }
    }

    /// <summary>
    /// Checks whether internet is reachable and informs the player when it is not.
    /// </summary>
    /// <returns><c>true</c> if internet connection is available.</returns>
    public bool HasInternetConnection()
    {
        // Only the device reachability flag is checked. A device on a network that cannot reach
        // the server still returns true.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Hides any loader before showing the message, so a spinner shown by an earlier call
            // does not stay over it.
            UIManager.Instance.HideLoader();
            UIManager.Instance.DisplayMessagePanel("Internet connection not available.", null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Request method to get the profile image.
    /// </summary>
    /// <returns>The profile image request.</returns>
    IEnumerator GetProfileImageRequest()
    {
        WWW www;
        // A stored value containing "http" is used as a full URL. Anything else is appended to
        // Constants.PokerAPI.BaseUrl, so "uploads/a.png" becomes BaseUrl followed by
        // "uploads/a.png".
        if (Constants.Player.PlayerInfo.profilePic.Contains("http"))
        {
            www = new WWW(Constants.Player.PlayerInfo.profilePic);
        }
        else
        {
            www = new WWW(Constants.PokerAPI.BaseUrl + Constants.Player.PlayerInfo.profilePic);
        }

        // Yielding the WWW suspends the coroutine until the download has finished or failed.
        yield return www;
        // An empty url sends null to the handler, and the handler then falls back to the default
        // sprite.
        if (www.url.Equals(string.Empty))
        {
            GetProfileImageResponseReceived(null);
        }
        else
        {
            GetProfileImageResponseReceived(www);
        }
        // Disposed only after the handler returns, because the handler reads texture and error
        // from this object synchronously.
        www.Dispose();
    }

    /// <summary>
    /// Updates the profile picture.
    /// </summary>
    /// <param name="www">Www.</param>
    void GetProfileImageResponseReceived(WWW www = null)
    {
        // The requested URL is logged through LogError whenever a WWW is supplied, whether it
        // succeeded or not.
        if (www != null)
        {
            LogError(www.url);
        }

        // The loader is hidden on every outcome, success or failure.
        UIManager.Instance.HideLoader();

        // Starts from the default image and replaces it only when the download had no error and
        // produced a texture. A null or failed result therefore resets all three panels to the
        // default picture.
        Sprite sprite = UIManager.Instance.spDefaultProfileImage;
        if (www == null || www.error != null)
        {
            sprite = UIManager.Instance.spDefaultProfileImage;
        }
        else if (www.texture != null)
        {
            // The sprite covers the whole texture with its pivot at the bottom-left
            // (Vector2.zero). For example, a 256 by 256 download gives Rect(0, 0, 256, 256).
            sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
        }

        // The same sprite instance is assigned to the lobby, profile and update-profile images, so
        // all three show the same picture.
        UIManager.Instance.lobbyPanel.imgPlayerProfile.sprite = sprite;
        UIManager.Instance.profilePanel.profilePhoto.sprite = sprite;
        UIManager.Instance.updateProfilePanel.imgPlayerProfile.sprite = sprite;
    }

    /// <summary>
    /// Updates the profile image request.
    /// </summary>
    /// <returns>The profile image request.</returns>
    /// <param name="firstName">First name.</param>
    /// <param name="lastName">Last name.</param>
    /// <param name="email">Email.</param>
    /// <param name="username">Username.</param>
    /// <param name="mobile">Mobile.</param>
    /// <param name="gender">Gender.</param>
    /// <param name="texture">Texture.</param>
    IEnumerator UpdateProfileImageRequest(string firstName, string lastName, string email, string username, string mobile, string gender, Texture2D texture = null)
    {
        // UnityWebRequest.Post sends a POST. The PUT travels only in the X-HTTP-Method-Override
        // header, next to the bearer token taken from PlayerInfo.token.
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Authorization", "Bearer " + Constants.Player.PlayerInfo.token);
        headers.Add("X-HTTP-Method-Override", "PUT");

        WWWForm form = new WWWForm();
        form.AddField("firstname", firstName);
        form.AddField("lastname", lastName);
        form.AddField("email", email);
        form.AddField("username", username);
        form.AddField("mobile", mobile);
        form.AddField("gender", gender);
        // Without a texture, only the text fields are sent, so the profile can be updated without
        // replacing the picture. With a texture, the PNG file name comes from the player id, so id
        // abc gives abc_profile.png.
        if (texture != null)
        {
            form.AddBinaryData("profilePic", texture.EncodeToPNG(), Constants.Player.PlayerInfo.id + "_profile.png", "image/png");
        }

        string url = Constants.PokerAPI.UpdateProfileUrl;
        LogError("Upload image url  : " + url);

        // The using block disposes the request once UpdateProfileImageResponseReceived returns, so
        // the handler must read all response data before that.
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Headers are set on the built request, after UnityWebRequest.Post has prepared
                // the multipart body and its content type.
                request.SetRequestHeader(header.Key, header.Value);
            }
            // Send waits for the whole exchange. HideLoader is called here and again inside the
            // response handler.
            yield return request.Send();

            UIManager.Instance.HideLoader();

            UpdateProfileImageResponseReceived(firstName, lastName, email, mobile, gender, request);
        }
    }

    /// <summary>
    /// Handles a WWW result the same way UpdateProfileImageResponseReceived handles a
    /// UnityWebRequest. Any non-null error counts as failure; otherwise the JSON message is shown
    /// and the local PlayerInfo fields are overwritten.
    /// </summary>
    void UpdateProfileImageResponseReceivedWWW (string firstName, string lastName, string email, string mobile, string gender, WWW www)
    {
        UIManager.Instance.HideLoader();
        Debug.Log("UpdateProfileImageResponseReceivedWWW "+  www.text);

        if(www.error != null)
        {
            Debug.LogError(www.error);
            UIManager.Instance.DisplayMessagePanel("Profile not updated. Please try again.", null);
            // After a failure, the picture is fetched again so the panels show what the server
            // still holds.
            GetProfileImage();
        }else
        {
            UIManager.Instance.updateProfilePanel.Close();

            var json = new JSON_Object(www.text);
            UIManager.Instance.DisplayMessagePanel(json.getString("message"), delegate
            {
            });

            Constants.Player.PlayerInfo.firstname = firstName;
            Constants.Player.PlayerInfo.lastname = lastName;
            Constants.Player.PlayerInfo.email = email;
            Constants.Player.PlayerInfo.mobile = mobile;
            Constants.Player.PlayerInfo.gender = gender;

            GetProfileImage();
        }
    }
    /// <summary>
    /// Updates the profile image response received.
    /// </summary>
    /// <param name="firstName">First name.</param>
    /// <param name="lastName">Last name.</param>
    /// <param name="email">Email.</param>
    /// <param name="mobile">Mobile.</param>
    /// <param name="gender">Gender.</param>
    /// <param name="request">Request.</param>
    void UpdateProfileImageResponseReceived(string firstName, string lastName, string email, string mobile, string gender, UnityWebRequest request)
    {
        UIManager.Instance.HideLoader();
        Debug.Log("UpdateProfileImageResponseReceived " + request.downloadHandler.isDone);
        Debug.Log("UpdateProfileImageResponseReceived " + request.downloadHandler.text);
        Debug.Log("UpdateProfileImageResponseReceived " + request.downloadHandler.data);

        // A network error or an HTTP error status counts as failure here.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.LogError(request.error);
            UIManager.Instance.DisplayMessagePanel("Profile not updated. Please try again.", null);
            // Reloading after a failure puts the picture at the stored profilePic path back into
            // the three panels.
            GetProfileImage();
        }
        else
        {
            // The update panel closes before the server's message is shown. The empty delegate
            // means dismissing that message triggers nothing further.
            UIManager.Instance.updateProfilePanel.Close();

            var json = new JSON_Object(request.downloadHandler.text);
            UIManager.Instance.DisplayMessagePanel(json.getString("message"), delegate
            {
            });

            // The local cache is updated from the submitted values, not from the response body.
            // Username is not copied because this method never receives it.
            Constants.Player.PlayerInfo.firstname = firstName;
            Constants.Player.PlayerInfo.lastname = lastName;
            Constants.Player.PlayerInfo.email = email;
            Constants.Player.PlayerInfo.mobile = mobile;
            Constants.Player.PlayerInfo.gender = gender;

            // GetProfileImage reads Constants.Player.PlayerInfo.profilePic, which this method
            // leaves unchanged, so the same path is downloaded again.
            GetProfileImage();
        }
    }
    /// <summary>
    /// Registers the player with socket.
    /// </summary>
    /// <param name="firstName">First name.</param>
    /// <param name="lastName">Last name.</param>
    /// <param name="email">Email.</param>
    /// <param name="username">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="action">Action.</param>
    public void RegisterPlayer(string firstName, string lastName, string email, string username, string password, string mobile, string gender, SocketIOAckCallback action)
    {
        // When offline, it returns without emitting and without calling action, so a caller
        // waiting for the acknowledgement gets no callback.
        if (!HasInternetConnection())
        {
            return;
        }
        JSON_Object json = new JSON_Object();
        json.put("firstname", firstName);
        json.put("lastname", lastName);
        json.put("email", email);
        json.put("username", username);
        json.put("password", password);
        json.put("mobile", mobile);
        json.put("gender", gender);
        Log("Register  : " + username);
        // Json.Decode turns the serialized JSON_Object back into plain objects that BestHTTP's
        // Emit can encode. Every method here that sends a payload uses this same round trip.
        UIManager.Instance.socketManager.Socket.Emit("RegisterPlayer", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Login the player with socket.
    /// </summary>
    /// <param name="username">Username.</param>
    /// <param name="password">Password.</param>
    /// <param name="action">Action.</param>
    public void Login(string username, string password, SocketIOAckCallback action)
    {
        if (!HasInternetConnection())
        {
            return;
        }
        JSON_Object json = new JSON_Object();
        // AppId is sent as an empty string here, while LoginWithFB fills it in. Both methods emit
        // the same LoginPlayer event.
        json.put("AppId", string.Empty);
        json.put("username", username);
        json.put("password", password);
        Log("Login  : " + username);
        UIManager.Instance.socketManager.Socket.Emit("LoginPlayer", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Lists the rooms.
    /// </summary>
    /// <param name="action">Action.</param>
    public void ListRooms(GameSpeed tableSpeed, string tableName, bool limit, string gametype, SocketIOAckCallback action)
    {
        // No reachability check is made, so the event is emitted even when offline. The enum's
        // member name is sent as text, as in CreateRoom.
        JSON_Object json = new JSON_Object();
        json.put("type", tableSpeed.ToString());
        json.put("name", tableName);
        json.put("isLimitGame", limit);
        json.put("gametype", gametype);
        Log("ListRooms  : " + json.toString());
        // Always emits on the main socket. The gametype string only travels inside the payload.
        UIManager.Instance.socketManager.Socket.Emit("ListRooms", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Changes the password.
    /// </summary>
    /// <param name="oldPassword">Old password.</param>
    /// <param name="newPassword">New password.</param>
    /// <param name="action">Action.</param>
    public void ChangePassword(string oldPassword, string newPassword, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("oldpassword", oldPassword);
        json.put("newpassword", newPassword);
        // Only the label is logged here, not the payload with the two passwords.
        Log("ChangePassword");
        UIManager.Instance.socketManager.Socket.Emit("ChangePassword", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Updates the profile.
    /// </summary>
    /// <param name="firstName">First name.</param>
    /// <param name="lastName">Last name.</param>
    /// <param name="email">Email.</param>
    /// <param name="username">Username.</param>
    /// <param name="mobile">Mobile.</param>
    /// <param name="gender">Gender.</param>
    /// <param name="texture">Texture.</param>
    /// <param name="isProfileImageUpdate">If set to <c>true</c> is profile image update.</param>
    /// <param name="action">Action.</param>
    public void UpdateProfile(string firstName, string lastName, string email, string username, string mobile, string gender, Texture2D texture, bool isProfileImageUpdate, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("firstname", firstName);
        json.put("lastname", lastName);
        json.put("email", email);
        json.put("username", username);
        json.put("mobile", mobile);
        json.put("gender", gender);

        // When isProfileImageUpdate is true, texture must be non-null because EncodeToPNG is
        // called on it; otherwise profilePic is an empty string. The PNG is base64-encoded so it
        // fits inside a JSON string.
        if (isProfileImageUpdate)
        {
            json.put("profilePic", Convert.ToBase64String(texture.EncodeToPNG()));
        }
        else
        {
            json.put("profilePic", string.Empty);
        }
        // When an image is attached, the logged JSON includes the whole base64 image, which can
        // make this log entry very large.
        Log("Update profile  : " + json.toString());
        UIManager.Instance.socketManager.Socket.Emit("UpdateProfile", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Creates the room by giving required parameter.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="minBuyin">Minimum buyin.</param>
    /// <param name="blind">Blind.</param>
    /// <param name="maxPlayers">Max players.</param>
    /// <param name="tableSpeed">Table speed.</param>
    /// <param name="action">Action.</param>
    public void CreateRoom(string name, double minBuyin, double blind, int maxPlayers, GameSpeed tableSpeed, bool isLimitGame, SocketIOAckCallback action)
    {
        // Two values are derived: bigBlind is twice the blind and maxBuyIn is ten times minBuyin.
        // For example, blind 5 and minBuyin 100 give bigBlind 10 and maxBuyIn 1000. minPlayers is
        // fixed at 2.
        JSON_Object json = new JSON_Object();
        json.put("name", name);
        json.put("smallBlind", blind);
        json.put("bigBlind", (blind * 2));
        json.put("minPlayers", 2);
        json.put("maxPlayers", maxPlayers);
        json.put("minBuyIn", minBuyin);
        json.put("maxBuyIn", (minBuyin * 10));
        json.put("type", tableSpeed.ToString());
        json.put("isLimitGame", isLimitGame);
        Log("CreateRoom  : " + json.toString());
        UIManager.Instance.socketManager.Socket.Emit("CreateRoom", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Gets informations of the room.
    /// </summary>
    /// <param name="roomId">Room identifier.</param>
    /// <param name="action">Action.</param>
    public void GetRoomInfo(string roomId, SocketIOAckCallback action)
    {
        // Emits RoomInfo on the main socket only, whatever the game type.
        JSON_Object json = new JSON_Object();
        json.put("roomId", roomId);
        Log("GetRoomInfo  : " + json.toString());
        UIManager.Instance.socketManager.Socket.Emit("RoomInfo", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Subscribes the room for joining, to start playing game.
    /// </summary>
    /// <param name="roomId">Room identifier.</param>
    /// <param name="playerId">Player identifier.</param>
    /// <param name="action">Action.</param>
    public void SubscribeRoom(string roomId, string playerId, GameType gameType, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("roomId", roomId);
        json.put("playerId", playerId);

        Log("SubscribeRoom  : " + json.toString());

        // Every game type other than Texas goes to omahaSocket, so any further GameType value
        // would also use omahaSocket.
        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("SubscribeRoom", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("SubscribeRoom", action, Json.Decode(json.toString()));
        }
    }

    public void UnsubscribeRoom(GameType gameType, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        // The room comes from Constants.Poker.TableId rather than a parameter, so this acts on
        // whichever table is currently stored. Socket.IO event names are case-sensitive, and this
        // event is spelled UnSubscribeRoom.
        json.put("roomId", Constants.Poker.TableId);
        json.put("playerId", Constants.Player.PlayerInfo.id);

        Log("UnsubscribeRoom  : " + json.toString());

        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("UnSubscribeRoom", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("UnSubscribeRoom", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Joins the room for playing.
    /// </summary>
    /// <param name="roomId">Room identifier.</param>
    /// <param name="buyinAmount">Buyin amount.</param>
    /// <param name="seatIndex">Seat index.</param>
    /// <param name="action">Action.</param>
    public void JoinRoom(string roomId, long buyinAmount, int seatIndex, long autoBuyin, GameType gameType, SocketIOAckCallback action)
    {
        // buyinAmount is sent under the key chips. seatIndex and autoBuyin are passed through as
        // given.
        JSON_Object json = new JSON_Object();
        json.put("roomId", roomId);
        json.put("chips", buyinAmount);
        json.put("seatIndex", seatIndex);
        json.put("autoBuyin", autoBuyin);
        Log(json.toString());

        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("JoinRoom", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("JoinRoom", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Leaves the room.
    /// </summary>
    /// <param name="action">Action.</param>
    public void LeaveRoom(GameType gameType, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        // Like UnsubscribeRoom, this targets the stored TableId together with the current
        // PlayerInfo id.
        json.put("roomId", Constants.Poker.TableId);
        json.put("playerId", Constants.Player.PlayerInfo.id);

        Log("LeaveRoom  : " + json.toString());
        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("LeaveRoom", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("LeaveRoom", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Sends the chat message.
    /// </summary>
    /// <param name="chatMessage">Chat message.</param>
    /// <param name="action">Action.</param>
    public void SendChatMessage(GameType gameType, string chatMessage, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        // The text is wrapped in its own object, so the payload nests it, for example
        // "message":{"message":"hi"}, next to the room, player id and username.
        json.put("roomId", Constants.Poker.TableId);
        json.put("playerId", Constants.Player.PlayerInfo.id);
        json.put("playerName", Constants.Player.PlayerInfo.username);

        JSON_Object messageJson = new JSON_Object();
        messageJson.put("message", chatMessage);

        json.put("message", messageJson);

        Log("SendChatMessage  : " + json.toString());

        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("Chat", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("Chat", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Always emits Tip on the main socket with the current TableId. No game type is chosen.
    /// </summary>
    public void TipToDealer(long tipAmount, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("roomId", Constants.Poker.TableId);
        json.put("chips", tipAmount);

        Log("TipToDealer  : " + json.toString());
        UIManager.Instance.socketManager.Socket.Emit("Tip", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Emits the same Tip payload on both the main socket and omahaSocket with one callback, so
    /// action can run once for each socket that acknowledges.
    /// </summary>
    public void OmaTipToDealer(long tipAmount, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("roomId", Constants.Poker.TableId);
        json.put("chips", tipAmount);

        Log("TipToDealer  : " + json.toString());
        UIManager.Instance.socketManager.Socket.Emit("Tip", action, Json.Decode(json.toString()));
        UIManager.Instance.omahaSocket.Emit("Tip", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Only the amount is sent, on the socket chosen by gameType. The event name is written
    /// Requestchips.
    /// </summary>
    public void RequestForChips(GameType gameType, long chips, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("chips", chips);

        Log("RequestForChips  : " + json.toString());
        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("Requestchips", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("Requestchips", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// No reachability check is made. The email address is written to the log.
    /// </summary>
    public void ForgotPassword(string email, SocketIOAckCallback callback)
    {
        JSON_Object json = new JSON_Object();
        json.put("email", email);

        Log("ForgotPasssword  : " + json.toString());
        UIManager.Instance.socketManager.Socket.Emit("ForgotPassword", callback, Json.Decode(json.toString()));
    }

    public void SendEmoticon(string emoticonId, SocketIOAckCallback action)
    {
    }

    public void GetFriendList(SocketIOAckCallback action)
    {
    }

    public void InviteFriendToRoom(string friendPlayerId, SocketIOAckCallback action)
    {
    }

    public void JoinToRoom(string roomID, SocketIOAckCallback action)
    {
    }

    public void AddPlayerAsFriend(string roomID, string userID, SocketIOAckCallback action)
    {
    }

    public void UnfriendPlayer(string roomID, string userID, SocketIOAckCallback action)
    {
    }

    public void GetOnlineFriendList(SocketIOAckCallback action)
    {
    }

    public void TransferChipsToPlayer(string senderPlayerID, string friendPlayerID, double chips, SocketIOAckCallback action)
    {
    }

    public void UpdatePlayerForTransferChips(string receiverPlayerID, double chips, SocketIOAckCallback action)
    {
    }

    public void SendGiftToPlayer(string senderID, string receiverID, string giftID, SocketIOAckCallback action)
    {
    }

    public void SendGift(string senderID, string receiverID, string giftID, SocketIOAckCallback action)
    {
    }

    public void LogGift(string giftID, string senderPlayerID, string receiverPlayerID, SocketIOAckCallback action)
    {
    }

    public void GetPlayerObjects(string playerID, SocketIOAckCallback action)
    {
    }

    public void SendPlayerAction(string playerId, double betAmount, PokerPlayerAction playerAction, bool hasRaised, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("playerId", playerId);
        json.put("betAmount", betAmount);
        // The enum is sent as its integer value, so reordering the members of PokerPlayerAction
        // changes what the server receives.
        json.put("action", (int)playerAction);
        json.put("roomId", Constants.Poker.TableId);
        json.put("hasRaised", hasRaised);
        Log("SendPlayerAction  : " + json.toString());

        // The socket is chosen from lobbyPanel state, not from a parameter. Texas uses the main
        // socket and any other type uses omahaSocket, and an Sng tournament type overrides both.
        // For example, an Omaha game with selectedTournamentType Sng still emits on
        // texasTournamentSocket.
        Socket socket = UIManager.Instance.socketManager.Socket;
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            socket = UIManager.Instance.socketManager.Socket;
        }
        else
        {
            socket = UIManager.Instance.omahaSocket;
        }
        if (UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.Sng)
        {
            socket = UIManager.Instance.texasTournamentSocket;
        }

        socket.Emit("PlayerAction", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Here autoBuyin is a double amount. JoinRoom sends it as a long, and DirectSubscribeRoom
    /// always sends false.
    /// </summary>
    public void UpdateAutoBuyin(GameType gameType, string playerId, double autoBuyInAmount, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("playerId", playerId);
        json.put("autoBuyin", autoBuyInAmount);
        json.put("roomId", Constants.Poker.TableId);

        Debug.Log("UpdateAutoBuyin  : " + json.toString());

        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("UpdateAutoBuyIn", action, Json.Decode(json.toString()));

        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("UpdateAutoBuyIn", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Logout the player.
    /// </summary>
    /// <param name="action">Action.</param>
    /// 
    public void Logout(GameType gameType, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        // Sends this component's playerId field, not PlayerInfo.id, so that field must hold the
        // logged-in id before Logout is called.
        json.put("playerId", playerId);
        Log("Logout  : " + json.toString());
        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("LogOutPlayer", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("LogOutPlayer", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Emits the same LoginPlayer event as Login, but with a different set of keys, several
    /// capitalised such as Username and Gender. No reachability check is made.
    /// </summary>
    public void LoginWithFB(string appId, string deviceId, string username, string firstname, string lastname, string profilePic, string gender, SocketIOAckCallback action)
    {
        JSON_Object json = new JSON_Object();
        json.put("AppId", appId);
        json.put("DeviceId", deviceId);
        json.put("Username", username);
        json.put("Firstname", firstname);
        json.put("Lastname", lastname);
        json.put("fbProfileUrl", profilePic);
        json.put("Gender", gender);
        Debug.Log("LoginWithFacebook  -> " + json.toString());

        UIManager.Instance.socketManager.Socket.Emit("LoginPlayer", action, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Emits UpdateProfile without an acknowledgement callback and leaves email and username out of
    /// the payload.
    /// </summary>
    public void UpdateProfileEvent(string firstName, string lastName, string email, string username, string mobile, string gender, Texture2D texture = null)
    {
        JSON_Object json = new JSON_Object();
        json.put("firstname", firstName);
        json.put("lastname", lastName);
        json.put("mobile", mobile);
        json.put("gender", gender);
        // The PNG bytes are put into the JSON_Object as a raw byte array. UpdateProfile, by
        // contrast, base64-encodes them first.
        json.put("profilePic", texture != null ? texture.EncodeToPNG() : null);

        Log("UpdateProfile  : " + json.toString());
        UIManager.Instance.socketManager.Socket.Emit("UpdateProfile", Json.Decode(json.toString()));
    }

    /// <summary>
    /// Images the sent.
    /// </summary>
    /// <param name="profilePic">Profile pic.</param>
    /// <param name="action">Action.</param>
    public void ImageSent(string profilePic, GameType gameType, SocketIOAckCallback action)
    {
        // Sends only the caller's profilePic value, on the socket that matches gameType.
        JSON_Object json = new JSON_Object();
        json.put("profilePic", profilePic);
        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("UpdateProfile", action, Json.Decode(json.toString()));

        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("UpdateProfile", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Updates the profile image.
    /// </summary>
    /// <param name="firstName">First name.</param>
    /// <param name="lastName">Last name.</param>
    /// <param name="email">Email.</param>
    /// <param name="username">Username.</param>
    /// <param name="mobile">Mobile.</param>
    /// <param name="gender">Gender.</param>
    /// <param name="texture">Texture.</param>
    public void UpdateProfileImage(string firstName, string lastName, string email, string username, string mobile, string gender, Texture2D texture = null)
    {
        // A call with six arguments binds to the six-parameter overload above, because C# prefers
        // the candidate that needs no default arguments. This overload is reached only when a
        // texture argument is passed.
        JSON_Object json = new JSON_Object();
        json.put("profilePic", texture != null ? texture.EncodeToPNG() : null);

        if (HasInternetConnection())
        {
            UIManager.Instance.DisplayLoader(string.Empty);
            // Unlike the six-parameter overload, this one forwards the texture, so the form
            // includes the PNG as a profilePic file part.
            StartCoroutine(UpdateProfileImageRequest(firstName, lastName, email, username, mobile, gender, texture));
        }
    }

    /// <summary>
    /// Directs the subscribe room.
    /// </summary>
    /// <param name="gameType">Game type.</param>
    /// <param name="smallBlind">Small blind.</param>
    /// <param name="bigBlind">Big blind.</param>
    /// <param name="limitType">If set to <c>true</c> limit type.</param>
    /// <param name="seats">Seats.</param>
    /// <param name="buyInAmountMin">Buy-in amount minimum.</param>
    /// <param name="buyInAmountMax">Buy-in amount max.</param>
    /// <param name="selectedBuyin">Selected buyin.</param>
    /// <param name="action">Action.</param>
    public void DirectSubscribeRoom(GameType gameType, double smallBlind, double bigBlind, bool limitType, int seats, double buyInAmountMin, double buyInAmountMax, double selectedBuyin, SocketIOAckCallback action)
    {
        // gameType is sent in lower case, so Texas becomes texas. The key spellings byInAmountMin,
        // byInAmountMax and numberofset must match what the server reads. selectedBuyin goes under
        // chips, and autoBuyin is always false.
        JSON_Object json = new JSON_Object();
        json.put("playerId", Constants.Player.PlayerInfo.id);
        json.put("gameType", gameType.ToString().ToLower());
        json.put("smallblind", smallBlind);
        json.put("bigblind", bigBlind);
        json.put("limitType", limitType);
        json.put("numberofset", seats);
        json.put("byInAmountMin", buyInAmountMin);
        json.put("byInAmountMax", buyInAmountMax);
        json.put("chips", selectedBuyin);
        json.put("autoBuyin", false);
        Log("SubscribeRoom  : " + json.toString());

        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("SubscribeRoom", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("SubscribeRoom", action, Json.Decode(json.toString()));
        }
    }

    /// <summary>
    /// Resubscribes the room.
    /// </summary>
    /// <param name="action">Action.</param>
    public void ResubscribeRoom(GameType gameType, SocketIOAckCallback action)
    {
        // Reuses the SubscribeRoom event with the stored TableId and player id.
        // DirectSubscribeRoom sends table settings instead of a room id.
        JSON_Object json = new JSON_Object();
        json.put("playerId", Constants.Player.PlayerInfo.id);
        json.put("roomId", Constants.Poker.TableId);
        Log("ResubscribeRoom  : " + json.toString());

        if (gameType == GameType.Texas)
        {
            UIManager.Instance.socketManager.Socket.Emit("SubscribeRoom", action, Json.Decode(json.toString()));
        }
        else
        {
            UIManager.Instance.omahaSocket.Emit("SubscribeRoom", action, Json.Decode(json.toString()));
        }
    }

    public void GetStakes(SocketIOAckCallback callback)
    {
        // Emits GetStacks with no payload, only the callback, on the main socket.
        UIManager.Instance.socketManager.Socket.Emit("GetStacks", callback);
    }

    public void GetProfile(SocketIOAckCallback callback)
    {
        JSON_Object json = new JSON_Object();
        // The player id comes from PlayerInfo, so this asks for the profile of the logged-in
        // player.
        json.put("playerId", Constants.Player.PlayerInfo.id);

        print("GetProfile  : " + json.toString());
        Log("GetProfile  : " + json.toString());

        UIManager.Instance.socketManager.Socket.Emit("GetProfile", callback, Json.Decode(json.toString()));
    }

    /// <summary>
    /// Joins the sng texas tournament.
    /// </summary>
    /// <param name="buyin">Buyin.</param>
    /// <param name="smallBlind">Small blind.</param>
    /// <param name="bigBlind">Big blind.</param>
    /// <param name="callback">Callback.</param>
    public void JoinTexasSngTournament(long buyin, long smallBlind, long bigBlind, SocketIOAckCallback callback)
    {
        // Goes to texasTournamentSocket with tournamentType fixed to sng-texas. Buy-in and blinds
        // are longs here, while CreateRoom takes doubles.
        JSON_Object json = new JSON_Object();
        json.put("playerId", Constants.Player.PlayerInfo.id);
        json.put("tournamentType", "sng-texas");
        json.put("buyin", buyin);
        json.put("smallBlind", smallBlind);
        json.put("bigBlind", bigBlind);

        Log("JoinTexasSngTournament  : " + json.toString());
        UIManager.Instance.texasTournamentSocket.Emit("JoinTournament", callback, Json.Decode(json.toString()));
    }

    public void GetLobbyDetails(SocketIOAckCallback callback)
    {
        // Emits TournamentLobby on the tournament socket with no payload.
        UIManager.Instance.texasTournamentSocket.Emit("TournamentLobby", callback);
    }
}

/// <summary>
/// Poker event response.
/// </summary>
[Serializable]
public class PokerEventResponse
{
    /// <summary>
    /// result is a plain string here. The generic PokerEventResponse&lt;T&gt; below gives it a
    /// type.
    /// </summary>
    public string status;
    public string result;
    public string message;
}

/// <summary>
/// Poker event response.
/// </summary>
[Serializable]
public class PokerEventResponse<T> where T : class
{
    /// <summary>
    /// The class constraint keeps T a reference type, so result can be null.
    /// </summary>
    public string status;
    public T result;
    public string message;
}

/// <summary>
/// Player login response.
/// </summary>
[Serializable]
public class PlayerLoginResponse
{
    /// <summary>
    /// Several fields share names with the PlayerInfo values read in this file, such as token for
    /// the Authorization header and profilePic for the image download.
    /// </summary>
    public string username;
    public string email;
    public string firstname;
    public string lastname;
    public string mobile;
    public string gender;
    /// <summary>
    /// chips is a long here, while PokerPlayerInfo.chips is a double.
    /// </summary>
    public long chips;
    public string status;
    public string activationCode;
    public string createdAt;
    public string updatedAt;
    public string id;
    public string socketId;
    public string token;
    public string profilePic;
}

[Serializable]
public class RoomsListing
{
    /// <summary>
    /// The constructor starts result as an empty list, so a freshly built listing can be iterated
    /// without a null check.
    /// </summary>
    public List<Room> result;
    public string message;
    public string status;
    public string statusCode;

    public RoomsListing()
    {
        result = new List<Room>();
    }

    /// <summary>
    /// Nested type, referred to from outside as RoomsListing.Room. Its tableNumber is a string,
    /// like PokerTable.tableNumber.
    /// </summary>
    [Serializable]
    public class Room
    {
        public string roomId;
        public string roomName;
        public string tableNumber;
    }
}

/// <summary>
/// Poker player details.
/// </summary>
[Serializable]
public class PokerPlayerInfo
{
    public string id;
    public string playerName;
    /// <summary>
    /// chips is a double here, while PlayerLoginResponse.chips is a long.
    /// </summary>
    public double chips;
    public bool folded;
    public bool allIn;
    public bool talked;
    public int seatIndex;
    /// <summary>
    /// Cards are held as strings, one entry per card.
    /// </summary>
    public List<string> cards;
    public string status;
    public string profilePic;   
    public string fb_avatar;
    public string token;
    public PlayerProfile player;
}

/// <summary>
/// Poker table details.
/// </summary>
[Serializable]
public class PokerTable
{
    public string id;
    public string tableNumber;
    /// <summary>
    /// Blinds and buy-in limits are longs here, while CreateRoom takes them as doubles.
    /// </summary>
    public long smallBlind;
    public long bigBlind;
    public int minPlayers;
    public int maxPlayers;
    public long minBuyIn;
    public long maxBuyIn;
    public string name;
    public bool isLimitGame;
    public List<string> joinedPlayer;
}

[Serializable]
public class PokerJoinRoom
{
    public string status;
    public string message;
    /// <summary>
    /// The payload sits under data as a JoinRoomData, where PokerEventResponse uses result.
    /// </summary>
    public JoinRoomData data;
}
