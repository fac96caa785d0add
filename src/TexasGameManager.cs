/*
 * Runs the poker table screen for Texas or Omaha games that are driven by Socket.IO events.
 * OnEnable picks a socket from the lobby's game and tournament type, registers one handler per
 * server event, resets seats, pots and cards, and then requests a room; the reply lands in
 * OnSubscribeRoomDone. OnDisable removes the same handlers, leaves or unsubscribes, and returns
 * the local table stack to the global chip count. Each handler parses a JSON array, updates the
 * PokerPlayer seats in playersList or OMAPlayersList (chosen by game type on every call), and
 * starts coroutines that animate cards and chips. HistoryManager keeps the round's bets, and the
 * bet panels derive the amount to call from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;

public class TexasGameManager : Singleton<TexasGameManager>
{
    #region DELEGATE

    public delegate void OnResetData();
    public static event OnResetData onResetData;
    /// <summary>
    /// Raised by OnGameFinished before the winner animation starts, so subscribers can clear their
    /// per-hand data. The null check skips the call when nothing has subscribed.
    /// </summary>
    public static void FireResetData()
    {
        if (onResetData != null)
        {
            onResetData();
        }
    }

    public delegate void SetPlayerStatus();
    public static event SetPlayerStatus setPlayerStatus;
    /// <summary>
    /// Raised by OnSubscribeRoomDone after the history replay. By that point every fold and all-in
    /// status from the replay is already set on the seats, so subscribers see the rebuilt state.
    /// </summary>
    public static void FireSetPlayerStatus()
    {
        if (setPlayerStatus != null)
        {
            setPlayerStatus();
        }
    }

    #endregion

    #region PROPERTIES

    public GameObject texas;
    public GameObject oma;

    public Image imgBetBgPrefab;
    public Text txtTableMesagePrefab;

    /// <summary>
    /// Texas seats, indexed by the server's seat index. GeneratePlayer, CentralizeOwnPlayer and
    /// ResetSeatPositions read seatButtonsList, the position lists and sidePotImageList with that
    /// same index. Each of those lists therefore needs at least as many entries as this one.
    /// </summary>
    public List<PokerPlayer> playersList;

    public List<Button> seatButtonsList;

    /// <summary>
    /// Screen slots in table order. CentralizeOwnPlayer moves the local player to slot 0 and
    /// rotates everyone else around it. ResetSeatPositions puts seat i back at slot i.
    /// </summary>
    public List<Transform> playerPositionsList;
    public List<Transform> dealerPositionsList;
    public List<Transform> playerBetAmountPositionsList;
    public List<Transform> playerSidePotAmountPositionList;

    /// <summary>
    /// The Omaha copies of the seat, button and position lists, used whenever the lobby game type
    /// is not Texas. Both games share sidePotImageList and playerSidePotAmountPositionList.
    /// </summary>
    public List<PokerPlayer> OMAPlayersList;
    public List<Button> OMASeatButtonsList;
    public List<Transform> OMAPlayerPositionsList;
    public List<Transform> OMADealerPositionsList;
    public List<Transform> OMAPlayerBetAmountPositionsList;

    public List<Image> sidePotImageList;

    public Image imgDealer;
    public Button btnTip;

    public Text txtTotalChips;
    public Text txtTableId;
    public Text txtGameId;

    public Transform foldedCardsPosition;
    public GameObject cardPrefab;
    public Transform cardGeneratePosition;
    public Text txtDealerMessage;

    /// <summary>
    /// The five community card slots: indices 0 to 2 are the flop, 3 the turn and 4 the river. The
    /// dealing coroutines treat a slot whose GameObject is already active as dealt.
    /// </summary>
    public List<PokerCard> tableCardsList;
    public Text txtPotAmount;
    public Text txtRevertPoint;

    public ChatPanel chatPanel;
    public HistoryPanel historyPanel;

    public Transform instantiatedObjectsParent;
    public Transform cardsParentForInstantiatedCards;

    /// <summary>
    /// The server seat index of the local player, stored by GeneratePlayer when the server reports
    /// that player seated. The seat rotation and DisplayOwnPlayerTimer depend on it.
    /// </summary>
    private int ownPlayerSeatIndex;

    /// <summary>
    /// Filled by OnTableCardsInfoReceived from the "cards" field of that event's payload.
    /// </summary>
    public PokerTableCards tableCardsData;

    public Button btnMessage;
    public Button btnMessage2;

    public Toggle btnRebuy;

    public Button btnPreview;
    public Image imgPreviewScreen;

    public Image imgLastActionPrefab;

    [Header("Panels")]
    public BetPanel betPanel;
    public PreBetButtonsPanel preBetButtonsPanel;
    public BuyinPanel buyInPanel;

    /// <summary>
    /// Written only through PotAmount, so the pot label and its visibility stay in step with the
    /// number.
    /// </summary>
    private long _potAmount;
    private PokerGameRound _currentRound;

    private bool _isChatBlocked;

    /// <summary>
    /// Starts at 10 and is replaced by the turnTime in every successful subscribe reply.
    /// </summary>
    private int _turnTime = 10;

    private bool _isLimitGame;

    /// <summary>
    /// Becomes true once GeneratePlayer sees the local player's id seated. OnDisable sends a leave
    /// request only while this is set. The HasJoinedRoom setter also switches the tip and message
    /// buttons on or off.
    /// </summary>
    private bool _hasJoinedRoom;

    /// <summary>
    /// Objects that DestroyAllInstantiatedObjects destroys on disable. GenerateTableCards removes
    /// its flying card once the card lands, so only cards still in flight stay in this list.
    /// </summary>
    private List<GameObject> instantiatedObjectsList = new List<GameObject>();

    /// <summary>
    /// Collects the dealt hole cards, community cards and pot chip objects that the coroutines
    /// create.
    /// </summary>
    private List<GameObject> dealtCardsAndChipsList = new List<GameObject>();

    private bool _isPreviewOpen;

    #endregion

    #region SOCKET CALLBACKS

    /// <summary>
    /// Chosen in OnEnable. OnDisable calls Off on this same socket, so it must not be reassigned
    /// while the screen is enabled, or the handlers stay registered on the old socket.
    /// </summary>
    private Socket gameSocket;

    #endregion

    #region UNITY CALLBACKS

    private void Start()
    {
    }

    /// <summary>
    /// Prepares a fresh table whenever the panel is shown. It chooses the socket, registers
    /// listeners, resets panels, seats, pots and cards, shows the right Texas or Omaha layout, and
    /// finally sends the subscribe, direct subscribe or sit-and-go join request.
    /// </summary>
    private void OnEnable()
    {
        logEnabled = true;
        btnPreview.gameObject.SetActive(UIManager.Instance.canPreviewUI);
        IsPreviewOpen = false;
        UIManager.updateChips += OnUpdateChips;
        // Texas uses the socket manager's main socket, and every other game type uses the Omaha
        // socket. The sit-and-go check below overrides either choice, so it has to come after this
        // one.
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            gameSocket = UIManager.Instance.socketManager.Socket;
        }
        else
        {
            gameSocket = UIManager.Instance.omahaSocket;
        }

        if (UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.Sng)
        {
            gameSocket = UIManager.Instance.texasTournamentSocket;
        }

        #region LISTENERS

        // Each On here has a matching Off in OnDisable with the same delegate. A listener added
        // here without its Off stays registered on the socket after the screen closes, and a
        // second copy is added on the next enable.
        gameSocket.On("PlayerInfo", OnPlayerInfoReceived);
        gameSocket.On("TableCards", OnTableCardsInfoReceived);

        gameSocket.On("PlayerAction", OnPlayerActionReceived);

        gameSocket.On("PlayerLeft", OnPlayerLeft);

        gameSocket.On("Chat", OnChatMessageReceived);

        gameSocket.On("NewRoundStarted", OnRoundStarted);
        gameSocket.On("GameStarted", OnGameStarted);

        // PlayerCards gets two handlers, this one and OnPlayerCardsDataReceived further down. This
        // one starts the deal animation.
        gameSocket.On("PlayerCards", OnPlayersCardsInfoReceived);
        gameSocket.On("RoundComplete", OnRoundComplete);
        gameSocket.On("GameFinished", OnGameFinished);

        gameSocket.On("NextTurnPlayer", OnNextTurnPlayer);

        gameSocket.On("PlayerCards", OnPlayerCardsDataReceived);

        gameSocket.On("ResetGame", OnPokerResetGame);

        gameSocket.On("PlayerHandInfo", OnPlayerHandInfoReceived);

        gameSocket.On("InviteFriend", OnFriendInvitationReceived);

        gameSocket.On("PokerPlayerGift", OnGiftReceived);

        gameSocket.On("Tip", OnPlayerGiveTipToDealer);

        gameSocket.On("RoomToCloseOneHour", OnRoomToCloseOneHour);
        gameSocket.On("RoomToCloseHalfHour", OnRoomToCloseHalfHour);

        gameSocket.On("PlayerSidePot", OnPlayerSidePotReceived);

        gameSocket.On("RevertPoint", OnRevertPointReceived);

        gameSocket.On("TournamentFinished", OnTournamentFinished);

        gameSocket.On("BlindLevelUpdated", OnBlindLevelUpdated);

        #endregion

        // The tip button starts disabled, and the HasJoinedRoom setter enables it once the local
        // player is seated. It is shown only at cash game tables.
        btnTip.interactable = false;
        btnTip.gameObject.SetActive(UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.CashGame);

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            texas.SetActive(true);
            oma.SetActive(false);
        }
        else
        {
            texas.SetActive(false);
            oma.SetActive(true);
        }

        // Going through the setter also disables the tip and message buttons, so all three start
        // off until the player sits down.
        HasJoinedRoom = false;

        // Through the PotAmount setter this also hides the pot label, because the label is shown
        // only for amounts above zero.
        PotAmount = 0;

        // Side pot labels are emptied and closed here. DisplaySidePotAmount fills them again when
        // a round completes.
        ResetSidePots();

        chatPanel.Close();

        historyPanel.TurnBroadcastOn();
        historyPanel.Close();

        betPanel.Close();

        preBetButtonsPanel.Close();

        txtDealerMessage.transform.parent.gameObject.SetActive(false);

        txtRevertPoint.transform.parent.gameObject.SetActive(false);

        ResetTableCards();

        // ResetAllSeats closes every player seat and opens every seat button. DisableSeat at the
        // end of OnEnable closes those buttons again, and OnSubscribeRoomDone then reopens only
        // the free seats.
        ResetAllSeats();

        btnMessage.interactable =
            btnMessage2.interactable =
                false;

        btnRebuy.interactable = false;

        // Cached once per table and exposed through the read-only IsLimitGame property.
        _isLimitGame = UIManager.Instance.lobbyPanel.selectedLimitGameType;

        DisplayTotalChips();

        LobbyPanel lobbyPanel = UIManager.Instance.lobbyPanel;

        // A room picked from the list is subscribed by its id; other cash games subscribe with the
        // lobby's blinds and buy-in range. Sit-and-go joins with the stake chosen in the tournament
        // panel. All answer in OnSubscribeRoomDone.
        if (UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.CashGame && !string.IsNullOrEmpty(Constants.Poker.TableId))
        {
            // A table id that is already known (for example, picked from a list) is subscribed
            // directly with the player's id. The reply handler overwrites TableId and TableNumber
            // from the server either way.
            PokerAPIManager.Instance.SubscribeRoom(Constants.Poker.TableId, Constants.Player.PlayerInfo.id, lobbyPanel.gameType, OnSubscribeRoomDone);
        }
        else if (UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.CashGame)
        {
            PokerAPIManager.Instance.DirectSubscribeRoom(lobbyPanel.selectedGameType, lobbyPanel.smallBlind,
                lobbyPanel.bigBlind, lobbyPanel.limitType,
                lobbyPanel.seat, lobbyPanel.minBuyinAmount, lobbyPanel.maxBuyinAmount, lobbyPanel.selectedBuyinAmount,
                OnSubscribeRoomDone);
        }
        else if (UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.Sng)
        {
            // The stake selected in the sit-and-go panel supplies the buy-in and both blinds for
            // the join request.
            LobbyDetailResponse.Stakes stake = UIManager.Instance.lobbyPanel.sngTournamentPanel.GetSelectedStake();
            PokerAPIManager.Instance.JoinTexasSngTournament(stake.buyin, stake.smallBlind, stake.bigBlind,
                OnSubscribeRoomDone);
        }

        // On a fresh direct subscribe TableNumber is still empty here. OnSubscribeRoomDone
        // rewrites this label once the server names the table.
        txtTableId.text = "Table ID : " + Constants.Poker.TableNumber;

        // The subscribe reply arrives asynchronously, so every seat button stays hidden and
        // non-interactive until OnSubscribeRoomDone has learned which seats are taken.
        DisableSeat();
    }

    /// <summary>
    /// Undoes OnEnable. It removes listeners and sends a leave (only if seated) and an unsubscribe.
    /// It hides both layouts, clears the stored game and table identifiers, destroys leftover
    /// animation objects, unrotates the seats and returns the local stack to the player's chips.
    /// </summary>
    private void OnDisable()
    {
        #region LISTENERS

        gameSocket.Off("PlayerInfo", OnPlayerInfoReceived);
        gameSocket.Off("TableCards", OnTableCardsInfoReceived);
        gameSocket.Off("PlayerAction", OnPlayerActionReceived);

        gameSocket.Off("PlayerLeft", OnPlayerLeft);
        gameSocket.Off("Chat", OnChatMessageReceived);

        gameSocket.Off("NewRoundStarted", OnRoundStarted);
        gameSocket.Off("GameStarted", OnGameStarted);

        gameSocket.Off("PlayerCards", OnPlayersCardsInfoReceived);
        gameSocket.Off("RoundComplete", OnRoundComplete);
        gameSocket.Off("GameFinished", OnGameFinished);

        gameSocket.Off("NextTurnPlayer", OnNextTurnPlayer);

        gameSocket.Off("PlayerCards", OnPlayerCardsDataReceived);

        gameSocket.Off("ResetGame", OnPokerResetGame);

        gameSocket.Off("PlayerHandInfo", OnPlayerHandInfoReceived);

        gameSocket.Off("InviteFriend", OnFriendInvitationReceived);

        gameSocket.Off("PokerPlayerGift", OnGiftReceived);

        gameSocket.Off("Tip", OnPlayerGiveTipToDealer);

        gameSocket.Off("RoomToCloseOneHour", OnRoomToCloseOneHour);
        gameSocket.Off("RoomToCloseHalfHour", OnRoomToCloseHalfHour);

        gameSocket.Off("PlayerSidePot", OnPlayerSidePotReceived);

        gameSocket.Off("RevertPoint", OnRevertPointReceived);

        gameSocket.Off("TournamentFinished", OnTournamentFinished);

        gameSocket.Off("BlindLevelUpdated", OnBlindLevelUpdated);

        #endregion

        UIManager.updateChips -= OnUpdateChips;

        // The leave is sent only while seated. OnLeaveRoomDone clears HasJoinedRoom before it
        // closes the panel, so a leave started from the lobby button is not sent a second time
        // here.
        if (HasJoinedRoom)
        {
            PokerAPIManager.Instance.LeaveRoom(UIManager.Instance.lobbyPanel.gameType, OnLeaveRoomDone);
        }

        PokerAPIManager.Instance.UnsubscribeRoom(UIManager.Instance.lobbyPanel.gameType, OnUnsubscribeRoomDone);

        texas.SetActive(false);
        oma.SetActive(false);

        // Clearing TableId matters for the next OnEnable. With an empty id, a cash game goes
        // through DirectSubscribeRoom instead of subscribing to the old room.
        Constants.Poker.GameId = Constants.Poker.TableId = string.Empty;
        Constants.Poker.GameNumber = Constants.Poker.TableNumber = txtGameId.text = txtTableId.text = string.Empty;
        UIManager.Instance.historyPanel.OnGameDisable();
        HistoryManager.GetInstance().ResetHistory();
        DestroyAllInstantiatedObjects();

        // The seat rotation is undone before the seats are closed, so the next table starts from
        // unrotated slots and CentralizeOwnPlayer can rotate again from seat order.
        ResetSeatPositions();
        ResetAllSeats();

        // GetOwnPlayer checks IsOwnPlayer but not whether the seat is active, so the seat closed
        // just above is still found and its table stack goes back to the global chips. If
        // RemovePlayer already did this, IsOwnPlayer is false there and nothing is added twice.
        PokerPlayer player = GetOwnPlayer();
        if (player != null)
        {
            Constants.Player.PlayerInfo.chips += player.BuyInAmount;
            player.BuyInAmount = 0;
        }
    }

    private void Update()
    {
        // Applies only inside the Windows editor. Pressing S sends a resubscribe whose reply
        // replays the table state just as a return from pause does.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKeyDown(KeyCode.S))
            {
                LobbyPanel lobby = UIManager.Instance.lobbyPanel;
                PokerAPIManager.Instance.ResubscribeRoom(lobby.selectedGameType, OnSubscribeRoomDone);
            }
        }
    }

    /// <summary>
    /// When the app resumes, the table is resubscribed. OnSubscribeRoomDone then rebuilds pot,
    /// cards, bets and turn from the server, covering any events that were missed while paused.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            LobbyPanel lobby = UIManager.Instance.lobbyPanel;
            PokerAPIManager.Instance.ResubscribeRoom(lobby.selectedGameType, OnSubscribeRoomDone);
        }
    }

    #endregion

    #region SOCKET CALLBACK RECEIVER METHODS

    /// <summary>
    /// Fired through UIManager.updateChips. It writes only the formatted number, while
    /// DisplayTotalChips also adds a "Total Chips" heading above it.
    /// </summary>
    private void OnUpdateChips()
    {
        txtTotalChips.text = MyExtension.ConvertToCommaSeparatedValue(Constants.Player.PlayerInfo.chips);
    }

    /// <summary>
    /// Applies the server's snapshot of the room. It sets turn time, table id and number, round,
    /// visible community cards and pot. It replays this hand's actions onto the seats, reopens the
    /// free seat buttons for a watcher, and opens the bet or pre-bet panel for whoever acts next.
    /// On failure it shows the message and goes back to the lobby.
    /// </summary>
    private void OnSubscribeRoomDone(Socket socket, Packet packet, params object[] args)
    {
        Log("subscribe room repsponse  : " + packet.ToString());

        Debug.Log("subscribe room repsponse  : " + packet.ToString());

        // Replies that arrive after the panel was hidden are dropped, so a late answer cannot
        // rebuild a table nobody sees.
        if (!gameObject.activeSelf)
        {
            return;
        }

        // An acknowledgement carries its response object at index 0 of the packet array, unlike
        // pushed events, which this class reads at index 2.
        JSONArray jsonArray = new JSONArray(packet.ToString());

        PokerEventResponse<PokerGameHistory> response =
            JsonUtility.FromJson<PokerEventResponse<PokerGameHistory>>(jsonArray.getString(0));

        if (response.status.Equals("success"))
        {
            TurnTime = response.result.turnTime;

            if (response.result == null)
            {
                return;
            }

            Constants.Poker.TableId = response.result.roomId;
            Constants.Poker.TableNumber = response.result.tableNumber;
            txtTableId.text = "Table ID : " + Constants.Poker.TableNumber;

            // The round is replaced only when the server names one. Otherwise the previous
            // CurrentRound stays, and the replay below keys on it.
            if (!string.IsNullOrEmpty(response.result.gameHistory.currentRound))
            {
                CurrentRound = response.result.gameHistory.currentRound.ToEnum<PokerGameRound>();
            }

            // Community cards already on the table are shown without animation. Entry i fills slot
            // i, so the history must hold at most five cards or tableCardsList runs out.
            for (int i = 0; i < response.result.gameHistory.cards.Count; i++)
            {
                tableCardsList[i].gameObject.SetActive(true);
                tableCardsList[i].DisplayCardWithoutAnimation(response.result.gameHistory.cards[i]);
            }

            PotAmount = response.result.gameHistory.potAmount;

            // The replay below rebuilds the bets and the round log from nothing, so what a
            // resubscribe finds already shown is not counted twice.
            HistoryManager.GetInstance().ResetHistory();
            List<PokerPlayer> plrsList = UIManager.Instance.lobbyPanel.gameType == GameType.Texas ? playersList : OMAPlayersList;
            foreach (PokerPlayer plr in plrsList)
            {
                plr.BetAmount = 0;
            }

            // CurrentRound must already be set here. SetGameHistoryPlayerAction adds only bets
            // from that round to each seat's BetAmount, while every action still goes into
            // HistoryManager.
            for (int i = 0; i < response.result.gameHistory.history.Count; i++)
            {
                SetGameHistoryPlayerAction(response.result.gameHistory.history[i]);
            }

            FireSetPlayerStatus();

            // The server has reported the seated players: a watcher gets the free seats' buttons
            // back (DisableSeat closed them all) to take one with the buy-in panel.
            List<Button> seatBtnList = UIManager.Instance.lobbyPanel.gameType == GameType.Texas ? seatButtonsList : OMASeatButtonsList;
            // The loop ends at once for a seated player. Otherwise it stops at the lobby's
            // totalSeat. For example, with totalSeat 6 on a nine-slot layout, only buttons 0 to 5
            // are reconsidered, and only those whose seat object is inactive are shown.
            for (int i = 0; !HasJoinedRoom && i < seatBtnList.Count && i < UIManager.Instance.lobbyPanel.totalSeat; i++)
            {
                seatBtnList[i].gameObject.SetActive(!plrsList[i].gameObject.activeSelf);
                seatBtnList[i].interactable = true;
                seatBtnList[i].GetComponentInChildren<Animator>(true).gameObject.SetActive(true);
            }

            // Who acts next decides the panel. For the local player the amount to call is the
            // round's minimum bet minus what that player has already put in: 200 minus 50 gives a
            // call of 150, passed together with the table stack. For anyone else, a seated local
            // player gets the pre-bet buttons with that same difference.
            if (!string.IsNullOrEmpty(response.result.nextTurnPlayerId))
            {
                if (response.result.nextTurnPlayerId.Equals(PokerAPIManager.Instance.playerId))
                {
                    long minBetAmountInRound =
                        HistoryManager.GetInstance().GetMinBetAmountInCurrentRound(CurrentRound);
                    PokerPlayer ownPlayer = GetOwnPlayer();
                    if (ownPlayer != null)
                    {
                        long buyinAmount = ownPlayer.BuyInAmount;
                        betPanel.OpenBetPanel(minBetAmountInRound - ownPlayer.BetAmount, buyinAmount);
                    }
                }
                else
                {
                    long minBetAmountInRound =
                        HistoryManager.GetInstance().GetMinBetAmountInCurrentRound(CurrentRound);
                    PokerPlayer ownPlayer = GetOwnPlayer();
                    if (ownPlayer != null)
                    {
                        preBetButtonsPanel.OpenPreBet(minBetAmountInRound - ownPlayer.BetAmount);
                    }
                }

                PokerPlayer nextTurnPlayer = GetPlayerById(response.result.nextTurnPlayerId);
                // The turn timer is shown only when more than one seat is Playing or Allin, so a
                // lone player left in the hand gets no countdown.
                if (nextTurnPlayer != null && GetActivePlayersCount() > 1)
                {
                    nextTurnPlayer.DisplayTurnTimerAnimation();
                }
            }
        }
        else
        {
            // Either the server's message or a fallback text is shown. Confirming it closes the
            // table, which runs OnDisable, and reopens the lobby.
            string errMessage = response.message;

            if (string.IsNullOrEmpty(errMessage))
            {
                UIManager.Instance.DisplayMessagePanel("Something went wrong.", () =>
                {
                    this.Close();
                    UIManager.Instance.lobbyPanel.Open();
                });
            }
            else
            {
                UIManager.Instance.DisplayMessagePanel(errMessage, () =>
                {
                    this.Close();
                    UIManager.Instance.lobbyPanel.Open();
                });
            }
        }
    }

    /// <summary>
    /// Seats or refreshes one player from the pushed payload at index 2. Any exception thrown while
    /// building the seat is logged here instead of escaping the socket callback.
    /// </summary>
    private void OnPlayerInfoReceived(Socket socket, Packet packet, params object[] args)
    {
        Log("OnPlayerInfoReceived  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        JSONArray jsonArray = new JSONArray(packet.ToString());

        PokerPlayerInfo playerInfo =
            JsonUtility.FromJson<PokerPlayerInfo>(jsonArray.getString(2));
        try
        {
            GeneratePlayer(playerInfo);
        }
        catch (Exception e)
        {
            Debug.LogError("OnPlayerInfoReceived -> Exception  : " + e);
        }
    }

    /// <summary>
    /// Starts the hole card deal. The faces come from playerInfo.cards stored earlier by
    /// GeneratePlayer, not from this packet.
    /// </summary>
    private void OnPlayersCardsInfoReceived(Socket socket, Packet packet, params object[] args)
    {
        Log("OnPlayersCardsInfoReceived  : " + packet.ToString());

        StartCoroutine(DistributeCards());
    }

    /// <summary>
    /// Only records the community card data. The visible table cards are dealt from OnRoundComplete
    /// and the subscribe reply.
    /// </summary>
    private void OnTableCardsInfoReceived(Socket socket, Packet packet, params object[] args)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        Log("OnTableCardsInfoReceived  : " + packet.ToString());

        JSONArray jsonArray = new JSONArray(packet.ToString());

        JSON_Object jsonObject = new JSON_Object(jsonArray.getString(2));

        tableCardsData = JsonUtility.FromJson<PokerTableCards>(jsonObject.getString("cards"));
    }

    /// <summary>
    /// Moves the table to the next betting round. The round's community cards are animated in, side
    /// pots appear after half a second, and CurrentRound takes the started round. Every
    /// pre-selected bet choice is cleared so a choice made for the last round does not carry into
    /// the new one.
    /// </summary>
    private void OnRoundComplete(Socket socket, Packet packet, params object[] args)
    {
        LogWarning("OnRoundComplete  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        preBetButtonsPanel.Close();

        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(2);

        RoundComplete round = JsonUtility.FromJson<RoundComplete>(json);
        StartCoroutine(DistributeTableCards(round.cards));

        StartCoroutine(DisplaySidePotAmount(round));

        CurrentRound = round.roundStarted.ToEnum<PokerGameRound>();
        betPanel.IsPreCallAnySelected =
            betPanel.IsPreCheckSelected =
                betPanel.IsPreCallSelected =
                    betPanel.IsPreFoldSelected = false;

        betPanel.Close();
        preBetButtonsPanel.Close();
    }

    /// <summary>
    /// Ends a hand. Both betting panels close, FireResetData lets subscribers clear their state,
    /// the winners from index 2 are animated, and all pre-selected choices and the pre-call amount
    /// are cleared before the next hand.
    /// </summary>
    private void OnGameFinished(Socket socket, Packet packet, params object[] args)
    {
        Log("OnGameFinished  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        betPanel.Close();
        preBetButtonsPanel.Close();

        FireResetData();
        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(2);

        PokerGameWinner winner = JsonUtility.FromJson<PokerGameWinner>(json);
        StartCoroutine(DisplayWinningAnimation(winner));

        betPanel.IsPreFoldSelected =
            betPanel.IsPreCheckSelected =
                betPanel.IsPreCallSelected =
                    betPanel.IsPreCallAnySelected = false;
        betPanel.PreCallSelectedAmount = 0;
    }

    /// <summary>
    /// The payload at index 2 is read as a single winner record. DisplayRevertPointAnimation moves
    /// its amount from the pot to seat winnerSeatIndex and adds it to that seat's stack.
    /// </summary>
    private void OnRevertPointReceived(Socket socket, Packet packet, params object[] args)
    {
        Log("OnRevertPointReceived : " + packet.ToString());

        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(2);

        PokerGameWinner.Winner earnedPoint = JsonUtility.FromJson<PokerGameWinner.Winner>(json);

        StartCoroutine(DisplayRevertPointAnimation(earnedPoint));
    }

    /// <summary>
    /// Handles a turn change. When the id matches the local player, the bet panel opens with amount
    /// to call = round minimum bet minus own BetAmount. Otherwise the bet panel closes, and a
    /// seated local player gets the pre-bet buttons with the same difference.
    /// </summary>
    private void OnNextTurnPlayer(Socket socket, Packet packet, params object[] args)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        Log("OnNextTurnPlayer  : " + packet.ToString());

        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(2);

        JSON_Object jsonObject = new JSON_Object(json);

        string nextTurnPlayerId = jsonObject.getString("nextTurnPlayerId");

        PokerPlayer ownPlayer = GetOwnPlayer();

        if (nextTurnPlayerId.Equals(PokerAPIManager.Instance.playerId))
        {
            long minBetAmountInRound = HistoryManager.GetInstance().GetMinBetAmountInCurrentRound(CurrentRound);
            long buyinAmount = ownPlayer.BuyInAmount;
            betPanel.OpenBetPanel(minBetAmountInRound - ownPlayer.BetAmount, buyinAmount);
        }
        else
        {
            betPanel.Close();
            if (ownPlayer != null)
            {
                long minBetAmountInRound = HistoryManager.GetInstance().GetMinBetAmountInCurrentRound(CurrentRound);
                preBetButtonsPanel.OpenPreBet(minBetAmountInRound - ownPlayer.BetAmount);
            }
        }
    }

    private void OnPlayerCardsDataReceived(Socket socket, Packet packet, params object[] args)
    {
    }

    /// <summary>
    /// Clears the per-hand table state between hands: the history panel, community cards, pot, side
    /// pots and HistoryManager's bet records.
    /// </summary>
    private void OnPokerResetGame(Socket socket, Packet packet, params object[] args)
    {
        UIManager.Instance.historyPanel.OnPokerResetGame();

        ResetTableCards();

        PotAmount = 0;

        ResetSidePots();

        HistoryManager.GetInstance().ResetHistory();
        CheckForMinimumChips();
    }

    /// <summary>
    /// Unlike most pushed events, the hand strength is read at index 1 and shown only on the local
    /// player's meter.
    /// </summary>
    private void OnPlayerHandInfoReceived(Socket socket, Packet packet, params object[] args)
    {
        LogWarning("OnPlayerHandInfoReceived  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }
        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(1);

        PokerHandStrength strength = JsonUtility.FromJson<PokerHandStrength>(json);
        PokerPlayer ownPlayer = GetOwnPlayer();

        if (ownPlayer != null)
        {
            ownPlayer.SetStrengthMeter(strength.message);
        }
    }

    /// <summary>
    /// Applies one betting action. After it, if the local player is seated and still Playing,
    /// SetPresetButtons works out the amount still to call.
    /// </summary>
    private void OnPlayerActionReceived(Socket socket, Packet packet, params object[] args)
    {
        print("OnPlayerActionReceived  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(2);

        PlayerAction action = JsonUtility.FromJson<PlayerAction>(json);

        PerformPlayerAction(action);

        PokerPlayer ownPlayer = GetOwnPlayer();
        if (HasJoinedRoom && ownPlayer != null && ownPlayer.status == PlayerStatus.Playing)
        {
            SetPresetButtons();
        }
    }

    /// <summary>
    /// The leaving id is read from "playerId" at index 2. RemovePlayer ignores ids that no seat
    /// holds.
    /// </summary>
    private void OnPlayerLeft(Socket socket, Packet packet, params object[] args)
    {
        Log("OnPlayerLeft  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }
        
        JSONArray jsonArray = new JSONArray(packet.ToString());

        JSON_Object jsonObject = new JSON_Object(jsonArray.getString(2));

        RemovePlayer(jsonObject.getString("playerId"));
    }

    /// <summary>
    /// Reply to a leave request. The loader shown by LeaveFromRoom is hidden. On success the panel
    /// closes and the lobby opens; otherwise the server's message is shown and the player stays at
    /// the table.
    /// </summary>
    private void OnLeaveRoomDone(Socket socket, Packet packet, params object[] args)
    {
        Log("OnLeaveRoomDone  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        UIManager.Instance.HideLoader();

        JSONArray jsonArray = new JSONArray(packet.ToString());

        PokerEventResponse response =
            JsonUtility.FromJson<PokerEventResponse>(jsonArray.getString(0));

        if (response.status.Equals("success"))
        {
            // Cleared before the close, so OnDisable does not send a second leave.
            HasJoinedRoom = false;

            UIManager.Instance.texasGamePanel.Close();

            UIManager.Instance.lobbyPanel.Open();

            // HasJoinedRoom is already false, so these buttons end up disabled.
            btnMessage.interactable = btnMessage2.interactable = HasJoinedRoom;

            btnRebuy.interactable = HasJoinedRoom;
        }
        else
        {
            UIManager.Instance.DisplayMessagePanel(response.message, null);
        }
    }

    private void OnUnsubscribeRoomDone(Socket socket, Packet packet, params object[] args)
    {
        Log("OnUnsubscribeRoomDone  : " + packet.ToString());
    }

    /// <summary>
    /// Chat arrives at index 1 with "playerName" and a nested "message" object. A nested "message"
    /// string is passed to the chat panel. Nothing is shown while IsChatBlocked is set.
    /// </summary>
    private void OnChatMessageReceived(Socket socket, Packet packet, params object[] args)
    {
        Log("---------- Chat Message Received ---------- " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        if (IsChatBlocked)
        {
            return;
        }

        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(1);

        JSON_Object jsonObject = new JSON_Object(json);

        string playerName = jsonObject.getString("playerName");

        JSON_Object innerJsonObject = jsonObject.getJSONObject("message");

        if (innerJsonObject.has("message"))
        {
            try
            {
                string message = innerJsonObject.getString("message");

                chatPanel.OnChatMessageReceived(playerName, message);
            }
            catch (Exception e)
            {
                Log("Exception  : " + e);
            }
        }
        else if (innerJsonObject.has("emoticonId"))
        {
            string emoticonId = innerJsonObject.getString("emoticonId");
        }
    }

    private void OnRoundStarted(Socket socket, Packet packet, params object[] args)
    {
        Log("PokerNewRoundStarted  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }
    }

    /// <summary>
    /// Stores the game id and number from index 2, shows the number, and restarts betting at
    /// Preflop. HistoryManager then compares bets against that round.
    /// </summary>
    private void OnGameStarted(Socket socket, Packet packet, params object[] args)
    {
        Log("PokerGameStarted  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        JSONArray jsonArray = new JSONArray(packet.ToString());

        string json = jsonArray.getString(2);

        JSON_Object jsonObject = new JSON_Object(json);

        Constants.Poker.GameId = jsonObject.getString("gameId");
        Constants.Poker.GameNumber = jsonObject.getString("gameNumber");
        txtGameId.text = "Game ID : " + Constants.Poker.GameNumber;
        CurrentRound = PokerGameRound.Preflop;
    }

    /// <summary>
    /// The gift payload is read at index 0 with SenderID, GiftID and ReceiverID. A GiftID that is
    /// not an integer throws inside the try and is only logged. The sender may be null when not
    /// seated, and it is passed on as is.
    /// </summary>
    private void OnGiftReceived(Socket socket, Packet packet, params object[] args)
    {
        Log("OnGiftReceived  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }

        JSONArray jsonArray = new JSONArray(packet.ToString());

        try
        {
            JSON_Object jsonObject = new JSON_Object(jsonArray.getString(0));

            string senderId = jsonObject.getString("SenderID");

            int giftId = int.Parse(jsonObject.getString("GiftID"));

            string receiverId = jsonObject.getString("ReceiverID");

            PokerPlayer senderPlayer = GetPlayerById(senderId);

            if (receiverId != null)
            {
                PokerPlayer receiverPlayer = GetPlayerById(receiverId);

                if (receiverPlayer != null)
                {
                    receiverPlayer.GiftReceived(senderPlayer, giftId);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("OnGiftReceived -> exception  : " + e);
        }
    }

    /// <summary>
    /// Both room closing warnings show a plain message panel with no action on confirm.
    /// </summary>
    private void OnRoomToCloseOneHour(Socket socket, Packet packet, params object[] args)
    {
        Log("OnRoomToCloseOneHour  : " + packet.ToString());

        UIManager.Instance.DisplayMessagePanel("Room will be close in next one hour.", null);
    }

    private void OnRoomToCloseHalfHour(Socket socket, Packet packet, params object[] args)
    {
        Log("OnRoomToCloseHalfHour  : " + packet.ToString());

        UIManager.Instance.DisplayMessagePanel("Room will be close in next half hour", null);
    }

    private void OnPlayerSidePotReceived(Socket socket, Packet packet, params object[] args)
    {
    }

    /// <summary>
    /// The tip payload is read at index 1 after the event name is removed from the packet. The chip
    /// animation runs only when GetPlayerById finds no active seat with this id and the panel is
    /// active.
    /// </summary>
    private void OnPlayerGiveTipToDealer(Socket socket, Packet packet, params object[] args)
    {
        Log("OnPlayerGiveTipToDealer  : " + packet.ToString());

        JSONArray jsonArray = new JSONArray(packet.RemoveEventName(false));

        string json = jsonArray.getString(1);

        JSON_Object jsonObject = new JSON_Object(json);

        string playerId = jsonObject.getString("playerId");

        long chips = jsonObject.getLong("chips");

        PokerPlayer player = GetPlayerById(playerId);

        if (player == null && gameObject.activeSelf)
        {
            // A copy of the pot label carries the tipped amount. It starts at this manager's
            // position and moves over 2 seconds to the dealer message box, and is destroyed after
            // 2 seconds. DisplayDealerTipMessage shows the dealer text after its default 2 second
            // delay.
            GameObject imgPotObj = Instantiate(txtPotAmount.transform.parent.gameObject);
            instantiatedObjectsList.Add(imgPotObj);
            imgPotObj.SetActive(true);
            imgPotObj.GetComponentInChildren<Text>(true).text = MyExtension.ConvertToCommaSeparatedValue(chips);
            imgPotObj.transform.SetParent(UIManager.Instance.texasGamePanel.instantiatedObjectsParent, false);
            imgPotObj.transform.position = transform.position;
            Destroy(imgPotObj, 2.0f);
            DisplayDealerTipMessage();

            Hashtable ht =
                new Hashtable
                {
                    {
                        "position",
                        UIManager.Instance.texasGamePanel.txtDealerMessage.transform.parent.parent.position
                    },
                    {
                        "time",
                        2.0f
                    }
                };
            iTween.MoveTo(imgPotObj, ht);
        }
    }

    private void OnFriendInvitationReceived(Socket socket, Packet packet, params object[] args)
    {
        Log("OnFriendInvitationReceived  : " + packet.ToString());

        if (!gameObject.activeSelf)
        {
            return;
        }
    }

    /// <summary>
    /// The tournament winners at index 2 are handed to the winner panel.
    /// </summary>
    private void OnTournamentFinished(Socket socket, Packet packet, params object[] args)
    {
        Log("OnTournamnetFinished  : " + packet.ToString());

        JSONArray jsonArray = new JSONArray(packet.ToString());

        TournamentWinner winner =
            JsonUtility.FromJson<TournamentWinner>(jsonArray.getString(2));

        UIManager.Instance.tournamentWinnerPanel.DisplayTournamentWinners(winner);
    }

    /// <summary>
    /// The blind level text at index 2 is shown in a new table message object parented under this
    /// manager.
    /// </summary>
    private void OnBlindLevelUpdated(Socket socket, Packet packet, params object[] args)
    {
        Log("OnBlindLevelUpdated  : " + packet.ToString());

        JSONArray jsonArray = new JSONArray(packet.ToString());

        TableMessageTextObject message = Instantiate(txtTableMesagePrefab).GetComponent<TableMessageTextObject>();

        message.transform.SetParent(transform, false);

        message.txtMessage.text = jsonArray.getString(2);
    }

    #endregion

    /// <summary>
    /// Sends the auto rebuy setting. When the toggle is on, the amount is the buy-in panel's last
    /// buy-in; when it is off, the amount is 0. The reply is only logged.
    /// </summary>
    public void rebuyValueChanged()
    {
        PokerAPIManager.Instance.UpdateAutoBuyin(UIManager.Instance.lobbyPanel.gameType,
            Constants.Player.PlayerInfo.id, btnRebuy.isOn ? buyInPanel.LastBuyinAmount : 0,
            (socket, packet, args) => { Log("rebuyValueChanged  : " + packet.ToString()); });
    }

    #region BUTTON CLICK METHODS

    /// <summary>
    /// The chat history is cleared as soon as the button is tapped, even if the player then
    /// cancels. Only confirming calls LeaveFromRoom.
    /// </summary>
    public void OnLobbyButtonTap()
    {
        chatPanel.txtChatHistory.text = string.Empty;
        UIManager.Instance.DisplayConfirmationPanel(
            "You will be redirected to lobby. Are you sure?",
            () =>
            {
                LeaveFromRoom();
            }, () =>
            {
            });

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnMenuButtonTap()
    {
        SoundManager.Instance.PlayButtonSound();
    }

    public void OnChipsButtonTap()
    {
        UIManager.Instance.inAppPanel.Open();

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnChatButtonTap()
    {
        chatPanel.gameObject.SetActive(!chatPanel.gameObject.activeSelf);

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnLogButtonTap()
    {
        historyPanel.gameObject.SetActive(!historyPanel.gameObject.activeSelf);

        SoundManager.Instance.PlayButtonSound();
    }

    /// <summary>
    /// Flies three cards from the card spawn point to flop slots 0 to 2. Each slot is shown when
    /// its card lands.
    /// </summary>
    public void GenerateFlopTableCards()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each callback needs its own copy of the index. Capturing i directly would make every
            // callback see 3 after the loop and run past the flop slots.
            int cardIndex = i;
            GameObject cardObj = Instantiate(cardPrefab);
            cardObj.transform.SetParent(instantiatedObjectsParent, false);

            Utility.Instance.DistributeCard(cardObj.transform, cardGeneratePosition.position,
                tableCardsList[cardIndex].transform.position, 5.0f, () =>
                {
                    tableCardsList[cardIndex].gameObject.SetActive(true);
                    Destroy(cardObj);
                });
        }
    }

    public void GenerateTurnTableCard()
    {
        GameObject cardObj = Instantiate(cardPrefab);
        cardObj.transform.SetParent(instantiatedObjectsParent, false);

        // Same flight as the flop but for slot 3 alone; the river method below targets slot 4.
        Utility.Instance.DistributeCard(cardObj.transform, cardGeneratePosition.position,
            tableCardsList[3].transform.position, 5.0f, () =>
            {
                tableCardsList[3].gameObject.SetActive(true);
                Destroy(cardObj);
            });
    }

    public void GenerateRiverTableCard()
    {
        GameObject cardObj = Instantiate(cardPrefab);
        cardObj.transform.SetParent(instantiatedObjectsParent, false);

        Utility.Instance.DistributeCard(cardObj.transform, cardGeneratePosition.position,
            tableCardsList[4].transform.position, 5.0f, () =>
            {
                tableCardsList[4].gameObject.SetActive(true);
                Destroy(cardObj);
            });
    }

    /// <summary>
    /// Tips the dealer from the global chip count. Texas and Omaha use different API calls with the
    /// same flow. The button stays disabled until the reply arrives, and only a "success" reply
    /// deducts TipAmount locally and refreshes the chip label.
    /// </summary>
    public void OnTipButtonTap()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            if (Constants.Player.PlayerInfo.chips < Constants.Poker.TipAmount)
            {
                UIManager.Instance.DisplayMessagePanel("You do not have enough chips.", null);
            }
            else
            {
                btnTip.interactable = false;

                PokerAPIManager.Instance.TipToDealer(Constants.Poker.TipAmount, (socket, packet, args) =>
                {
                    btnTip.interactable = true;

                    Log("Tip to dealer  : " + packet.ToString());

                    JSONArray jsonArray = new JSONArray(packet.ToString());

                    PokerEventResponse response =
                        JsonUtility.FromJson<PokerEventResponse>(jsonArray.getString(0));

                    if (response.status.Equals("success"))
                    {
                        Constants.Player.PlayerInfo.chips -= Constants.Poker.TipAmount;

                        DisplayTotalChips();
                    }
                });
            }
        }
        else
        {
            if (Constants.Player.PlayerInfo.chips < Constants.Poker.TipAmount)
            {
                UIManager.Instance.DisplayMessagePanel("You do not have enough chips.", null);
            }
            else
            {
                btnTip.interactable = false;

                PokerAPIManager.Instance.OmaTipToDealer(Constants.Poker.TipAmount, (socket, packet, args) =>
                {
                    btnTip.interactable = true;

                    Log("Tip to dealer  : " + packet.ToString());

                    JSONArray jsonArray = new JSONArray(packet.ToString());

                    PokerEventResponse response =
                        JsonUtility.FromJson<PokerEventResponse>(jsonArray.getString(0));

                    if (response.status.Equals("success"))
                    {
                        Constants.Player.PlayerInfo.chips -= Constants.Poker.TipAmount;

                        DisplayTotalChips();
                    }
                });
            }
        }

        SoundManager.Instance.PlayButtonSound();
    }

    /// <summary>
    /// Looks through the current game type's seats by the IsOwnPlayer flag alone, whether or not
    /// the seat is active. The last flagged seat wins, and null means the local player is not
    /// seated.
    /// </summary>
    public PokerPlayer GetOwnPlayer()
    {
        PokerPlayer player = null;

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            foreach (PokerPlayer plr in playersList)
            {
                if (plr.IsOwnPlayer)
                {
                    player = plr;
                }
            }
        }
        else
        {
            foreach (PokerPlayer plr in OMAPlayersList)
            {
                if (plr.IsOwnPlayer)
                {
                    player = plr;
                }
            }
        }

        return player;
    }

    /// <summary>
    /// Sitting down needs global chips of at least the lobby's minimum buy-in. With 500 chips
    /// against a 1,000 minimum the player only gets a message; otherwise the buy-in panel opens for
    /// this seat with the minimum and maximum range.
    /// </summary>
    public void OnSeatButtonTap(int seatIndex)
    {
        Log("Seat selected  : " + seatIndex);

        if (Constants.Player.PlayerInfo.chips < UIManager.Instance.lobbyPanel.selectedMinBuyinAmount)
        {
            UIManager.Instance.DisplayMessagePanel("You do not have enough chips to play in this table.", null);
        }
        else
        {
            buyInPanel.SelectedSeatIndex = seatIndex;
            buyInPanel.OpenBuyinPanel(UIManager.Instance.lobbyPanel.selectedMinBuyinAmount,
                UIManager.Instance.lobbyPanel.selectedMaxBuyinAmount);
        }

        SoundManager.Instance.PlayButtonSound();
    }

    #endregion

    #region METHODS

    /// <summary>
    /// Only active seats match, so a closed seat with a stale id is ignored. The last match wins,
    /// and null means no active seat holds this id.
    /// </summary>
    public PokerPlayer GetPlayerById(string playerId)
    {
        PokerPlayer player = null;

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            foreach (PokerPlayer plr in playersList)
            {
                if (plr.playerId.Equals(playerId) && plr.gameObject.activeSelf)
                {
                    player = plr;
                }
            }
        }
        else
        {
            foreach (PokerPlayer plr in OMAPlayersList)
            {
                if (plr.playerId.Equals(playerId) && plr.gameObject.activeSelf)
                {
                    player = plr;
                }
            }
        }

        return player;
    }

    /// <summary>
    /// Counts active seats whose status is Playing or Allin. Folded and empty seats do not count.
    /// The count decides whether a winner gets a hand rank shown and whether a turn timer runs.
    /// </summary>
    public int GetActivePlayersCount()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            int count = 0;

            foreach (PokerPlayer plr in playersList)
            {
                if (plr.gameObject.activeSelf)
                {
                    if (plr.status == PlayerStatus.Playing || plr.status == PlayerStatus.Allin)
                    {
                        count++;
                    }
                }
            }

            return count;
        }
        else
        {
            int count = 0;
            foreach (PokerPlayer plr in OMAPlayersList)
            {
                if (plr.gameObject.activeSelf)
                {
                    if (plr.status == PlayerStatus.Playing || plr.status == PlayerStatus.Allin)
                    {
                        count++;
                    }
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Stopping by name before starting restarts the message timer on repeated tips instead of
    /// overlapping two copies. StopCoroutine with a string only stops coroutines started with the
    /// string form, so both calls must keep using it.
    /// </summary>
    public void DisplayDealerTipMessage(float timer = 2)
    {
        StopCoroutine("DisplayDealerTipMessageIEnum");
        StartCoroutine("DisplayDealerTipMessageIEnum", timer);
    }

    /// <summary>
    /// Shows the global chip count under a "Total Chips" heading.
    /// </summary>
    public void DisplayTotalChips()
    {
        txtTotalChips.text = "Total Chips\n" + MyExtension.ConvertToCommaSeparatedValue(Constants.Player.PlayerInfo.chips);
    }

    public void OnPreviewButtonTap()
    {
        IsPreviewOpen = !IsPreviewOpen;
    }

    #endregion

    #region PRIVATE METHODS

    /// <summary>
    /// The loader stays up until OnLeaveRoomDone hides it.
    /// </summary>
    public void LeaveFromRoom()
    {
        UIManager.Instance.DisplayLoader("Please wait..");
        PokerAPIManager.Instance.LeaveRoom(UIManager.Instance.lobbyPanel.gameType, OnLeaveRoomDone);
    }

    /// <summary>
    /// Hides every seat button of the current layout, blocks taps, and hides each button's animator
    /// child.
    /// </summary>
    private void DisableSeat()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            for (int i = 0; i < seatButtonsList.Count; i++)
            {
                seatButtonsList[i].Close();
                seatButtonsList[i].interactable = false;
                seatButtonsList[i].GetComponentInChildren<Animator>(true).gameObject.SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < OMASeatButtonsList.Count; i++)
            {
                OMASeatButtonsList[i].Close();
                OMASeatButtonsList[i].interactable = false;
                OMASeatButtonsList[i].GetComponentInChildren<Animator>(true).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Places or refreshes one player. "Left" records are skipped, and a seat already shown only
    /// takes a new stack. A new player fills the seat at its server index. For the local player,
    /// all seat buttons close, the table rotates, the buy-in panel closes and HasJoinedRoom is set.
    /// The status, fold mark and card slots follow the record.
    /// </summary>
    private void GeneratePlayer(PokerPlayerInfo playerInfo)
    {
        List<PokerPlayer> plrsList = UIManager.Instance.lobbyPanel.gameType == GameType.Texas
            ? playersList
            : OMAPlayersList;

        List<Button> seatBtnList = UIManager.Instance.lobbyPanel.gameType == GameType.Texas
            ? seatButtonsList
            : OMASeatButtonsList;

        if (playerInfo.status.Equals("Left"))
        {
            return;
        }

        if (GetPlayerById(playerInfo.id) != null)
        {
            // A seat already shown (a resubscribe) takes the server's stack again, from which the
            // history replay then takes this round's bets.
            GetPlayerById(playerInfo.id).BuyInAmount = (long)playerInfo.chips;
            return;
        }

        // Seat index comes straight from the server with no range check, so it must be below the
        // layout's seat count.
        plrsList[playerInfo.seatIndex].playerInfo = playerInfo;
        plrsList[playerInfo.seatIndex].playerId = playerInfo.id;
        // The join is logged only when the seat opens here, so a record for a seat that is already
        // visible adds no duplicate log line.
        if (!plrsList[playerInfo.seatIndex].gameObject.activeSelf)
        {
            plrsList[playerInfo.seatIndex].Open();

            UIManager.Instance.historyPanel.AddPlayerJoinLog(playerInfo.playerName);
        }

        plrsList[playerInfo.seatIndex].DownloadProfilePic();
        seatBtnList[playerInfo.seatIndex].Close();
        plrsList[playerInfo.seatIndex].txtName.text = playerInfo.playerName;

        // Once the local player is seated, every seat button closes, so nobody can take a second
        // seat.
        if (playerInfo.id.Equals(PokerAPIManager.Instance.playerId))
        {
            for (int i = 0; i < seatBtnList.Count; i++)
            {
                seatBtnList[i].interactable = false;
                seatBtnList[i].Close();
                seatBtnList[i].GetComponentInChildren<Animator>(true).gameObject.SetActive(false);
            }

            ownPlayerSeatIndex = playerInfo.seatIndex;

            // ownPlayerSeatIndex must be stored first, because the rotation reads it.
            CentralizeOwnPlayer();

            plrsList[playerInfo.seatIndex].ScaleUp(false);

            buyInPanel.Close();

            HasJoinedRoom = true;
        }
        else
        {
            plrsList[playerInfo.seatIndex].ScaleDown(false);
        }

        plrsList[playerInfo.seatIndex].IsOwnPlayer = playerInfo.id.Equals(PokerAPIManager.Instance.playerId);

        // The server's chip count becomes the seat's table stack. Later actions change it through
        // PerformPlayerAction and the winning animations.
        plrsList[playerInfo.seatIndex].BuyInAmount = (long)playerInfo.chips;

        plrsList[playerInfo.seatIndex].imgStrengthMeter.transform.parent.gameObject.SetActive(
            playerInfo.id.Equals(PokerAPIManager.Instance.playerId));

        // A folded player shows as Fold whatever status the record carries.
        PlayerStatus status =
            playerInfo.status.ToEnum<PlayerStatus>();
        plrsList[playerInfo.seatIndex].status = status;
        plrsList[playerInfo.seatIndex].status =
            playerInfo.folded ? PlayerStatus.Fold : status;

        plrsList[playerInfo.seatIndex].imgFold.gameObject.SetActive(playerInfo.folded);

        // Only a seat Playing and not folded shows card slots. The local seat opens its face slots
        // (two for Texas, four for Omaha) and closes the back slots; other seats do the reverse.
        // Every other seat has all slots closed.
        if (playerInfo.status.Equals(PlayerStatus.Playing.ToString()) && !playerInfo.folded)
        {
            if (playerInfo.id.Equals(PokerAPIManager.Instance.playerId))
            {
                plrsList[playerInfo.seatIndex].ownPlayerCard1.Open();
                plrsList[playerInfo.seatIndex].ownPlayerCard2.Open();

                if (UIManager.Instance.lobbyPanel.gameType == GameType.Omaha)
                {
                    plrsList[playerInfo.seatIndex].ownPlayerCard3.Open();
                    plrsList[playerInfo.seatIndex].ownPlayerCard4.Open();
                }

                plrsList[playerInfo.seatIndex].otherPlayerCard1.Close();
                plrsList[playerInfo.seatIndex].otherPlayerCard2.Close();

                plrsList[playerInfo.seatIndex].otherPlayerCard3.Close();
                plrsList[playerInfo.seatIndex].otherPlayerCard4.Close();
            }
            else
            {
                plrsList[playerInfo.seatIndex].ownPlayerCard1.Close();
                plrsList[playerInfo.seatIndex].ownPlayerCard2.Close();

                plrsList[playerInfo.seatIndex].ownPlayerCard3.Close();
                plrsList[playerInfo.seatIndex].ownPlayerCard4.Close();

                if (UIManager.Instance.lobbyPanel.gameType == GameType.Omaha)
                {
                    plrsList[playerInfo.seatIndex].otherPlayerCard3.Open();
                    plrsList[playerInfo.seatIndex].otherPlayerCard4.Open();
                }

                plrsList[playerInfo.seatIndex].otherPlayerCard1.Open();
                plrsList[playerInfo.seatIndex].otherPlayerCard2.Open();
            }
        }
        else
        {
            plrsList[playerInfo.seatIndex].ownPlayerCard1.Close();
            plrsList[playerInfo.seatIndex].ownPlayerCard2.Close();

            plrsList[playerInfo.seatIndex].ownPlayerCard3.Close();
            plrsList[playerInfo.seatIndex].ownPlayerCard4.Close();

            plrsList[playerInfo.seatIndex].otherPlayerCard1.Close();
            plrsList[playerInfo.seatIndex].otherPlayerCard2.Close();

            plrsList[playerInfo.seatIndex].otherPlayerCard3.Close();
            plrsList[playerInfo.seatIndex].otherPlayerCard4.Close();
        }
    }

    /// <summary>
    /// Frees the leaving player's seat. The leave is logged, the seat is closed and its identity
    /// and status cleared. For the local player the table stack goes back to the global chips, a
    /// cash game returns to the lobby, and HasJoinedRoom is cleared. For others, the seat button is
    /// offered again only to a watcher.
    /// </summary>
    private void RemovePlayer(string playerId)
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            int seatIndex = GetPlayerIndexByPlayerId(playerId);
            if (seatIndex != -1)
            {
                UIManager.Instance.historyPanel.AddPlayerLeftLog(playersList[seatIndex].playerInfo.playerName);

                playersList[seatIndex].Close();
                playersList[seatIndex].playerInfo = null;
                playersList[seatIndex].playerId = string.Empty;
                playersList[seatIndex].status = PlayerStatus.None;
                playersList[seatIndex].IsOwnPlayer = false;

                // When the local player leaves a sit-and-go, the table stays open, because only a
                // cash game closes the panel here.
                if (playerId.Equals(PokerAPIManager.Instance.playerId))
                {
                    Constants.Player.PlayerInfo.chips += playersList[seatIndex].BuyInAmount;
                    playersList[seatIndex].BuyInAmount = 0;

                    if (UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.CashGame)
                    {
                        this.Close();
                        UIManager.Instance.lobbyPanel.Open();
                    }

                    HasJoinedRoom = false;
                }
                else
                {
                    // A seated player gets no button on the freed seat, while a watcher gets a
                    // tappable one.
                    seatButtonsList[seatIndex].gameObject.SetActive(!HasJoinedRoom);
                    seatButtonsList[seatIndex].interactable = !HasJoinedRoom;
                    seatButtonsList[seatIndex].GetComponentInChildren<Animator>(true).gameObject
                        .SetActive(!HasJoinedRoom);
                }
            }
        }
        else
        {
            int seatIndex = GetPlayerIndexByPlayerId(playerId);
            if (seatIndex != -1)
            {
                UIManager.Instance.historyPanel.AddPlayerLeftLog(OMAPlayersList[seatIndex].playerInfo.playerName);

                OMAPlayersList[seatIndex].Close();
                OMAPlayersList[seatIndex].playerInfo = null;
                OMAPlayersList[seatIndex].playerId = string.Empty;
                OMAPlayersList[seatIndex].status = PlayerStatus.None;
                OMAPlayersList[seatIndex].IsOwnPlayer = false;

                if (playerId.Equals(PokerAPIManager.Instance.playerId))
                {
                    Constants.Player.PlayerInfo.chips += OMAPlayersList[seatIndex].BuyInAmount;
                    OMAPlayersList[seatIndex].BuyInAmount = 0;

                    if (UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.CashGame)
                    {
                        this.Close();
                        UIManager.Instance.lobbyPanel.Open();
                    }

                    HasJoinedRoom = false;
                }
                else
                {
                    OMASeatButtonsList[seatIndex].gameObject.SetActive(!HasJoinedRoom);
                    OMASeatButtonsList[seatIndex].interactable = !HasJoinedRoom;
                    OMASeatButtonsList[seatIndex].GetComponentInChildren<Animator>(true).gameObject
                        .SetActive(!HasJoinedRoom);
                }
            }
        }
    }

    /// <summary>
    /// Rotates the layout so the local seat lands on slot 0. Seat i moves to slot (i + Count − own
    /// index) mod Count. With nine seats and own seat 3, the offset is 6: seat 3 goes to slot 0,
    /// seat 0 to slot 6, and seat 5 to slot 2. Seat buttons, dealer chips, bet labels and side pots
    /// move with their seat.
    /// </summary>
    private void CentralizeOwnPlayer()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            int pos = GetOwnPlayerPositionToMoveCenter();
            for (int i = 0; i < playersList.Count; i++)
            {
                int newPosIndex = i + pos;

                // i + pos never exceeds 2 × Count − 1, because pos is at most Count, so one
                // subtraction is enough to wrap into range.
                if (newPosIndex > playersList.Count - 1)
                {
                    newPosIndex -= playersList.Count;
                }

                playersList[i].transform.position = seatButtonsList[i].transform.position = playerPositionsList[newPosIndex].position;

                playersList[i].imgDealer.transform.position = dealerPositionsList[newPosIndex].position;
                playersList[i].txtBetAmount.transform.parent.position = playerBetAmountPositionsList[newPosIndex].position;
                sidePotImageList[i].transform.position = playerSidePotAmountPositionList[newPosIndex].position;
            }
        }
        else
        {
            int pos = GetOwnPlayerPositionToMoveCenter();
            for (int i = 0; i < OMAPlayersList.Count; i++)
            {
                int newPosIndex = i + pos;

                if (newPosIndex > OMAPlayersList.Count - 1)
                {
                    newPosIndex -= OMAPlayersList.Count;
                }

                OMAPlayersList[i].transform.position = OMAPlayerPositionsList[newPosIndex].position;
                OMASeatButtonsList[i].transform.position = OMAPlayerPositionsList[newPosIndex].position;

                OMAPlayersList[i].imgDealer.transform.position = OMADealerPositionsList[newPosIndex].position;
                OMAPlayersList[i].txtBetAmount.transform.parent.position = OMAPlayerBetAmountPositionsList[newPosIndex].position;
                sidePotImageList[i].transform.position = playerSidePotAmountPositionList[newPosIndex].position;
            }
        }
    }

    /// <summary>
    /// Returns Count minus the local seat index, a value from 1 to Count. For seat 0 it returns
    /// Count, and after wrapping every seat keeps its own slot.
    /// </summary>
    private int GetOwnPlayerPositionToMoveCenter()
    {
        int pos;

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            pos = playersList.Count - ownPlayerSeatIndex;
        }
        else
        {
            pos = OMAPlayersList.Count - ownPlayerSeatIndex;
        }

        return pos;
    }

    /// <summary>
    /// Destroys the tracked objects, then every child of both instantiation parents. That second
    /// pass also removes cards and chips that were never added to the list.
    /// </summary>
    private void DestroyAllInstantiatedObjects()
    {
        foreach (GameObject obj in instantiatedObjectsList)
        {
            if (obj != null)
                Destroy(obj);
        }

        instantiatedObjectsList = new List<GameObject>();
        foreach (Transform tr in cardsParentForInstantiatedCards)
        {
            Destroy(tr.gameObject);
        }

        foreach (Transform tr in instantiatedObjectsParent)
        {
            Destroy(tr.gameObject);
        }
    }

    /// <summary>
    /// Picks a random seat as the local one. That seat gets the own-player objects, own cards and
    /// full scale, while every other seat gets the other-player versions scaled down. The table is
    /// then rotated around it.
    /// </summary>
    private void GenerateOwnPlayer()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            ownPlayerSeatIndex = UnityEngine.Random.Range(0, playersList.Count);

            for (int i = 0; i < playersList.Count; i++)
            {
                if (i == ownPlayerSeatIndex)
                {
                    playersList[i].ownPlayerObjects.SetActive(true);
                    playersList[i].imgOwnCards.gameObject.SetActive(true);
                    playersList[i].otherPlayerObjects.SetActive(false);
                    playersList[i].imgOtherPlayerCards.gameObject.SetActive(false);
                    playersList[i].ScaleUp(false);
                }
                else
                {
                    playersList[i].ownPlayerObjects.SetActive(false);
                    playersList[i].imgOwnCards.gameObject.SetActive(false);
                    playersList[i].otherPlayerObjects.SetActive(true);
                    playersList[i].imgOtherPlayerCards.gameObject.SetActive(true);
                    playersList[i].ScaleDown(false);
                }

                playersList[i].IsOwnPlayer = (i == ownPlayerSeatIndex);
            }

            CentralizeOwnPlayer();
        }
        else
        {
            ownPlayerSeatIndex = UnityEngine.Random.Range(0, OMAPlayersList.Count);

            for (int i = 0; i < OMAPlayersList.Count; i++)
            {
                if (i == ownPlayerSeatIndex)
                {
                    OMAPlayersList[i].ownPlayerObjects.SetActive(true);
                    OMAPlayersList[i].imgOwnCards.gameObject.SetActive(true);
                    OMAPlayersList[i].otherPlayerObjects.SetActive(false);
                    OMAPlayersList[i].imgOtherPlayerCards.gameObject.SetActive(false);
                    OMAPlayersList[i].ScaleUp(false);
                }
                else
                {
                    OMAPlayersList[i].ownPlayerObjects.SetActive(false);
                    OMAPlayersList[i].imgOwnCards.gameObject.SetActive(false);
                    OMAPlayersList[i].otherPlayerObjects.SetActive(true);
                    OMAPlayersList[i].imgOtherPlayerCards.gameObject.SetActive(true);
                    OMAPlayersList[i].ScaleDown(false);
                }

                OMAPlayersList[i].IsOwnPlayer = (i == ownPlayerSeatIndex);
            }

            CentralizeOwnPlayer();
        }
    }

    /// <summary>
    /// Shows the dealer chip on one randomly chosen seat and hides it on all the others.
    /// </summary>
    private void SetDealerPlayer()
    {
        int dealerIndex;

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            dealerIndex = UnityEngine.Random.Range(0, playersList.Count);
            for (int i = 0; i < playersList.Count; i++)
            {
                playersList[i].imgDealer.gameObject.SetActive(i == dealerIndex);
            }
        }
        else
        {
            dealerIndex = UnityEngine.Random.Range(0, OMAPlayersList.Count);
            for (int i = 0; i < OMAPlayersList.Count; i++)
            {
                OMAPlayersList[i].imgDealer.gameObject.SetActive(i == dealerIndex);
            }
        }
    }

    /// <summary>
    /// Runs the turn timer on the local seat and stops it on every other seat.
    /// </summary>
    private void DisplayOwnPlayerTimer()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            for (int i = 0; i < playersList.Count; i++)
            {
                if (i == ownPlayerSeatIndex)
                {
                    playersList[i].DisplayTurnTimerAnimation();
                }
                else
                {
                    playersList[i].StopTurnTimerAnimation();
                }
            }
        }
        else
        {
            for (int i = 0; i < OMAPlayersList.Count; i++)
            {
                if (i == ownPlayerSeatIndex)
                {
                    OMAPlayersList[i].DisplayTurnTimerAnimation();
                }
                else
                {
                    OMAPlayersList[i].StopTurnTimerAnimation();
                }
            }
        }
    }

    /// <summary>
    /// Closes the five community slots and clears their images, so the next deal treats every slot
    /// as empty.
    /// </summary>
    private void ResetTableCards()
    {
        foreach (PokerCard card in tableCardsList)
        {
            card.Close();
            card.ResetImage();
        }
    }

    /// <summary>
    /// Closes every seat of the current layout and opens every seat button with its animator, the
    /// starting point that DisableSeat and OnSubscribeRoomDone then narrow.
    /// </summary>
    private void ResetAllSeats()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            for (int i = 0; i < playersList.Count; i++)
            {
                playersList[i].Close();
                seatButtonsList[i].Open();
                seatButtonsList[i].interactable = true;
                seatButtonsList[i].GetComponentInChildren<Animator>(true).gameObject.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < OMAPlayersList.Count; i++)
            {
                OMAPlayersList[i].Close();
                OMASeatButtonsList[i].Open();
                OMASeatButtonsList[i].interactable = true;
                OMASeatButtonsList[i].GetComponentInChildren<Animator>(true).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Unlike GetPlayerById, this includes inactive seats and returns the first match. It returns
    /// −1 when no seat has the id, and seats with a null id are skipped.
    /// </summary>
    public int GetPlayerIndexByPlayerId(string playerId)
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            for (int i = 0; i < playersList.Count; i++)
            {
                if (playersList[i].playerId != null && playersList[i].playerId.Equals(playerId))
                {
                    return i;
                }
            }
        }
        else
        {
            for (int i = 0; i < OMAPlayersList.Count; i++)
            {
                if (OMAPlayersList[i].playerId != null && OMAPlayersList[i].playerId.Equals(playerId))
                {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Replays one recorded action. Only bets from CurrentRound move from BuyInAmount into
    /// BetAmount. With a stack of 1,000 and preflop bets of 20 and 60 while the round is Preflop,
    /// BetAmount becomes 80 and BuyInAmount 920. A flop bet replayed during the turn enters
    /// HistoryManager only. Folds and all-ins apply whatever the round.
    /// </summary>
    private void SetGameHistoryPlayerAction(PlayerAction.ActionData action)
    {
        PokerPlayer player = GetPlayerById(action.playerId);

        if (player != null)
        {
            if (action.gameRound.ToEnum<PokerGameRound>() == CurrentRound)
            {
                player.BetAmount += action.betAmount;
                player.BuyInAmount -= action.betAmount;
                player.SetLastActionPerformed(action.action, action.betAmount, action.hasRaised);
            }

            if (action.action == PokerPlayerAction.Fold)
            {
                player.imgFold.Open();
                player.status = PlayerStatus.Fold;
                player.playerInfo.status = PlayerStatus.Fold.ToString();
            }
            else if (action.action == PokerPlayerAction.Allin)
            {
                player.status = PlayerStatus.Allin;
                player.playerInfo.status = PlayerStatus.Allin.ToString();
            }

            HistoryManager.GetInstance().AddHistory(player.playerId, player.playerInfo.playerName,
                action.gameRound.ToEnum<PokerGameRound>(), action.betAmount, player.BetAmount,
                action.action, action.hasRaised);
        }
    }

    private void CheckForMinimumChips()
    {
    }

    /// <summary>
    /// Applies a live action. One short animation is chosen, then BetAmount grows by the bet and
    /// BuyInAmount takes the server's playerBuyIn instead of being reduced locally. A fold shows
    /// the fold mark and sends the cards to the dealer, an all-in sets the status, and the action
    /// is recorded against CurrentRound.
    /// </summary>
    private void PerformPlayerAction(PlayerAction action)
    {
        if (action.action != null)
        {
            Debug.LogWarning(action.action.action);
            PokerPlayer player = GetPlayerById(action.action.playerId);
            if (player != null)
            {
                // A pulse shows a seat that already has chips in front of it and adds more. A seat
                // with 50 in that raises by 100 passes, since 50 > 0 and 50 < 150; a first bet
                // from 0 does not.
                if (player.BetAmount > 0 && player.BetAmount < player.BetAmount + action.action.betAmount)
                {
                    Image betBgImg = Instantiate(imgBetBgPrefab);
                    betBgImg.CrossFadeAlpha(0.75f, 0, true);
                    betBgImg.transform.SetParent(instantiatedObjectsParent, false);
                    betBgImg.GetComponentInChildren<Text>().text = string.Empty;
                    betBgImg.transform.position = player.txtBetAmount.transform.position;
                    Destroy(betBgImg.gameObject, 1.0f);
                    iTween.ScaleTo(betBgImg.gameObject, Vector2.one * 1.65f, 0.75f);
                    betBgImg.CrossFadeAlpha(0, 0.75f, true);
                }
                else if (action.action.action == PokerPlayerAction.Check
                         || (action.action.action == PokerPlayerAction.Call && action.action.betAmount == 0))
                {
                    Image lastActionImg = Instantiate(imgLastActionPrefab);
                    lastActionImg.transform.SetParent(instantiatedObjectsParent, false);
                    lastActionImg.transform.position = player.transform.position;
                    Destroy(lastActionImg.gameObject, 2.0f);
                    lastActionImg.GetComponentInChildren<Text>().text = "CHECK";
                    lastActionImg.GetComponentInChildren<Text>().color = Color.green;
                    Vector3 toPos = lastActionImg.transform.position;
                    toPos.y += 15;
                    iTween.MoveTo(lastActionImg.gameObject, toPos, 1.75f);
                    lastActionImg.CrossFadeAlpha(0.25f, 1.75f, true);
                }
                else if (action.action.action == PokerPlayerAction.Bet
                         && player.BetAmount < player.BetAmount + action.action.betAmount)
                {
                    Image lastActionImg = Instantiate(imgLastActionPrefab);
                    lastActionImg.transform.SetParent(instantiatedObjectsParent, false);
                    lastActionImg.transform.position = player.transform.position;
                    Destroy(lastActionImg.gameObject, 2.0f);
                    lastActionImg.GetComponentInChildren<Text>().text = "RAISE";
                    lastActionImg.GetComponentInChildren<Text>().color = Color.yellow;
                    Vector3 toPos = lastActionImg.transform.position;
                    toPos.y += 15;
                    iTween.MoveTo(lastActionImg.gameObject, toPos, 1.75f);
                    lastActionImg.CrossFadeAlpha(0.25f, 1.75f, true);
                }

                player.BetAmount += action.action.betAmount;
                player.BuyInAmount = action.playerBuyIn;
                player.SetLastActionPerformed(action.action.action, action.action.betAmount, action.action.hasRaised);

                if (action.action.action == PokerPlayerAction.Fold)
                {
                    player.imgFold.Open();
                    player.status = PlayerStatus.Fold;
                    player.playerInfo.status = PlayerStatus.Fold.ToString();
                    player.MoveCardsToDealer();
                }
                else if (action.action.action == PokerPlayerAction.Allin)
                {
                    player.status = PlayerStatus.Allin;
                    player.playerInfo.status = PlayerStatus.Allin.ToString();
                }

                HistoryManager.GetInstance().AddHistory(player.playerId, player.playerInfo.playerName, CurrentRound,
                    action.action.betAmount, player.BetAmount,
                    action.action.action, action.action.hasRaised);
            }
        }
    }

    private void SetPresetButtons()
    {
        long minBetAmountInRound = HistoryManager.GetInstance().GetMinBetAmountInCurrentRound(CurrentRound);

        PokerPlayer ownPlayer = GetOwnPlayer();
        minBetAmountInRound -= ownPlayer.BetAmount;
    }

    /// <summary>
    /// Restores full opacity on every community card image. DisplayWinningAnimation calls it at the
    /// end of the winner display.
    /// </summary>
    private void ResetMatchedTableCards()
    {
        foreach (PokerCard card in tableCardsList)
        {
            card.imgCard.CrossFadeAlpha(1, 0, true);
        }
    }

    /// <summary>
    /// Puts seat i, its button, dealer chip, bet label and side pot back at slot i, undoing
    /// CentralizeOwnPlayer.
    /// </summary>
    private void ResetSeatPositions()
    {
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            for (int i = 0; i < playersList.Count; i++)
            {
                Vector3 playerPos = seatButtonsList[i].transform.position = playerPositionsList[i].position;
                playersList[i].transform.position = playerPos;
                playersList[i].imgDealer.transform.position = dealerPositionsList[i].position;
                playersList[i].txtBetAmount.transform.parent.position = playerBetAmountPositionsList[i].position;
                sidePotImageList[i].transform.position = playerSidePotAmountPositionList[i].position;
            }
        }
        else
        {
            for (int i = 0; i < OMAPlayersList.Count; i++)
            {
                Vector3 playerPos = OMASeatButtonsList[i].transform.position = OMAPlayerPositionsList[i].position;
                OMAPlayersList[i].transform.position = playerPos;
                OMAPlayersList[i].imgDealer.transform.position = OMADealerPositionsList[i].position;
                OMAPlayersList[i].txtBetAmount.transform.parent.position = OMAPlayerBetAmountPositionsList[i].position;
                sidePotImageList[i].transform.position = playerSidePotAmountPositionList[i].position;
            }
        }
    }

    /// <summary>
    /// Empties and closes every side pot label. DisplaySidePotAmount reopens only the pots above
    /// zero.
    /// </summary>
    private void ResetSidePots()
    {
        sidePotImageList.ForEach(obj =>
        {
            obj.GetComponentInChildren<Text>(true).text = string.Empty;
            obj.Close();
        });
    }

    #endregion

    /// <summary>
    /// Deals the first cardsToGenerate community slots one after another and skips slots already
    /// showing. Each card grows from zero scale while it flies, and t rising by 5 per second makes
    /// each flight last about 0.2 seconds.
    /// </summary>
    private IEnumerator GenerateTableCards(int cardsToGenerate)
    {
        for (int i = 0; i < cardsToGenerate; i++)
        {
            if (tableCardsList[i].gameObject.activeSelf)
            {
                continue;
            }

            GameObject cardObj = Instantiate(cardPrefab);
            instantiatedObjectsList.Add(cardObj);
            cardObj.transform.SetParent(instantiatedObjectsParent, false);

            Vector3 fromPos = cardGeneratePosition.position;
            Vector3 toPos = tableCardsList[i].transform.position;

            float t = 0;
            while (t < 1f)
            {
                t += Time.deltaTime * 5;
                cardObj.transform.position = Vector3.Lerp(fromPos, toPos, t);
                cardObj.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, t);

                yield return 0;
            }

            // The card leaves the tracking list before it is destroyed, so
            // DestroyAllInstantiatedObjects only meets cards still in flight.
            instantiatedObjectsList.Remove(cardObj);
            Destroy(cardObj);

            tableCardsList[i].gameObject.SetActive(true);
            tableCardsList[i].PlayAnimation("QS");
        }
    }

    /// <summary>
    /// Waits displayAfterTime seconds, shows the dealer message box for 2 seconds, then hides it
    /// again.
    /// </summary>
    private IEnumerator DisplayDealerTipMessageIEnum(float displayAfterTime)
    {
        Debug.LogWarning("BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB");
        Debug.Log(txtDealerMessage.transform.parent.gameObject.name);
        yield return new WaitForSeconds(displayAfterTime);
        txtDealerMessage.transform.parent.gameObject.SetActive(true);
        yield return new WaitForSeconds(2f);
        txtDealerMessage.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Deals hole cards in rounds, as a dealer does: card 0 to each active Playing seat in seat
    /// order, then card 1, and for Omaha cards 2 and 3. Each card starts 0.1 seconds after the
    /// last, so three Texas players get six cards started over 0.5 seconds. Waiting for the frame
    /// end first lets the seats settle.
    /// </summary>
    private IEnumerator DistributeCards()
    {
        yield return new WaitForEndOfFrame();
        List<PokerPlayer> listOfPlayers = UIManager.Instance.lobbyPanel.gameType == GameType.Texas
            ? playersList
            : OMAPlayersList;

        int totalCardsToDistribute = UIManager.Instance.lobbyPanel.gameType == GameType.Texas ? 2 : 4;

        for (int cardIndex = 0; cardIndex < totalCardsToDistribute; cardIndex++)
        {
            for (int i = 0; i < listOfPlayers.Count; i++)
            {
                if (listOfPlayers[i].gameObject.activeSelf && listOfPlayers[i].status == PlayerStatus.Playing)
                {
                    GameObject card = Instantiate(cardPrefab);
                    card.transform.SetParent(cardsParentForInstantiatedCards, false);
                    dealtCardsAndChipsList.Add(card);

                    Vector3 fromPos = cardGeneratePosition.position;
                    Vector3 fromAngle = imgDealer.transform.localEulerAngles;
                    Vector3 fromScale = Vector3.zero;
                    Vector3 toPos, toAngle, toScale;

                    // The local seat's cards fly to its face slots, and other seats' cards fly to
                    // their back slots. The final scale is taken from the first slot of that
                    // group.
                    if (listOfPlayers[i].playerId.Equals(PokerAPIManager.Instance.playerId))
                    {
                        if (cardIndex == 0)
                        {
                            toPos = listOfPlayers[i].ownPlayerCard1.transform.position;
                            toAngle = listOfPlayers[i].ownPlayerCard1.transform.eulerAngles;
                        }
                        else if (cardIndex == 1)
                        {
                            toPos = listOfPlayers[i].ownPlayerCard2.transform.position;
                            toAngle = listOfPlayers[i].ownPlayerCard2.transform.eulerAngles;
                        }
                        else if (cardIndex == 2)
                        {
                            toPos = listOfPlayers[i].ownPlayerCard3.transform.position;
                            toAngle = listOfPlayers[i].ownPlayerCard3.transform.eulerAngles;
                        }
                        else
                        {
                            toPos = listOfPlayers[i].ownPlayerCard4.transform.position;
                            toAngle = listOfPlayers[i].ownPlayerCard4.transform.eulerAngles;
                        }

                        toScale = listOfPlayers[i].ownPlayerCard1.transform.localScale;
                    }
                    else
                    {
                        if (cardIndex == 0)
                        {
                            toPos = listOfPlayers[i].otherPlayerCard1.transform.position;
                            toAngle = listOfPlayers[i].otherPlayerCard1.transform.eulerAngles;
                        }
                        else if (cardIndex == 1)
                        {
                            toPos = listOfPlayers[i].otherPlayerCard2.transform.position;
                            toAngle = listOfPlayers[i].otherPlayerCard2.transform.eulerAngles;
                        }
                        else if (cardIndex == 2)
                        {
                            toPos = listOfPlayers[i].otherPlayerCard3.transform.position;
                            toAngle = listOfPlayers[i].otherPlayerCard3.transform.eulerAngles;
                        }
                        else
                        {
                            toPos = listOfPlayers[i].otherPlayerCard4.transform.position;
                            toAngle = listOfPlayers[i].otherPlayerCard4.transform.eulerAngles;
                        }

                        toScale = listOfPlayers[i].otherPlayerCard1.transform.localScale;
                    }

                    card.transform.localPosition = fromPos;
                    StartCoroutine(MoveDistributedCard(listOfPlayers[i], card, fromPos, toPos, fromAngle, toAngle,
                        fromScale,
                        toScale, cardIndex));

                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    /// <summary>
    /// Flies one hole card in about 1/3 s (t grows by 3 per second), then reveals the real slot.
    /// Only the local player's slot shows a face, read from playerInfo.cards[cardIndex], so that
    /// array needs at least cardIndex + 1 entries.
    /// </summary>
    private IEnumerator MoveDistributedCard(PokerPlayer plr, GameObject card, Vector3 fromPos, Vector3 toPos,
        Vector3 fromAngle, Vector3 toAngle, Vector3 fromScale, Vector3 toScale, int cardIndex)
    {
        SoundManager.Instance.PlayCardSound();

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * 3;

            card.transform.position = Vector3.Lerp(fromPos, toPos, t);
            card.transform.eulerAngles = Vector3.Lerp(fromAngle, toAngle, t);
            card.transform.localScale = Vector2.Lerp(fromScale, toScale, t);

            yield return 0;
        }

        // The flying copy is destroyed before the real slot opens, so each hole card is shown by
        // one object at a time.
        Destroy(card);

        if (cardIndex == 0)
        {
            if (plr.playerId.Equals(PokerAPIManager.Instance.playerId))
            {
                plr.ownPlayerCard1.gameObject.SetActive(true);
                plr.ownPlayerCard1.PlayAnimation(plr.playerInfo.cards[cardIndex]);
            }
            else
            {
                plr.otherPlayerCard1.gameObject.SetActive(true);
            }
        }
        else if (cardIndex == 1)
        {
            if (plr.playerId.Equals(PokerAPIManager.Instance.playerId))
            {
                plr.ownPlayerCard2.gameObject.SetActive(true);
                plr.ownPlayerCard2.PlayAnimation(plr.playerInfo.cards[cardIndex]);
            }
            else
            {
                plr.otherPlayerCard2.gameObject.SetActive(true);
            }
        }
        else if (cardIndex == 2)
        {
            if (plr.playerId.Equals(PokerAPIManager.Instance.playerId))
            {
                plr.ownPlayerCard3.gameObject.SetActive(true);
                plr.ownPlayerCard3.PlayAnimation(plr.playerInfo.cards[cardIndex]);
            }
            else
            {
                plr.otherPlayerCard3.gameObject.SetActive(true);
            }
        }
        else if (cardIndex == 3)
        {
            if (plr.playerId.Equals(PokerAPIManager.Instance.playerId))
            {
                plr.ownPlayerCard4.gameObject.SetActive(true);
                plr.ownPlayerCard4.PlayAnimation(plr.playerInfo.cards[cardIndex]);
            }
            else
            {
                plr.otherPlayerCard4.gameObject.SetActive(true);
            }
        }

        yield return 0;
    }

    /// <summary>
    /// Pays out winners one at a time after a 0.25 second pause. The winner is highlighted, with
    /// hand rank and winning cards only when more than one player is still in. A record with
    /// sidePotPlayerIndex −1 takes chips from the main pot; any other record takes them from that
    /// side pot. Each payout waits 3 seconds, and a final 3 seconds passes before the cards regain
    /// full opacity.
    /// </summary>
    private IEnumerator DisplayWinningAnimation(PokerGameWinner winner)
    {
        yield return new WaitForSeconds(0.25f);
        foreach (PokerGameWinner.Winner potWinner in winner.winners)
        {
            Log(potWinner.playerName + " has won the game with " + potWinner.hand.message + " rank");

            PokerPlayer winnerPlayer = GetPlayerById(potWinner.playerId);
            if (winnerPlayer != null)
            {
                if (GetActivePlayersCount() > 1)
                {
                    winnerPlayer.txtWinnerHandRank.text = Utility.Instance.GetHandRank(potWinner.hand.message);
                    winnerPlayer.HighlightWinner();

                    winnerPlayer.HighlightWinningCards(potWinner.hand);

                    string historyMessage = "<color=red>" + potWinner.playerName + "</color>" + " won " +
                                            potWinner.amount.ConvertToCommaSeparatedValue() + " chips with " +
                                            potWinner.hand.message;
                    UIManager.Instance.historyPanel.StorePokerWinnerHistory(historyMessage, potWinner.hand.bestCards);
                }
                else
                {
                    winnerPlayer.HighlightWinner();

                    string historyMessage = "<color=red>" + potWinner.playerName + "</color>" + " won " +
                                            potWinner.amount.ConvertToCommaSeparatedValue() + " chips.";
                    UIManager.Instance.historyPanel.StorePokerWinnerHistory(historyMessage, null);
                }
            }

            if (potWinner.sidePotPlayerIndex == -1) //POT
            {
                GameObject potChipsObj = Instantiate(txtPotAmount.transform.parent.gameObject);
                potChipsObj.SetActive(true);
                potChipsObj.GetComponentInChildren<Text>().text = potWinner.amount.ConvertToCommaSeparatedValue();
                // The pot label drops by the won amount as soon as the flight starts, and it is
                // set to zero once the chips land, which also hides it.
                PotAmount -= potWinner.amount;

                dealtCardsAndChipsList.Add(potChipsObj);

                potChipsObj.transform.SetParent(instantiatedObjectsParent, false);

                Vector3 fromPos = txtPotAmount.transform.parent.position;
                // A winner who has left the table has no seat: the chips stay at the pot.
                Vector3 toPos = winnerPlayer != null ? winnerPlayer.txtOtherPlayerBuyinAmount.transform.position : fromPos;

                SoundManager.Instance.PlayChipSound();

                float t = 0;
                while (t < 1f)
                {
                    // Flights run at 2 per second, so each payout takes half a second before the 3
                    // second pause.
                    t += Time.deltaTime * 2;
                    potChipsObj.transform.position = Vector3.Lerp(fromPos, toPos, t);

                    yield return 0;
                }

                PotAmount = 0;
                // Any rack amount floats separately from the pot toward the dealer chip while the
                // winner's stack grows by the won amount.
                if (potWinner.rackAmount > 0)
                {
                    StartCoroutine(DisplayRackAmountAnimation(potWinner.rackAmount, fromPos, imgDealer.transform.position));
                }

                if (winnerPlayer != null)
                {
                    winnerPlayer.BuyInAmount += potWinner.amount;
                }

                Destroy(potChipsObj, 0.25f);
            }
            else
            {
                GameObject potChipsObj = Instantiate(txtPotAmount.transform.parent.gameObject);
                potChipsObj.SetActive(true);
                potChipsObj.GetComponentInChildren<Text>().text = potWinner.amount.ConvertToCommaSeparatedValue();
                dealtCardsAndChipsList.Add(potChipsObj);

                potChipsObj.transform.SetParent(instantiatedObjectsParent, false);

                // Side pot chips fly from the image at sidePotPlayerIndex to the seat at
                // winnerSeatIndex, taken straight from the record rather than looked up by id.
                Vector3 fromPos = Vector3.zero, toPos = Vector3.zero;

                if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
                {
                    fromPos = sidePotImageList[potWinner.sidePotPlayerIndex].transform.position;
                    toPos = playersList[potWinner.winnerSeatIndex].txtOtherPlayerBuyinAmount.transform.position;
                }
                else
                {
                    fromPos = sidePotImageList[potWinner.sidePotPlayerIndex].transform.position;
                    toPos = OMAPlayersList[potWinner.winnerSeatIndex].txtOtherPlayerBuyinAmount.transform.position;
                }

                SoundManager.Instance.PlayChipSound();

                if (potWinner.rackAmount > 0)
                {
                    StartCoroutine(DisplayRackAmountAnimation(potWinner.rackAmount, fromPos, imgDealer.transform.position));
                }

                if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
                {
                    string sidePotText = sidePotImageList[potWinner.sidePotPlayerIndex].GetComponentInChildren<Text>()
                        .text;
                    // The side pot is read back from its label with commas removed, and then the
                    // payout and rack are taken off. A label of "1,500" with a payout of 1,200 and
                    // a rack of 300 leaves 0, which hides the image.
                    long sidePotAmount = long.Parse(sidePotText.Replace(",", string.Empty));
                    sidePotAmount -= potWinner.amount;
                    sidePotAmount -= potWinner.rackAmount;
                    sidePotImageList[potWinner.sidePotPlayerIndex].GetComponentInChildren<Text>().text =
                        sidePotAmount.ConvertToCommaSeparatedValue();

                    playersList[potWinner.winnerSeatIndex].BuyInAmount += potWinner.amount;

                    sidePotImageList[potWinner.sidePotPlayerIndex].gameObject.SetActive(sidePotAmount > 0);
                }
                else
                {
                    string sidePotText = sidePotImageList[potWinner.sidePotPlayerIndex].GetComponentInChildren<Text>()
                        .text;
                    long sidePotAmount = long.Parse(sidePotText.Replace(",", string.Empty));
                    sidePotAmount -= potWinner.amount;
                    sidePotAmount -= potWinner.rackAmount;
                    sidePotImageList[potWinner.sidePotPlayerIndex].GetComponentInChildren<Text>().text =
                        sidePotAmount.ConvertToCommaSeparatedValue();

                    OMAPlayersList[potWinner.winnerSeatIndex].BuyInAmount += potWinner.amount;

                    sidePotImageList[potWinner.sidePotPlayerIndex].gameObject.SetActive(sidePotAmount > 0);
                }

                float t = 0;
                while (t < 1f)
                {
                    t += Time.deltaTime * 2;
                    potChipsObj.transform.position = Vector3.Lerp(fromPos, toPos, t);

                    yield return 0;
                }

                Destroy(potChipsObj, 0.25f);
            }

            if (winnerPlayer != null && winnerPlayer.imgWinner.gameObject.activeSelf)
            {
                SoundManager.Instance.PlayWinSound();
            }

            yield return new WaitForSeconds(3f);
        }

        yield return new WaitForSeconds(3f);
        ResetMatchedTableCards();
        yield return 0;
    }

    /// <summary>
    /// A copy of the pot label shows the rack amount and fades to clear over 2 seconds. It moves
    /// from the pot to the dealer in half a second and is destroyed 1 second after it arrives.
    /// </summary>
    private IEnumerator DisplayRackAmountAnimation(long rackAmount, Vector3 fromPos,
        Vector3 toPos)
    {
        GameObject rackChipsObj = Instantiate(txtPotAmount.transform.parent.gameObject);
        rackChipsObj.SetActive(true);
        rackChipsObj.GetComponentInChildren<Text>().text = rackAmount.ConvertToCommaSeparatedValue();

        rackChipsObj.transform.SetParent(instantiatedObjectsParent, false);
        rackChipsObj.GetComponent<Image>().CrossFadeAlpha(0, 2, true);

        float t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * 2;
            rackChipsObj.transform.position = Vector3.Lerp(fromPos, toPos, t);

            yield return 0;
        }

        Destroy(rackChipsObj, 1f);
    }

    /// <summary>
    /// The amount leaves the pot label immediately, then a copy of the revert point label flies
    /// from the pot to seat winnerSeatIndex in half a second. Only after landing is the amount
    /// added to that seat's stack.
    /// </summary>
    private IEnumerator DisplayRevertPointAnimation(PokerGameWinner.Winner revertPoint)
    {
        GameObject potChipsObj = Instantiate(txtRevertPoint.transform.parent.gameObject);
        potChipsObj.SetActive(true);
        potChipsObj.GetComponentInChildren<Text>().text = revertPoint.amount.ConvertToCommaSeparatedValue();
        PotAmount -= revertPoint.amount;

        dealtCardsAndChipsList.Add(potChipsObj);

        potChipsObj.transform.SetParent(instantiatedObjectsParent, false);

        Vector3 fromPos = txtPotAmount.transform.parent.position;
        Vector3 toPos = Vector3.zero;

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            toPos = playersList[revertPoint.winnerSeatIndex].txtOtherPlayerBuyinAmount.transform.position;
        }
        else
        {
            toPos = OMAPlayersList[revertPoint.winnerSeatIndex].txtOtherPlayerBuyinAmount.transform.position;
        }

        SoundManager.Instance.PlayChipSound();

        float t = 0;
        while (t < 1f)
        {
            t += Time.deltaTime * 2;
            potChipsObj.transform.position = Vector3.Lerp(fromPos, toPos, t);

            yield return 0;
        }

        Destroy(potChipsObj, 0.25f);

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            playersList[revertPoint.winnerSeatIndex].BuyInAmount += revertPoint.amount;
        }
        else
        {
            OMAPlayersList[revertPoint.winnerSeatIndex].BuyInAmount += revertPoint.amount;
        }
    }

    /// <summary>
    /// Brings the community slots in line with the round's card list. Slots already showing are
    /// updated in place without animation, and each missing one flies from the dealer chip in about
    /// 1/3 second before its face animates. A turn list of four cards updates the three flop slots
    /// and animates only slot 3.
    /// </summary>
    private IEnumerator DistributeTableCards(List<string> tableCards)
    {
        for (int i = 0; i < tableCards.Count; i++)
        {
            if (tableCardsList[i].gameObject.activeSelf)
            {
                tableCardsList[i].DisplayCardWithoutAnimation(tableCards[i]);
                continue;
            }

            GameObject tc = Instantiate(cardPrefab);
            tc.transform.SetParent(cardsParentForInstantiatedCards, false);
            dealtCardsAndChipsList.Add(tc);
            Vector3 fromPos = imgDealer.transform.position;
            Vector3 toPos = tableCardsList[i].transform.position;
            Vector3 fromScale = Vector3.zero;
            Vector3 toScale = tableCardsList[i].transform.localScale;

            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime * 3;

                tc.transform.position = Vector3.Lerp(fromPos, toPos, t);
                tc.transform.localScale = Vector2.Lerp(fromScale, toScale, t);

                yield return 0;
            }

            Destroy(tc);
            tableCardsList[i].gameObject.SetActive(true);
            tableCardsList[i].PlayAnimation(tableCards[i]);
        }
    }

    /// <summary>
    /// Waits half a second after the round completes. Each side pot is then written to the image at
    /// its seat index and shown only when above zero, and the main pot replaces PotAmount.
    /// </summary>
    private IEnumerator DisplaySidePotAmount(RoundComplete round)
    {
        yield return new WaitForSeconds(0.5f);
        foreach (RoundComplete.SidePot obj in round.sidePot)
        {
            sidePotImageList[obj.sidePotPlayerSeatIndex].GetComponentInChildren<Text>(true).text =
                obj.sidePotAmount.ConvertToCommaSeparatedValue();
            sidePotImageList[obj.sidePotPlayerSeatIndex].gameObject.SetActive(obj.sidePotAmount > 0);
        }

        PotAmount = round.mainPot;
    }

    #region PROPERTIES

    public int TurnTime
    {
        get { return _turnTime; }
        set
        {
            _turnTime = value;
        }
    }

    /// <summary>
    /// Every write reformats the pot label and hides it at zero or below, which is how resets and
    /// payouts clear the pot from the screen.
    /// </summary>
    public long PotAmount
    {
        get { return _potAmount; }
        set
        {
            _potAmount = value;
            txtPotAmount.text = _potAmount.ConvertToCommaSeparatedValue();
            txtPotAmount.transform.parent.gameObject.SetActive(_potAmount > 0);
        }
    }

    public PokerGameRound CurrentRound
    {
        get { return _currentRound; }
        set { _currentRound = value; }
    }

    public bool IsChatBlocked
    {
        get { return _isChatBlocked; }
        set { _isChatBlocked = value; }
    }

    public bool IsLimitGame
    {
        get { return _isLimitGame; }
    }

    /// <summary>
    /// Every write also sets the tip and both message buttons to the same state, so seating and
    /// leaving switch them together.
    /// </summary>
    public bool HasJoinedRoom
    {
        get { return _hasJoinedRoom; }
        set
        {
            _hasJoinedRoom = value;
            btnTip.interactable = _hasJoinedRoom;
            btnMessage.interactable =
                btnMessage2.interactable = _hasJoinedRoom;
        }
    }

    /// <summary>
    /// Shows or hides the preview image. The button label names the opposite state: "OFF" while the
    /// preview is open and "ON" while it is closed.
    /// </summary>
    public bool IsPreviewOpen
    {
        get { return _isPreviewOpen; }
        set
        {
            _isPreviewOpen = value;
            imgPreviewScreen.gameObject.SetActive(_isPreviewOpen);
            btnPreview.GetComponentInChildren<Text>().text = "PREVIEW\n" + (_isPreviewOpen ? "OFF" : "ON");
        }
    }

    #endregion
}
