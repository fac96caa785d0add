/*
 * Shows the player's betting controls for a poker turn and sends the chosen action to the server
 * through PokerAPIManager. OpenBetPanel runs when a turn arrives. It sets the call amount and the
 * raise slider's range, then either sends a pre-selected action at once or opens the panel with a
 * sound and a vibration. Each of the fold, call, check and raise handlers sends one action and
 * then goes through HideBetPanel. That method clears the pre-action flags, stops the own seat's
 * turn timer and closes both this panel and the pre-bet panel.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;

public class BetPanel : Singleton<BetPanel>
{
    public Button raiseSliderMinusButton;
    public Button raiseSliderPlusButton;

    public Button btnFold;
    public Button btnCheck;
    public Button btnCall;
    public Button btnRaise;
    public Text txtRaiseButton;
    public Text txtCallAmount;
    public Slider sliderRaise;
    public Text txtRaiseSlider;

    /// <summary>
    /// Tick labels under the raise slider. OpenBetPanel fills them with the start value, a quarter,
    /// a half and three quarters of the maximum, and the top value or "ALL IN".
    /// </summary>
    public Text txtSlider1;
    public Text txtSlider2;
    public Text txtSlider3;
    public Text txtSlider4;
    public Text txtSlider5;

    private double _minBetAmount;
	private double _callAmount;

	/// <summary>
	/// Pre-action flags, set from outside; HideBetPanel resets all four together after any action.
	/// </summary>
	private bool _isPreCheckSelected;
	private bool _isPreCallSelected;
	private bool _isPreCallAnySelected;
	private bool _isPreFoldSelected;

	private double _preCallSelectedAmount;

	void OnEnable()
	{
	}

	void OnDisable()
	{
		
	}

	public void OnFoldButtonTap()
	{
		PokerAPIManager.Instance.SendPlayerAction(Constants.Player.PlayerInfo.id, 0, PokerPlayerAction.Fold, false, (socket, packet, args) => {
			Log("SendPlayerAction  : " + packet.ToString());
            Debug.Log("SendPlayerAction  : " + packet.ToString());
        });

		HideBetPanel();
	}

	public void OnCallButtonTap()
	{
		PokerAPIManager.Instance.SendPlayerAction(Constants.Player.PlayerInfo.id, CallAmount, PokerPlayerAction.Call, false, (socket, packet, args) => {
			Log("SendPlayerAction  : " + packet.ToString());
            Debug.Log("SendPlayerAction  : " + packet.ToString());
        });

		HideBetPanel();
	}

	public void OnCheckButtonTap()
	{
		// A check goes out as a Call action with an amount of zero.
		PokerAPIManager.Instance.SendPlayerAction(Constants.Player.PlayerInfo.id, 0, PokerPlayerAction.Call, false, (socket, packet, args) => {
			Log("SendPlayerAction  : " + packet.ToString());
            Debug.Log("SendPlayerAction  : " + packet.ToString());
        });

		HideBetPanel();
	}

	public void OnRaiseButtonTap()
	{
		// The slider's float value is cut down to a whole amount and capped at the own player's
		// BuyInAmount.
		long amount = (long)sliderRaise.value;

		PokerPlayer player = UIManager.Instance.texasGamePanel.GetOwnPlayer();

		if (amount > player.BuyInAmount)
			amount = player.BuyInAmount;

		PokerAPIManager.Instance.SendPlayerAction(Constants.Player.PlayerInfo.id, amount, PokerPlayerAction.Bet, true, (socket, packet, args) => {
			Log("SendPlayerAction  : " + packet.ToString());
            Debug.Log("SendPlayerAction  : " + packet.ToString());
        });

		HideBetPanel();
	}

	public void OpenBetPanel(double minAmount, double maxAmount)
	{
		// The minimum is first raised to zero if negative, then lowered to maxAmount if above it.
		minAmount = minAmount < 0 ? 0 : minAmount;

		minAmount = minAmount<=maxAmount?minAmount:maxAmount;


		if ( UIManager.Instance.texasGamePanel.IsLimitGame)
		{
			// In a limit game the top raise is four blinds on top of the call. With blind 10, max
			// 100 and min 20, the cap is 40, giving max 60, and then no more than the player's
			// BuyInAmount.
			double raiseCap = UIManager.Instance.lobbyPanel.selectedBlindAmount * 4;
			maxAmount = raiseCap > maxAmount ? maxAmount : raiseCap;
			maxAmount += minAmount;

			PokerPlayer player = UIManager.Instance.texasGamePanel.GetOwnPlayer();

			maxAmount = maxAmount > player.BuyInAmount ? player.BuyInAmount : maxAmount;

			txtSlider5.text = MyExtension.ConvertToCommaSeparatedValue(maxAmount);
		}
		else
		{
			txtSlider5.text = "ALL IN";
		}

		MinBetAmount = minAmount;

		CallAmount = minAmount;

		// The slider starts one blind above the call, limited to the maximum. Min 20 and blind 10
		// give 30; with max 60 the ticks read 30, 15, 30 and 45.
		double sliderStart = minAmount + UIManager.Instance.lobbyPanel.selectedBlindAmount;
		sliderStart = sliderStart <= maxAmount ? sliderStart : maxAmount;

		double halfMax = maxAmount / 2;
		
		txtSlider1.text = MyExtension.ConvertToCommaSeparatedValue(sliderStart);
		txtSlider2.text = MyExtension.ConvertToCommaSeparatedValue(halfMax / 2);
		txtSlider3.text = MyExtension.ConvertToCommaSeparatedValue(halfMax);
		txtSlider4.text = MyExtension.ConvertToCommaSeparatedValue((maxAmount + halfMax) / 2);

		sliderRaise.minValue = (float)sliderStart;
		sliderRaise.maxValue = (float)maxAmount;

		sliderRaise.value = (float)sliderStart;

		// The panel counts as all-in when the range has collapsed to one value, so the slider is
		// hidden and Call is disabled.
		bool isAllin = sliderRaise.minValue == sliderRaise.maxValue;

		txtRaiseButton.text = isAllin ? "ALLIN" : "RAISE";

		sliderRaise.transform.parent.gameObject.SetActive(!isAllin);

		btnCall.interactable = !isAllin;

		// This runs after the CallAmount setter, so it overrides the amount text that the setter
		// wrote.
		if ( isAllin ) txtCallAmount.text = string.Empty;

		// Refreshes the value label and the plus and minus buttons. Minus is then disabled,
		// because the slider sits at its minimum.
		OnRaiseSliderValueChanged();

		raiseSliderMinusButton.interactable = false;

		PreBetButtonsPanel preBetButtonsPanel = UIManager.Instance.texasGamePanel.preBetButtonsPanel;
		PreBet preBet = preBetButtonsPanel.GetSelectedPreBetButton ();

		switch (preBet) {
		case PreBet.Call:
		case PreBet.CallAny:
			// Call and CallAny both send CallAmount, which was just set to minAmount.
			OnCallButtonTap ();
			break;
		case PreBet.Check:
			// A pre-selected check is only sent when nothing is owed. Otherwise the player is
			// alerted and must choose.
			if (minAmount == 0) {
				OnCheckButtonTap ();
			} else {
				SoundManager.Instance.PlayTurnReceivedSound ();
				Handheld.Vibrate ();
				this.Open ();
				preBetButtonsPanel.Close();
			}
			break;
		case PreBet.Fold:
			OnFoldButtonTap ();
			break;
		case PreBet.None:
			SoundManager.Instance.PlayTurnReceivedSound ();
			Handheld.Vibrate ();
			this.Open ();

			preBetButtonsPanel.Close();

			break;
		// Any other pre-bet value leaves the panel neither opened nor sent.
		default:
			break;
		}
	}

	public void OnRaiseSliderValueChanged()
	{
		txtRaiseSlider.text = MyExtension.ConvertToCommaSeparatedValue((long)sliderRaise.value);
		raiseSliderMinusButton.interactable = sliderRaise.value!=sliderRaise.minValue;
		raiseSliderPlusButton.interactable = sliderRaise.value!=sliderRaise.maxValue;
	}

	public void OnRaiseSliderPlusButtonTap()
	{
		// The plus and minus buttons step the slider by 10 and clamp it to its range.
		sliderRaise.value += 10f;
		sliderRaise.value= sliderRaise.value > sliderRaise.maxValue ? sliderRaise.maxValue : sliderRaise.value;
	}

	public void OnRaiseSliderMinusButtonTap()
	{
		sliderRaise.value -= 10f;
		sliderRaise.value= sliderRaise.value < sliderRaise.minValue ? sliderRaise.minValue : sliderRaise.value;
	}

	void HideBetPanel(){
		IsPreCallSelected = IsPreFoldSelected = IsPreCheckSelected = IsPreCallAnySelected = false;

		//hide turn timer animation in your seat
		PokerPlayer ownPlayer = UIManager.Instance.texasGamePanel.GetOwnPlayer ();
		if (ownPlayer != null)
			ownPlayer.StopTurnTimerAnimation ();

		UIManager.Instance.texasGamePanel.preBetButtonsPanel.Close();
		this.Close();
	}

    //--------GETTER & SETTER--------------//

    public double MinBetAmount {
		get {
			return _minBetAmount;
		}
		set {
			_minBetAmount = value;
		}
	}

	public double CallAmount {
		get {
			return _callAmount;
		}
		set {
			_callAmount = value;

			// A positive amount shows Call with the figure; zero or less shows Check instead.
			txtCallAmount.text =  _callAmount > 0 ? MyExtension.ConvertToCommaSeparatedValue (value) : string.Empty;
			btnCall.gameObject.SetActive (value>0);
			btnCheck.gameObject.SetActive (value<=0);
		}
	}

	public bool IsPreCheckSelected {
		get {
			return _isPreCheckSelected;
		}
		set {
			_isPreCheckSelected = value;
		}
	}

	public bool IsPreCallSelected {
		get {
			return _isPreCallSelected;
		}
		set {
			_isPreCallSelected = value;
		}
	}

	public bool IsPreCallAnySelected {
		get {
			return _isPreCallAnySelected;
		}
		set {
			_isPreCallAnySelected = value;
		}
	}

	public bool IsPreFoldSelected {
		get {
			return _isPreFoldSelected;
		}
		set {
			_isPreFoldSelected = value;
		}
	}

	public double PreCallSelectedAmount {
		get {
			return _preCallSelectedAmount;
		}
		set {
			_preCallSelectedAmount = value;
		}
	}

}
