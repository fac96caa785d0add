/*
 * Lets the player pick a buy-in amount with a slider and sends the join-room request for the
 * current table and seat. OpenBuyinPanel sets the slider range and shows the panel. The slider and
 * the plus and minus buttons adjust the amount, and OnSelectBuyinButtonTap closes the panel and
 * joins with the chosen amount. SelectedSeatIndex must be set before the join, because the request
 * reads it. Whenever the panel opens or closes, the rebuy toggle's state is copied to
 * TexasGameManager's rebuy button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class BuyinPanel : Singleton<BuyinPanel>
{
    #region INSPECTOR_VARIABLES

    public Text txtTotalChips;
    public Text txtSliderSelectedChips;
    public Slider buyinSlider;
    public Button btnSelectBuyin;
    public Text txtMinBuyin;
    public Text txtMaxBuyin;
    public Toggle toggleBuyin;

    #endregion

    #region PRIVATE_MEMBER_VARIABLES

    private long _minBuyinAmount;
    private long _maxBuyinAmount;

    /// <summary>
    /// The seat sent with the join request. It is written only through SelectedSeatIndex, so it
    /// keeps its last value (0 at start) if nothing sets it before a join.
    /// </summary>
    private int _selectedSeatIndex;

    /// <summary>
    /// Holds the amount from the latest join; when the rebuy toggle is on, that same amount is sent
    /// as the rebuy value.
    /// </summary>
    private long _lastBuyinAmount;

    #endregion

    #region UNITY_CALLBACKS

    private void OnEnable()
    {
        TexasGameManager.Instance.btnRebuy.isOn = toggleBuyin.isOn;
    }

    private void OnDisable()
    {
        // This also runs when OnSelectBuyinButtonTap hides the panel, so the game's rebuy button
        // matches the toggle before the join request goes out.
        TexasGameManager.Instance.btnRebuy.isOn = toggleBuyin.isOn;
    }

    #endregion

    #region PRIVATE_METHODS
    #endregion

    #region PUBLIC_METHODS
    /// <summary>
    /// The maxBuyin argument is replaced with the player's chip balance, so the slider runs from
    /// minBuyin up to the chips the player holds. The slider starts at the midpoint: a minimum of
    /// 1,000 and a balance of 5,000 give a start of 3,000.
    /// </summary>
    public void OpenBuyinPanel(double minBuyin, double maxBuyin)
    {

        maxBuyin = Constants.Player.PlayerInfo.chips;

        txtTotalChips.text = "Total chips  : " + Constants.Player.PlayerInfo.chips.ConvertToCommaSeparatedValue();

        txtMinBuyin.text = String.Format("MIN\n{0}", minBuyin.ConvertToCommaSeparatedValue());
        txtMaxBuyin.text = String.Format("MAX\n{0}", maxBuyin.ConvertToCommaSeparatedValue());

        buyinSlider.minValue = (float)minBuyin;
        buyinSlider.maxValue = (float)maxBuyin;
        buyinSlider.value = ((float)maxBuyin + (float)minBuyin) / 2;

        // The label is refreshed directly, so it is correct even when the new value equals the old
        // one and the slider raises no change event.
        BuyinSliderValueChanged();

        gameObject.SetActive(true);

    }
    #endregion

    #region BUTTON_TAPS

    public void BuyinSliderValueChanged()
    {
        // The float slider value is truncated toward zero before formatting, so 2,999.7 shows as
        // 2,999.
        txtSliderSelectedChips.text = ((long)buyinSlider.value).ConvertToCommaSeparatedValue();
    }

    public void OnSelectBuyinButtonTap()
    {

        // The panel is hidden first. The slider can still be read while it is inactive, and
        // OnDisable copies the rebuy toggle to the game before the request is sent.
        OnCloseButtonTap();

        long selectedBuyinAmount = (long)buyinSlider.value;

        LastBuyinAmount = selectedBuyinAmount;
        UIManager.Instance.DisplayLoader("Please wait..");
        UIManager.Instance.texasGamePanel.btnTip.interactable = true;

        if (UIManager.Instance.lobbyPanel.gameType == GameType.Texas)
        {
            // The request is asynchronous. The callback parses the packet as a JSON array and
            // reads its first element as a PokerEventResponse. On "success" it deducts the buy-in
            // from the local chip balance and refreshes the lobby and game chip labels. The
            // message and rebuy buttons and HasJoinedRoom follow the success flag, so a failed
            // join leaves them disabled.
            PokerAPIManager.Instance.JoinRoom(Constants.Poker.TableId, selectedBuyinAmount, _selectedSeatIndex, toggleBuyin.isOn ? LastBuyinAmount : 0, GameType.Texas, (socket, packet, args) =>
            {

                Debug.Log("OnJoinRoomDone  : " + packet.ToString());
                UIManager.Instance.HideLoader();

                JSONNode msg = JSON.Parse(packet.ToString());
                PokerEventResponse resp = JsonUtility.FromJson<PokerEventResponse>(msg[0].ToString());

                if (resp.status.Equals("success"))
                {
                    Constants.Player.PlayerInfo.chips -= selectedBuyinAmount;
                    UIManager.Instance.lobbyPanel.txtTotalChips.text = Constants.Player.PlayerInfo.chips.ConvertToCommaSeparatedValue();
                    UIManager.Instance.texasGamePanel.DisplayTotalChips();
                }
                else
                {
                    UIManager.Instance.DisplayMessagePanel(resp.message);
                }

                UIManager.Instance.texasGamePanel.btnMessage.interactable = resp.status.Equals("success");
                UIManager.Instance.texasGamePanel.btnMessage2.interactable = resp.status.Equals("success");
                UIManager.Instance.texasGamePanel.btnRebuy.interactable = resp.status.Equals("success");
                UIManager.Instance.texasGamePanel.HasJoinedRoom = resp.status.Equals("success");
            });
        }
        else
        {

            // Any game type other than Texas is joined as Omaha, with the same response handling,
            // including the updates to texasGamePanel.
            PokerAPIManager.Instance.JoinRoom(Constants.Poker.TableId, selectedBuyinAmount, _selectedSeatIndex, toggleBuyin.isOn ? LastBuyinAmount : 0, GameType.Omaha, (socket, packet, args) =>
            {

                Log("OnJoinRoomDone  : " + packet.ToString());
                UIManager.Instance.HideLoader();

                JSONNode msg = JSON.Parse(packet.ToString());
                PokerEventResponse resp = JsonUtility.FromJson<PokerEventResponse>(msg[0].ToString());

                if (resp.status.Equals("success"))
                {
                    Constants.Player.PlayerInfo.chips -= selectedBuyinAmount;
                    UIManager.Instance.lobbyPanel.txtTotalChips.text = Constants.Player.PlayerInfo.chips.ConvertToCommaSeparatedValue();
                    UIManager.Instance.texasGamePanel.DisplayTotalChips();
                }
                else
                {
                    UIManager.Instance.DisplayMessagePanel(resp.message);
                }

                UIManager.Instance.texasGamePanel.btnMessage.interactable = resp.status.Equals("success");
                UIManager.Instance.texasGamePanel.btnMessage2.interactable = resp.status.Equals("success");
                UIManager.Instance.texasGamePanel.btnRebuy.interactable = resp.status.Equals("success");
                UIManager.Instance.texasGamePanel.HasJoinedRoom = resp.status.Equals("success");
            });

        }

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnPlusBuyinButtonTap()
    {
        // Unity's Slider clamps assigned values to its range, so a step past either end stops at
        // minValue or maxValue.
        buyinSlider.value += 10;
        buyinSlider.value = (buyinSlider.value > buyinSlider.maxValue) ? buyinSlider.maxValue : buyinSlider.value;
        SoundManager.Instance.PlayButtonSound();
    }

    public void OnMinusBuyinButtonTap()
    {
        buyinSlider.value -= 10;
        buyinSlider.value = (buyinSlider.value > buyinSlider.maxValue) ? buyinSlider.maxValue : buyinSlider.value;
        SoundManager.Instance.PlayButtonSound();
    }

    public void OnCloseButtonTap()
    {
        gameObject.SetActive(false);
    }

    #endregion

    #region GETTER_SETTER_METHODS
    public long MinBuyinAmount
    {
        set
        {
            _minBuyinAmount = value;
        }
        get
        {
            return _minBuyinAmount;
        }
    }

    public long MaxBuyinAmount
    {
        set
        {
            _maxBuyinAmount = value;
        }
        get
        {
            return _maxBuyinAmount;
        }
    }

    /// <summary>
    /// This property is write-only; the seat index is read only inside OnSelectBuyinButtonTap.
    /// </summary>
    public int SelectedSeatIndex
    {
        set
        {
            _selectedSeatIndex = value;
        }
    }

    public long LastBuyinAmount
    {
        get
        {
            return _lastBuyinAmount;
        }
        set
        {
            _lastBuyinAmount = value;
        }
    }

    #endregion
}
