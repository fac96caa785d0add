/*
 * Drives one seat at a poker table: the profile picture, chip labels, card views, chat bubble,
 * turn timer, dealer marker and winner highlight react both to calls from other game code and to
 * socket events. Start picks a single socket from UIManager, based on game type and tournament
 * type, and registers all event handlers on it. The chat, card and tip handlers act only when the
 * packet's player id equals this seat's playerId, while round, reset, start and finish events
 * apply to every seat. Texas branches drive two card views and the other branch drives four.
 * Animations run as coroutines that clone UI objects, record them in instantiatedObjectsList and
 * lerp them toward table positions. OnDisable destroys remaining clones and clears the seat's
 * identity so the object can be enabled again for another player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using UnityEngine;
using UnityEngine.UI;

public class PokerPlayer : Singleton<PokerPlayer>
{
	#region Variables
	
	/// <summary>
	/// Set to the serialized default sprite on enable and disable, and replaced by the downloaded
	/// picture in GetProfileImageResponseReceived.
	/// </summary>
	public Image imgProfile;
	/// <summary>
	/// Its fill goes from 0 to 1 over the table's TurnTime, and its parent object is shown and
	/// hidden as the timer starts and stops.
	/// </summary>
	public Image imgTurnAnimation;
	public Image imgOwnCards;
	public Image imgOtherPlayerCards;
	/// <summary>
	/// IsOwnPlayer keeps exactly one of this group and otherPlayerObjects active.
	/// </summary>
	public GameObject ownPlayerObjects;
	public GameObject otherPlayerObjects;
	public Image imgChatBubble;
	public Text txtChatMessage;
	public Image imgFold;
	/// <summary>
	/// Its alpha is restored to 1 by Reset, OnPokerResetGame and OnGameStarted.
	/// </summary>
	public CanvasGroup playerCanvasGroup;
	/// <summary>
	/// DisplayChatMessage fades this group in and out, and Reset sets it to 0 so no bubble shows on
	/// a fresh seat.
	/// </summary>
	public CanvasGroup chatCanvasGroup;
	public Text txtName;
	public Image imgStrengthMeter;
	public Text txtOwnPlayerBuyinAmount;
	public Text txtOtherPlayerBuyinAmount;
	/// <summary>
	/// Face-up card views. HighlightWinner and OnGameFinished reveal any seat's cards through these
	/// views and close the face-down otherPlayerCard views.
	/// </summary>
	public PokerCard ownPlayerCard1;
	public PokerCard ownPlayerCard2;
	public PokerCard ownPlayerCard3;
	public PokerCard ownPlayerCard4;
	/// <summary>
	/// Face-down card views, closed whenever the seat's cards are revealed or folded.
	/// </summary>
	public PokerCard otherPlayerCard1;
	public PokerCard otherPlayerCard2;
	public PokerCard otherPlayerCard3;
	public PokerCard otherPlayerCard4;
	public Image imgWinner;
	public Text txtWinnerHandRank;
	/// <summary>
	/// Recomputed from dealerPlayerId on every PlayerCards packet, and cleared by Reset.
	/// </summary>
	public bool isDealer;
	public Image imgDealer;

	/// <summary>
	/// Every id-filtered socket handler compares against this value, and OnDisable clears it so a
	/// disabled seat matches no player.
	/// </summary>
	public string playerId;

	/// <summary>
	/// cards is filled from the PlayerCards packet, and folded is read by
	/// TexasGameManager_setPlayerStatus.
	/// </summary>
	public PokerPlayerInfo playerInfo;

	/// <summary>
	/// Set to Playing when this seat's cards arrive. The card reveal in OnGameFinished needs Allin
	/// or Playing, and the strength meter animates only while Playing.
	/// </summary>
	public PlayerStatus status;

	/// <summary>
	/// Clones created by the animations are recorded here so that OnDisable can destroy any that
	/// are still alive.
	/// </summary>
	List<GameObject> instantiatedObjectsList = new List<GameObject> ();

	public Text txtBetAmount;
	/// <summary>
	/// Its first child holds the Text that the SidePotAmount setter writes.
	/// </summary>
	public Image imgSidePotAmount;

	/// <summary>
	/// Destroyed when an emoticon chat message for this seat arrives.
	/// </summary>
	public GameObject emoticonObject;

	[SerializeField]
	private Sprite spDefaultProfileImage;

	/// <summary>
	/// Chosen once in Start. Every socket event handler in this class is registered on it.
	/// </summary>
	Socket gameSocket;
	#endregion

	#region Properties

	long _buyInAmount;
	/// <summary>
	/// The setter clamps negatives to zero. For example, 100 minus a 250 blind gives 0. It then
	/// writes the same text to both labels so that whichever group IsOwnPlayer shows is current.
	/// </summary>
	public long BuyInAmount
	{
		get
		{
			return _buyInAmount;
		}

		set
		{
			_buyInAmount = value;
			_buyInAmount = _buyInAmount < 0 ? 0 : _buyInAmount;
			txtOtherPlayerBuyinAmount.text = txtOwnPlayerBuyinAmount.text = MyExtension.ConvertToCommaSeparatedValue(_buyInAmount);
		}
	}

	long _betAmount;
	/// <summary>
	/// The setter hides the label's parent when the amount is zero or less, so clearing a bet also
	/// hides its chip display.
	/// </summary>
	public long BetAmount
	{
		get
		{
			return _betAmount;
		}
		set
		{
			_betAmount = value;
			txtBetAmount.text = MyExtension.ConvertToCommaSeparatedValue(_betAmount);
			txtBetAmount.transform.parent.gameObject.SetActive (_betAmount > 0);
		}
	}

	public long SidePotAmount
	{
		get
		{
			return 0;
		}

		// Writes the formatted amount into the image's first child Text, and shows the image only
		// when the amount is positive.
		set
		{
			var amount = value;
			imgSidePotAmount.transform.GetChild (0).gameObject.GetComponent<Text> ().text = MyExtension.ConvertToCommaSeparatedValue(amount);
			imgSidePotAmount.transform.gameObject.SetActive (amount > 0);
		}
	}

	public bool _isOwnPlayer;
	/// <summary>
	/// Assigning a value toggles the two player groups, so one of them is always active and the
	/// other is hidden.
	/// </summary>
	public bool IsOwnPlayer
	{
		get
		{
			return _isOwnPlayer;
		}
		set
		{
			_isOwnPlayer = value;
			ownPlayerObjects.SetActive (value);
			otherPlayerObjects.SetActive (!value);
		}
	}

	#endregion

	#region Unity CallBacks

	/// <summary>
	/// Start runs once for each object lifetime, so the handlers are registered once even when the
	/// seat is disabled and enabled again. They stay registered while the seat is disabled, which
	/// is why several handlers check activeSelf.
	/// </summary>
	private void Start()
    {
		// Texas uses the socket manager's main socket and other game types use the Omaha socket. A
		// sit-and-go tournament then overrides either choice with the Texas tournament socket.
		if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
		{
			gameSocket = UIManager.Instance.socketManager.Socket;
		}
		else
		{
			gameSocket = UIManager.Instance.omahaSocket;
		}

        if(UIManager.Instance.lobbyPanel.selectedTournamentType == TournamentType.Sng)
        {
            gameSocket = UIManager.Instance.texasTournamentSocket;
        }

        // The event names must match the names the server emits. An event with no matching name is
        // silently not handled.
        gameSocket.On ("Chat", OnChatMessageReceived);
        gameSocket.On ("PlayerCards", OnPlayerCardsDataReceived);
        gameSocket.On ("PlayerAction", OnPlayerActionReceived);
        gameSocket.On ("RoundComplete", OnRoundComplete);
        gameSocket.On ("NextTurnPlayer", OnNextTurnPlayer);
        gameSocket.On ("GameFinished", OnGameFinished);
        gameSocket.On ("ResetGame", OnPokerResetGame);
        gameSocket.On ("Tip", OnPlayerGiveTipToDealer);
        gameSocket.On ("GameStarted", OnGameStarted);
    }

    /// <summary>
    /// Subscribes to the TexasGameManager static events only while the seat is enabled, then calls
    /// Reset so a reused seat starts blank.
    /// </summary>
    private void OnEnable()
    {
	    isTurnTimerRunning = false;
        TexasGameManager.onResetData += TexasGameManager_onResetData;
		TexasGameManager.setPlayerStatus += TexasGameManager_setPlayerStatus;
		imgProfile.sprite = spDefaultProfileImage;
		Reset ();
	}

    /// <summary>
    /// Unsubscribing here keeps the static events from calling into a disabled seat. Clearing
    /// playerId and status makes a later packet fail the id checks until a new player is assigned.
    /// </summary>
    private void OnDisable()
    {
        TexasGameManager.onResetData -= TexasGameManager_onResetData;
		TexasGameManager.setPlayerStatus -= TexasGameManager_setPlayerStatus;
		DestroyAllInstantiatedObjects ();
		playerId = string.Empty;
		IsOwnPlayer = false;
		isTurnTimerRunning = false;
		imgProfile.sprite = spDefaultProfileImage;
		status = PlayerStatus.None;
		imgFold.Close ();
	}

	/// <summary>
	/// Clears the bet display when the app is paused. Nothing is restored on resume.
	/// </summary>
	void OnApplicationPause(bool pause)
    {
		if (pause)
		{
			BetAmount = 0;
		}
	}

	/// <summary>
	/// Raised through TexasGameManager.onResetData. Hides the winner and dealer markers without
	/// touching the cards or chips.
	/// </summary>
	void TexasGameManager_onResetData()
    {
		imgWinner.Close ();
		txtWinnerHandRank.text = string.Empty;
		imgDealer.Close ();
	}

	/// <summary>
	/// Raised through TexasGameManager.setPlayerStatus. A folded seat drops its bet display. This
	/// assumes playerInfo is set.
	/// </summary>
	void TexasGameManager_setPlayerStatus ()
	{
		if (playerInfo.folded)
		{
			BetAmount = 0;
		}
	}

	#endregion

	#region Custom Methods

	public void ScaleUp(bool displayAnim = false)
	{
	}

	public void ScaleDown(bool displayAnim = false)
	{
	}

	/// <summary>
	/// The guard keeps a repeated turn event for the same seat from restarting the fill at zero.
	/// The flag stays true after the fill completes, so a further call does nothing until
	/// StopTurnTimerAnimation runs.
	/// </summary>
	public void DisplayTurnTimerAnimation()
	{
		if (isTurnTimerRunning)
		{
			return;
		}
		// Starting the coroutine by name lets StopCoroutine with the same string stop it later.
		StopCoroutine ("DisplayTurnTimer");
		StartCoroutine ("DisplayTurnTimer");
	}

	/// <summary>
	/// Hides the timer, clears the running flag and stops the coroutine, so the next
	/// DisplayTurnTimerAnimation starts from an empty fill.
	/// </summary>
	public void StopTurnTimerAnimation()
	{
		imgTurnAnimation.transform.parent.gameObject.SetActive (false);
		isTurnTimerRunning = false;
		StopCoroutine ("DisplayTurnTimer");
	}

    bool isTurnTimerRunning = false;
	/// <summary>
	/// The coroutine adds BetAmount to the table pot only after the flight ends, using the value
	/// BetAmount holds at that moment.
	/// </summary>
	public void MoveBetAmountToPot()
	{
		StartCoroutine (MoveAmountToPotAnimation ());
	}

	/// <summary>
	/// Sends the player's details and the sprite currently shown to the profile panel. This needs
	/// playerInfo.player to be set.
	/// </summary>
	public void OnProfileImageButtonTap()
	{
        Log("Display Profile");
		UIManager.Instance.profilePanel.OtherProfileClick(this.playerInfo.player.id,this.playerInfo.player.firstname+ " " + this.playerInfo.player.lastname,this.playerInfo.player.username,this.playerInfo.player.email,this.playerInfo.player.mobile,this.playerInfo.player.gender,this.imgProfile.sprite);
        SoundManager.Instance.PlayButtonSound();
	}

	/// <summary>
	/// Cards are revealed only when more than one player is still active. playerInfo.cards must
	/// hold two entries for Texas and four otherwise. The blinking highlight starts in every case.
	/// </summary>
	public void HighlightWinner()
	{
		if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
		{
			if (UIManager.Instance.texasGamePanel.GetActivePlayersCount () > 1)
			{
				if (IsOwnPlayer)
				{
					ownPlayerCard1.Open ();
					ownPlayerCard1.DisplayCardWithoutAnimation (playerInfo.cards [0]);
					ownPlayerCard2.Open ();
					ownPlayerCard2.DisplayCardWithoutAnimation (playerInfo.cards [1]);
				}
				else
				{
					ownPlayerCard1.Open ();
					ownPlayerCard1.DisplayCardWithoutAnimation (playerInfo.cards [0]);
					ownPlayerCard2.Open ();
					ownPlayerCard2.DisplayCardWithoutAnimation (playerInfo.cards [1]);
					otherPlayerCard1.Close ();
					otherPlayerCard2.Close ();
				}
			}
			StartCoroutine ("HighlightWinnerAnimation");
		}
		else
		{
			if (UIManager.Instance.texasGamePanel.GetActivePlayersCount () > 1)
			{
				if (IsOwnPlayer)
				{
					ownPlayerCard1.Open ();
					ownPlayerCard1.DisplayCardWithoutAnimation (playerInfo.cards [0]);
					ownPlayerCard2.Open ();
					ownPlayerCard2.DisplayCardWithoutAnimation (playerInfo.cards [1]);
					ownPlayerCard3.Open ();
					ownPlayerCard3.DisplayCardWithoutAnimation (playerInfo.cards [2]);
					ownPlayerCard4.Open ();
					ownPlayerCard4.DisplayCardWithoutAnimation (playerInfo.cards [3]);
				}
				else
				{
					ownPlayerCard1.Open ();
					ownPlayerCard1.DisplayCardWithoutAnimation (playerInfo.cards [0]);
					ownPlayerCard2.Open ();
					ownPlayerCard2.DisplayCardWithoutAnimation (playerInfo.cards [1]);
					ownPlayerCard3.Open ();
					ownPlayerCard3.DisplayCardWithoutAnimation (playerInfo.cards [2]);
					ownPlayerCard4.Open ();
					ownPlayerCard4.DisplayCardWithoutAnimation (playerInfo.cards [3]);
					otherPlayerCard1.Close ();
					otherPlayerCard2.Close ();
					otherPlayerCard3.Close ();
					otherPlayerCard4.Close ();
				}
			}
			StartCoroutine ("HighlightWinnerAnimation");
		}
	}

	/// <summary>
	/// Cards in bestCards fade to full alpha and every other card fades to 0.25 over 0.25 seconds,
	/// including the table cards. For example, with one hole card and four table cards in
	/// bestCards, those five stay bright and the rest dim.
	/// </summary>
	public void HighlightWinningCards(PokerHandStrength handStrength)
	{
		if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
		{
			if (handStrength.bestCards.Contains (ownPlayerCard1.currentCard))
			{
				ownPlayerCard1.imgCard.CrossFadeAlpha (1, 0.25f, true);
			}
			else
			{
				ownPlayerCard1.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
			}

			if (handStrength.bestCards.Contains (ownPlayerCard2.currentCard))
			{
				ownPlayerCard2.imgCard.CrossFadeAlpha (1, 0.25f, true);
			}
			else
			{
				ownPlayerCard2.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
			}

			foreach (PokerCard pokerCard in UIManager.Instance.texasGamePanel.tableCardsList)
			{
				if (handStrength.bestCards.Contains (pokerCard.currentCard))
				{
					pokerCard.imgCard.CrossFadeAlpha (1, 0.25f, true);
				}
				else
				{
					pokerCard.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
				}
			}
		}
		else
		{
			if (handStrength.bestCards.Contains (ownPlayerCard1.currentCard))
			{
				ownPlayerCard1.imgCard.CrossFadeAlpha (1, 0.25f, true);
			}
			else
			{
				ownPlayerCard1.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
			}

			if (handStrength.bestCards.Contains (ownPlayerCard2.currentCard))
			{
				ownPlayerCard2.imgCard.CrossFadeAlpha (1, 0.25f, true);
			}
			else
			{
				ownPlayerCard2.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
			}

			if (handStrength.bestCards.Contains (ownPlayerCard3.currentCard))
			{
				ownPlayerCard3.imgCard.CrossFadeAlpha (1, 0.25f, true);
			}
			else
			{
				ownPlayerCard3.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
			}

			if (handStrength.bestCards.Contains (ownPlayerCard4.currentCard))
			{
				ownPlayerCard4.imgCard.CrossFadeAlpha (1, 0.25f, true);
			}
			else
			{
				ownPlayerCard4.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
			}

			foreach (PokerCard pokerCard in UIManager.Instance.texasGamePanel.tableCardsList)
			{
				if (handStrength.bestCards.Contains (pokerCard.currentCard))
				{
					pokerCard.imgCard.CrossFadeAlpha (1, 0.25f, true);
				}
				else
				{
					pokerCard.imgCard.CrossFadeAlpha (0.25f, 0.25f, true);
				}
			}
		}
	}

	public void GetImage()
    {
	}

	/// <summary>
	/// Stopping the running meter animation first means only one coroutine drives the fill. The
	/// next animation starts from the current fill, not from zero.
	/// </summary>
	public void SetStrengthMeter (string handRank)
	{
		var value = Utility.Instance.GetHandRankStrengthMeterValue(handRank);
		StopCoroutine ("AnimateStrengthMeter");
		StartCoroutine ("AnimateStrengthMeter", value);
	}

	/// <summary>
	/// Only chooses a sound: all-in, chip for bet and call, or fold. Any other action value plays
	/// nothing.
	/// </summary>
	public void SetLastActionPerformed(PokerPlayerAction action, long betAmount, bool hasRaised)
	{
		switch (action)
		{
			case PokerPlayerAction.Allin:
				{
					SoundManager.Instance.PlayAllinSound ();
				}
				break;
			case PokerPlayerAction.Bet:
				{
					SoundManager.Instance.PlayChipSound ();
				}
				break;
			case PokerPlayerAction.Call:
				{
					SoundManager.Instance.PlayChipSound ();
				}
				break;
			case PokerPlayerAction.Fold:
				{
					SoundManager.Instance.PlayFoldSound ();
				}
				break;
		}
	}

	///<summary>For folded cards animation not for poker distribution.</summary>
	public void MoveCardsToDealer()
	{
		StartCoroutine (MoveFoldedCardsToDealer ());
	}

	public void GiftReceived(PokerPlayer fromPlayer, int giftID)
	{
	}

	/// <summary>
	/// Needs playerInfo.player.profilePic to be non-null, because the coroutine reads it straight
	/// away.
	/// </summary>
	public void DownloadProfilePic()
    {
        StartCoroutine(GetProfileImageRequest());
    }
	#endregion

	#region Web Callbacks

	/// <summary>
	/// Called with no argument when the download fails, so the seat shows UIManager's default
	/// sprite. The rect covers the whole texture, for example 0,0,128,128 for a 128-pixel square,
	/// with the pivot at the bottom-left corner.
	/// </summary>
	void GetProfileImageResponseReceived(WWW www =  null)
    {
		if (www != null)
        {
            LogError(www.url);
        }
        var sprite = UIManager.Instance.spDefaultProfileImage;
        if (www != null && www.texture != null)
        {
            sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
        }

		imgProfile.sprite = sprite;
	}

	#endregion

	#region Network Callbacks

    /// <summary>
    /// When chat is blocked the packet is not even parsed. Element 1 of the packet array holds the
    /// JSON payload, and messages from other players are ignored by this seat.
    /// </summary>
    void OnChatMessageReceived(Socket socket, Packet packet, params object[] arg)
    {
        if (UIManager.Instance.texasGamePanel.IsChatBlocked)
        {
            return;
        }

		Log ("---------- Chat Message Received ---------- " + packet.ToString ());
		JSONArray jsonArray = new JSONArray(packet.ToString());
		string jsonData = jsonArray.getString(1);
		JSON_Object jsonObject = new JSON_Object(jsonData);
		string senderId = jsonObject.getString("playerId");
		JSON_Object chatObject = jsonObject.getJSONObject("message");
		if(senderId.Equals(playerId))
		{
            if(chatObject.has("message"))
            {
                string chatMsg = chatObject.getString("message");
                // Messages longer than 50 characters are cut to 50 and followed by "..". For
                // example, a 60-character message shows as 52 characters.
                if(chatMsg.Length >50)
                    chatMsg = chatMsg.Substring(0,50) + "..";
                txtChatMessage.text = chatMsg;
                // Restarting the coroutine means a new message begins a fresh fade-in and a full
                // display time.
                StopCoroutine("DisplayChatMessage");
                StartCoroutine("DisplayChatMessage");
            }else if(chatObject.has("emoticonId"))
            {
                if(emoticonObject != null)
                    Destroy(emoticonObject);
            }

		}
	}

    /// <summary>
    /// Entries already destroyed by a timed Destroy compare equal to null in Unity, so the check
    /// skips them. The list is replaced with a new one, not cleared in place.
    /// </summary>
    void DestroyAllInstantiatedObjects()
    {
        foreach (GameObject obj in instantiatedObjectsList)
        {
            if (obj != null)
            {
                Destroy(obj);
            }
        }

        instantiatedObjectsList = new List<GameObject>();
    }

	/// <summary>
	/// Closes all eight card views whatever the game type. StopTurnTimerAnimation also clears the
	/// running flag.
	/// </summary>
	void Reset()
	{
		ownPlayerCard1.Close ();
		ownPlayerCard2.Close ();
		ownPlayerCard3.Close ();
		ownPlayerCard4.Close ();
		otherPlayerCard1.Close ();
		otherPlayerCard2.Close ();
		otherPlayerCard3.Close ();
		otherPlayerCard4.Close ();
		chatCanvasGroup.alpha = 0;
		BetAmount = 0;
		imgStrengthMeter.fillAmount = 0;
		imgWinner.Close ();
		txtWinnerHandRank.text = string.Empty;
		isDealer = false;
		imgDealer.Close ();
		playerCanvasGroup.alpha = 1;
		imgFold.Close ();
		StopTurnTimerAnimation ();
		imgSidePotAmount.Close ();
	}

    /// <summary>
    /// Element 2 of the packet array holds the card data. Each seat looks up its own entry and
    /// marks itself Playing, so a seat with no entry keeps its previous status.
    /// </summary>
    void OnPlayerCardsDataReceived(Socket socket, Packet packet, params object[] arg)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        Log("---------- Player Cards Data Received ---------- " + packet.ToString());
		JSONArray jsonArray = new JSONArray(packet.ToString());
        string jsonData = jsonArray.getString(2);
        var allPlayerCardsData = JsonUtility.FromJson<PokerPlayerCards>(jsonData);
        for (int i = 0; i < allPlayerCardsData.players.Count; i++)
        {
            if (allPlayerCardsData.players[i].playerId.Equals(playerId))
            {
                playerInfo.cards = allPlayerCardsData.players[i].cards;
				status = PlayerStatus.Playing;
				playerInfo.status = PlayerStatus.Playing.ToString ();
            }
        }

		// Every PlayerCards packet moves the dealer marker, including to false for seats that are
		// not the dealer.
		isDealer = allPlayerCardsData.dealerPlayerId.Equals (playerId);
		imgDealer.gameObject.SetActive (isDealer);

		if (allPlayerCardsData.smallBlindPlayerId.Equals (playerId))
		{
			// The history check keeps a repeated packet in the same round from charging the blind
			// twice. For example, a buy-in of 1000 with a small blind of 10 becomes a bet of 10
			// and a buy-in of 990.
			if (!HistoryManager.GetInstance ().HasAnyHistoryOfAction (PokerPlayerAction.SmallBlind, UIManager.Instance.texasGamePanel.CurrentRound))
			{
				BetAmount = allPlayerCardsData.smallBlindChips;
                BuyInAmount -= allPlayerCardsData.smallBlindChips;
				SetLastActionPerformed (PokerPlayerAction.Call, BetAmount, false);
				HistoryManager.GetInstance ().AddHistory (playerId, playerInfo.playerName, UIManager.Instance.texasGamePanel.CurrentRound, BetAmount, BetAmount, PokerPlayerAction.SmallBlind, false);
			}
		}

		// The same flow for the big blind, recorded under BigBlind in history.
		if (allPlayerCardsData.bigBlindPlayerId.Equals (playerId))
		{
			if (!HistoryManager.GetInstance ().HasAnyHistoryOfAction (PokerPlayerAction.BigBlind, UIManager.Instance.texasGamePanel.CurrentRound))
			{
				BetAmount = allPlayerCardsData.bigBlindChips;
                BuyInAmount -= allPlayerCardsData.bigBlindChips;
				SetLastActionPerformed (PokerPlayerAction.Call, BetAmount, false);
				HistoryManager.GetInstance ().AddHistory (playerId, playerInfo.playerName, UIManager.Instance.texasGamePanel.CurrentRound, BetAmount, BetAmount, PokerPlayerAction.BigBlind, false);
			}
		}
	}

	void OnPlayerActionReceived(Socket socket, Packet packet, params object[] arg)
    {
	}

    /// <summary>
    /// Every active seat moves its bet chips to the pot and stops its timer when a betting round
    /// ends.
    /// </summary>
    void OnRoundComplete(Socket socket, Packet packet, params object[] arg)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        Log("---------- On Round Complete---------- " + packet.ToString());
		JSONArray jsonArray = new JSONArray(packet.ToString());
        string jsonData = jsonArray.getString(2);

		var roundData = JsonUtility.FromJson<RoundComplete> (jsonData);
        StartCoroutine(TransferBetAmountToPot(roundData.potAmount));
		StartCoroutine (ResetLastActionAfterSometime ());
		StopTurnTimerAnimation ();
	}

    /// <summary>
    /// Only the seat named in the packet runs its timer, and all others stop theirs. The local
    /// player's own seat then redraws its hole cards at full alpha, with zero duration so it
    /// applies at once, which undoes any dimming from HighlightWinningCards.
    /// </summary>
    void OnNextTurnPlayer(Socket socket, Packet packet, params object[] arg)
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

		Log ("---------- Next Turn Player---------- " + packet.ToString ());
		JSONArray jsonArray = new JSONArray(packet.ToString());
		JSON_Object jsonObject = new JSON_Object(jsonArray.getString(2));
		string nextTurnPlayerId = jsonObject.getString("nextTurnPlayerId");

		if (nextTurnPlayerId.Equals (this.playerId))
		{
			DisplayTurnTimerAnimation ();
		}
		else
		{
			StopTurnTimerAnimation ();
		}
        if (playerInfo != null)
        {
            if (playerInfo.cards != null)
            {
                if (playerInfo.cards.Count > 0)
                {
                    if (this.playerId.Equals(PokerAPIManager.Instance.playerId))
                    {
                        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
                        {
                            ownPlayerCard1.DisplayCardWithoutAnimation(playerInfo.cards[0]);
                            ownPlayerCard1.imgCard.CrossFadeAlpha(1, 0.0f, true);
                            ownPlayerCard2.DisplayCardWithoutAnimation(playerInfo.cards[1]);
                            ownPlayerCard2.imgCard.CrossFadeAlpha(1, 0.0f, true);
                        }
                        else
                        {
                            ownPlayerCard1.DisplayCardWithoutAnimation(playerInfo.cards[0]);
                            ownPlayerCard1.imgCard.CrossFadeAlpha(1, 0.0f, true);
                            ownPlayerCard2.DisplayCardWithoutAnimation(playerInfo.cards[1]);
                            ownPlayerCard2.imgCard.CrossFadeAlpha(1, 0.0f, true);
                            ownPlayerCard3.DisplayCardWithoutAnimation(playerInfo.cards[2]);
                            ownPlayerCard3.imgCard.CrossFadeAlpha(1, 0.0f, true);
                            ownPlayerCard4.DisplayCardWithoutAnimation(playerInfo.cards[3]);
                            ownPlayerCard4.imgCard.CrossFadeAlpha(1, 0.0f, true);
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// The timer stops for every seat, even one with no playerInfo. The cards are revealed only for
    /// Allin or Playing seats while more than one player is active.
    /// </summary>
    void OnGameFinished(Socket socket, Packet packet, params object[] arg)
    {
		Log ("----------Game Finished---------- "+ packet.ToString());
		StopTurnTimerAnimation ();
		if (playerInfo == null)
		{
			return;
		}

		if (status == PlayerStatus.Allin || status == PlayerStatus.Playing)
		{
			if (UIManager.Instance.texasGamePanel.GetActivePlayersCount () > 1)
			{
				if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
				{
					ownPlayerCard1.Open ();
					ownPlayerCard1.DisplayCardWithoutAnimation (playerInfo.cards [0]);
					ownPlayerCard1.imgCard.CrossFadeAlpha (1, 0.0f, true);
					ownPlayerCard2.Open ();
					ownPlayerCard2.DisplayCardWithoutAnimation (playerInfo.cards [1]);
					ownPlayerCard2.imgCard.CrossFadeAlpha (1, 0.0f, true);
					otherPlayerCard1.Close ();
					otherPlayerCard2.Close ();
				}
				else
				{
					ownPlayerCard1.Open ();
					ownPlayerCard1.DisplayCardWithoutAnimation (playerInfo.cards [0]);
					ownPlayerCard1.imgCard.CrossFadeAlpha (1, 0.0f, true);
					ownPlayerCard2.Open ();
					ownPlayerCard2.DisplayCardWithoutAnimation (playerInfo.cards [1]);
					ownPlayerCard2.imgCard.CrossFadeAlpha (1, 0.0f, true);
					ownPlayerCard3.Open ();
					ownPlayerCard3.DisplayCardWithoutAnimation (playerInfo.cards [2]);
					ownPlayerCard3.imgCard.CrossFadeAlpha (1, 0.0f, true);
					ownPlayerCard4.Open ();
					ownPlayerCard4.DisplayCardWithoutAnimation (playerInfo.cards [3]);
					ownPlayerCard4.imgCard.CrossFadeAlpha (1, 0.0f, true);
					otherPlayerCard1.Close ();
					otherPlayerCard2.Close ();
					otherPlayerCard3.Close ();
					otherPlayerCard4.Close ();
				}
			}
		}
    }


    /// <summary>
    /// Clears the per-hand visuals for every seat. The winner image and rank text are set to alpha
    /// 0 at once, so the next HighlightWinnerAnimation starts from hidden.
    /// </summary>
    void OnPokerResetGame(Socket socket, Packet packet, params object[] arg)
    {
        Log("----------Poker Reset Game---------- " + packet.ToString());
        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            BetAmount = 0;
            ownPlayerCard1.ResetImage();
            ownPlayerCard2.ResetImage();
            otherPlayerCard1.ResetImage();
            otherPlayerCard2.ResetImage();
            ownPlayerCard1.Close();
            ownPlayerCard2.Close();
            otherPlayerCard1.Close();
            otherPlayerCard2.Close();
            playerCanvasGroup.alpha = 1;
            imgFold.Close();
            imgStrengthMeter.fillAmount = 0;
            StopCoroutine("AnimateStrengthMeter");
            // The rank box is hidden here and is shown again only by HighlightWinnerAnimation when
            // the rank text is not empty.
            txtWinnerHandRank.transform.parent.gameObject.SetActive(false);
            txtWinnerHandRank.text = string.Empty;
            imgWinner.CrossFadeAlpha(0, 0, true);
            txtWinnerHandRank.CrossFadeAlpha(0, 0, true);
        }
        else
        {
            BetAmount = 0;
            ownPlayerCard1.ResetImage();
            ownPlayerCard2.ResetImage();
            ownPlayerCard3.ResetImage();
            ownPlayerCard4.ResetImage();
            otherPlayerCard1.ResetImage();
            otherPlayerCard2.ResetImage();
            otherPlayerCard3.ResetImage();
            otherPlayerCard4.ResetImage();
            ownPlayerCard1.Close();
            ownPlayerCard2.Close();
            ownPlayerCard3.Close();
            ownPlayerCard4.Close();
            otherPlayerCard1.Close();
            otherPlayerCard2.Close();
            otherPlayerCard3.Close();
            otherPlayerCard4.Close();
            playerCanvasGroup.alpha = 1;
            imgFold.Close();
            imgStrengthMeter.fillAmount = 0;
            StopCoroutine("AnimateStrengthMeter");
            txtWinnerHandRank.transform.parent.gameObject.SetActive(false);
            txtWinnerHandRank.text = string.Empty;
            imgWinner.CrossFadeAlpha(0, 0, true);
            txtWinnerHandRank.CrossFadeAlpha(0, 0, true);
        }

        imgSidePotAmount.Close();
    }

    /// <summary>
    /// Element 1 of the array built from the packet holds the payload with the sender id and the
    /// tip in chips. Only the tipping seat animates, and only while it is active.
    /// </summary>
    void OnPlayerGiveTipToDealer(Socket socket, Packet packet, params object[] args)
    {
		Log ("OnPlayerGiveTipToDealer  : " + packet.ToString ());
		JSONArray jsonArray = new JSONArray(packet.RemoveEventName(false));
		string jsonData = jsonArray.getString(1);
        Debug.Log(jsonData);
		JSON_Object jsonObject = new JSON_Object(jsonData);
		string senderId = jsonObject.getString("playerId");
		long amount = jsonObject.getLong("chips");

        if (senderId.Equals(playerId) && this.gameObject.activeSelf)
        {
            // Clones the pot label and sets it to show the tip, placed at this seat. Its 2-second
            // Destroy, the 2-second iTween move to the dealer message and the 2-second dealer
            // message all end together.
            GameObject tipObject = Instantiate(UIManager.Instance.texasGamePanel.txtPotAmount.transform.parent.gameObject);
            instantiatedObjectsList.Add(tipObject);
            tipObject.SetActive(true);
            tipObject.GetComponentInChildren<Text>(true).text = MyExtension.ConvertToCommaSeparatedValue(amount);
            tipObject.transform.SetParent(UIManager.Instance.texasGamePanel.instantiatedObjectsParent, false);
            tipObject.transform.position = transform.position;
            Destroy(tipObject, 2f);
            Hashtable moveArgs = new Hashtable();
            moveArgs.Add("position", UIManager.Instance.texasGamePanel.txtDealerMessage.transform.parent.parent.position);
            moveArgs.Add("time", 2f);
            UIManager.Instance.texasGamePanel.DisplayDealerTipMessage(2f);

            iTween.MoveTo(tipObject, moveArgs);
        }
	}

    /// <summary>
    /// Every seat undoes the fold fade when a new game starts.
    /// </summary>
    private void OnGameStarted(Socket socket, Packet packet, params object[] args)
    {
        playerCanvasGroup.alpha = 1;
        imgFold.Close();
    }
	#endregion

	#region Coroutines

	/// <summary>
	/// A picture path containing "http" is used as given, and any other path is appended to the API
	/// base URL. A request that ends with an error gets the default picture.
	/// </summary>
	IEnumerator GetProfileImageRequest()
    {
		Debug.Log ("PROFILE PIC URL  : " + playerInfo.player.profilePic);
        if (playerInfo.player.profilePic.Contains("http"))
        {
            WWW w = new WWW(playerInfo.player.profilePic);
            yield return w;
            // A request that ends with an error gives the default picture.
            if (!string.IsNullOrEmpty(w.error))
            {
                GetProfileImageResponseReceived();
            }
            else
            {
                GetProfileImageResponseReceived(w);
            }
        }
        else
        {
            WWW w = new WWW(Constants.PokerAPI.BaseUrl + playerInfo.player.profilePic);
            yield return w;
            if (!string.IsNullOrEmpty(w.error))
            {
                GetProfileImageResponseReceived();
            }
            else
            {
                GetProfileImageResponseReceived(w);
            }
        }
    }

	/// <summary>
	/// Each frame adds deltaTime divided by TurnTime. For example, with a TurnTime of 20 at 60
	/// frames per second each step adds about 0.00083, so the fill is full after about 1200 frames.
	/// Lerp clamps the last step at 1. The running flag is not cleared at the end.
	/// </summary>
	IEnumerator DisplayTurnTimer()
	{
		imgTurnAnimation.transform.parent.gameObject.SetActive(true);
		float i = 0;
        isTurnTimerRunning = true;
		while (i < 1)
		{
			i += (Time.deltaTime / UIManager.Instance.texasGamePanel.TurnTime);
			imgTurnAnimation.fillAmount = Mathf.Lerp (0, 1, i);
			yield return 0;
		}
	}

	/// <summary>
	/// Waits one frame before cloning the buy-in label. At a speed of 5 the flight lasts about 0.2
	/// seconds, and then the clone is removed from the list and destroyed.
	/// </summary>
	IEnumerator MoveAmountToPotAnimation()
	{
		yield return 0;
		GameObject amountObj = Instantiate (txtOtherPlayerBuyinAmount.transform.parent.gameObject);
		instantiatedObjectsList.Add (amountObj);
		amountObj.transform.SetParent (UIManager.Instance.texasGamePanel.instantiatedObjectsParent, false);
		Vector3 fromPos = txtOtherPlayerBuyinAmount.transform.position;
		Vector3 toPos = UIManager.Instance.texasGamePanel.txtPotAmount.transform.position;
		float i = 0;
		while (i < 1)
		{
			i += (Time.deltaTime * 5f);
			amountObj.transform.position = Vector3.Lerp (fromPos, toPos, i);
			yield return 0;
		}
		instantiatedObjectsList.Remove (amountObj);
		Destroy (amountObj);
		UIManager.Instance.texasGamePanel.PotAmount += BetAmount;
	}

    /// <summary>
    /// Waiting for the end of the frame lets the new text be laid out first. The bubble then fades
    /// in over about 1 second, holds for 3 seconds and fades out over about 1 second.
    /// </summary>
    IEnumerator DisplayChatMessage()
    {
        float i = 0;
        yield return new WaitForEndOfFrame();

        Vector2 size = txtChatMessage.GetComponent<RectTransform>().sizeDelta;
        size.x += 10;
        size.y += 60;
        size.y = size.y < 87 ? 87 : size.y;

        Canvas.ForceUpdateCanvases ();
        float fromAlpha = 0, toAlpha = 1;
        while (i < 1)
        {
            i += Time.deltaTime;
			chatCanvasGroup.alpha = Mathf.Lerp (fromAlpha, toAlpha, i);
			yield return 0;
        }

        fromAlpha = 1; toAlpha = 0;
        yield return new WaitForSeconds(3f);
        i = 0;
        while (i < 1)
        {
            i += Time.deltaTime;
			chatCanvasGroup.alpha = Mathf.Lerp (fromAlpha, toAlpha, i);
			yield return 0;
        }
    }

	/// <summary>
	/// Shows the rank box only when rank text is set. Five blinks of 0.25 seconds in and 0.25
	/// seconds out take about 2.5 seconds and end with both elements hidden.
	/// </summary>
	IEnumerator HighlightWinnerAnimation()
	{
		float animTimer = 0.25f;
		if (!txtWinnerHandRank.text.Equals (string.Empty))
		{
			txtWinnerHandRank.transform.parent.gameObject.SetActive(true);
		}

		for(int i=0; i<5;i++){
			imgWinner.CrossFadeAlpha (1, animTimer, true);
			txtWinnerHandRank.CrossFadeAlpha (1, animTimer, true);
			yield return new WaitForSeconds (animTimer);
			imgWinner.CrossFadeAlpha (0, animTimer, true);
			txtWinnerHandRank.CrossFadeAlpha (0, animTimer, true);
			yield return new WaitForSeconds(animTimer);
		}
	}

	/// <summary>
	/// Runs only for a Playing seat, moving the fill from its current value to the target over
	/// about one second.
	/// </summary>
	IEnumerator AnimateStrengthMeter(float strengthMeter)
	{
		if (status == PlayerStatus.Playing)
		{
			float fromValue = imgStrengthMeter.fillAmount;
			float i = 0;
			while (i < 1)
			{
				i += Time.deltaTime;
				imgStrengthMeter.fillAmount = Mathf.Lerp (fromValue, strengthMeter, i);
				yield return 0;
			}
		}
	}

	IEnumerator MoveFoldedCardsToDealer()
	{
		// The folded-card flight below takes about 0.33 seconds at a speed of 3. Its clone is
		// destroyed after 2 seconds.
		SoundManager.Instance.PlayCardSound ();

		if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
		{
			otherPlayerCard1.ResetImage ();
			otherPlayerCard1.Close ();
			otherPlayerCard2.ResetImage ();
			otherPlayerCard2.Close ();
			ownPlayerCard1.ResetImage ();
			ownPlayerCard2.ResetImage ();
			// The clone is made before the real card views are hidden, so it shows the cards; it
			// flies while they stay hidden, so the seat shows no cards once it has folded.
			GameObject cards = Instantiate (ownPlayerCard1.transform.parent.gameObject);
			cards.SetActive (true);
			ownPlayerCard1.gameObject.SetActive (false);
			ownPlayerCard2.gameObject.SetActive (false);
			instantiatedObjectsList.Add (cards);
			// The local player's clone is reset to unit scale before it is moved under the shared
			// cards parent, so its flight starts at normal size.
			if (playerId.Equals(PokerAPIManager.Instance.playerId))
			{
				cards.transform.localScale = Vector3.one;
			}

			cards.transform.SetParent (UIManager.Instance.texasGamePanel.cardsParentForInstantiatedCards, false);
			// The start pose and the end scale come from otherPlayerCard1 even on the local seat,
			// so every fold flies from the same seat anchor and shrinks to face-down card size.
			Vector3 fromPos = otherPlayerCard1.transform.position;
			Vector3 fromRot = otherPlayerCard1.transform.eulerAngles;
			Vector3 fromScale = cards.transform.localScale;
			Vector3 toPos = UIManager.Instance.texasGamePanel.foldedCardsPosition.position;
			Vector3 toRot = UIManager.Instance.texasGamePanel.foldedCardsPosition.eulerAngles;
			Vector3 toScale = otherPlayerCard1.transform.localScale;
			Destroy (cards, 2f);
			float i = 0;
			while (i < 1)
			{
				i += Time.deltaTime * 3f;
				cards.transform.position = Vector3.Lerp (fromPos, toPos, i);
				cards.transform.eulerAngles = Vector3.Lerp (fromRot, toRot, i);
				cards.transform.localScale = Vector3.Lerp (fromScale, toScale, i);
				yield return 0;
			}
		}
		else
		{
			otherPlayerCard1.ResetImage ();
			otherPlayerCard1.Close ();
			otherPlayerCard2.ResetImage ();
			otherPlayerCard2.Close ();
			otherPlayerCard3.ResetImage ();
			otherPlayerCard3.Close ();
			otherPlayerCard4.ResetImage ();
			otherPlayerCard4.Close ();
			ownPlayerCard1.ResetImage ();
			ownPlayerCard2.ResetImage ();
			ownPlayerCard3.ResetImage ();
			ownPlayerCard4.ResetImage ();
			GameObject cards = Instantiate (ownPlayerCard1.transform.parent.gameObject);
			cards.SetActive (true);
			ownPlayerCard1.gameObject.SetActive (false);
			ownPlayerCard2.gameObject.SetActive (false);
			ownPlayerCard3.gameObject.SetActive (false);
			ownPlayerCard4.gameObject.SetActive (false);
			instantiatedObjectsList.Add (cards);
			if (playerId.Equals(PokerAPIManager.Instance.playerId))
			{
				cards.transform.localScale = Vector3.one;
			}

			cards.transform.SetParent (UIManager.Instance.texasGamePanel.cardsParentForInstantiatedCards, false);
			Vector3 fromPos = otherPlayerCard1.transform.position;
			Vector3 fromRot = otherPlayerCard1.transform.eulerAngles;
			Vector3 fromScale = cards.transform.localScale;
			Vector3 toPos = UIManager.Instance.texasGamePanel.foldedCardsPosition.position;
			Vector3 toRot = UIManager.Instance.texasGamePanel.foldedCardsPosition.eulerAngles;
			Vector3 toScale = otherPlayerCard1.transform.localScale;
			Destroy (cards, 2f);
			float i = 0;
			while (i < 1)
			{
				i += Time.deltaTime * 3f;
				cards.transform.position = Vector3.Lerp (fromPos, toPos, i);
				cards.transform.eulerAngles = Vector3.Lerp (fromRot, toRot, i);
				cards.transform.localScale = Vector3.Lerp (fromScale, toScale, i);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Plays a sound only when there is a bet. The clone is made before BetAmount is zeroed,
	/// because zeroing hides the label's parent and a later clone would copy that hidden state and
	/// a text of 0. With no bet the parent is already hidden, so the clone stays invisible.
	/// </summary>
	IEnumerator TransferBetAmountToPot(long totalPotAmount)
    {
        if (BetAmount > 0)
        {
            SoundManager.Instance.PlayChipSound();
        }
		Vector3 fromPos = txtBetAmount.transform.position;
		Vector3 toPos = UIManager.Instance.texasGamePanel.txtPotAmount.transform.position;
		GameObject chipsObj = Instantiate (txtBetAmount.transform.parent.gameObject);
		chipsObj.GetComponentInChildren<Text> (true).text = MyExtension.ConvertToCommaSeparatedValue (BetAmount);
		BetAmount = 0;
		instantiatedObjectsList.Add (chipsObj);
		chipsObj.transform.SetParent (UIManager.Instance.texasGamePanel.cardsParentForInstantiatedCards, false);
		float i = 0;
		// At a speed of 3 the chips reach the pot label in about 0.33 seconds, after which the
		// clone is destroyed.
		while (i < 1)
		{
			i += Time.deltaTime * 3f;
			chipsObj.transform.position = Vector3.Lerp (fromPos, toPos, i);
			yield return 0;
		}
		Destroy (chipsObj);
	}

	IEnumerator ResetLastActionAfterSometime()
	{
		yield return new WaitForSeconds (1f);
	}

	#endregion
}
