/*
 * Lets the player set up a table by choosing game type, limit mode, seat count, stake and buy-in.
 * On enable it asks the API for stakes and fills the stake dropdown from the reply. On submit it
 * derives blinds and a buy-in range from the chosen stake and writes them to the lobby panel. It
 * then opens the Texas game panel and closes itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.SocketIO;
using SimpleJSON;

public class UpdatedLobbyPanel : Singleton<UpdatedLobbyPanel>
{
    public Image imgTexasOmahaSelect;

    public Sprite spTexasSelect, spOmahaSelect;

    public Toggle toggleLimit, toggleNoLimit;

    public Dropdown dropdownSeat, dropdownStake;

    public Toggle toggleMinBuyin, toggleMaxBuyin;

    public InputField inputFieldBuyin;

    public Text txtMessage;

    public GameType selectedGameType;
    public bool limitType;
    public double blind, minBuyin, maxBuyin;

    public double smallBlind, bigBlind;

    public double minBuyinAmount, maxBuyinAmount;

    public double selectedBuyinAmount;

    public int seats = 5, seat;

    /// <summary>
    /// Replaced by each stakes reply; OnSubmitButtonTap and GetSelectedBuyin index it with the
    /// dropdown value.
    /// </summary>
    [SerializeField]
    private StakeResponse stakes;

    private void OnEnable()
    {
        // Stays empty until StakeResponseReceived fills it, so dropdownStake.value has no stake to
        // point at before then.
        dropdownStake.ClearOptions();

        SetGameTypeBgImage();
        OnLimitTypeToggleValueChanged();
        OnBuyinToggleValueChanged();

        // The loader stays up until StakeResponseReceived hides it.
        UIManager.Instance.DisplayLoader("Please wait..");
        PokerAPIManager.Instance.GetStakes(StakeResponseReceived);
    }

    private void OnDisable()
    {

    }

    private void SetStakeDropdown()
    {
        dropdownStake.ClearOptions();
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

        // One option per stake in list order, labeled "min/max" (e.g. "1/2"), so the dropdown
        // index equals the list index.
        foreach (StakeResponse.Stake stake in stakes.statcks)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData()
            {
                text = string.Format("{0}/{1}", stake.minStack, stake.maxStack)
            };
            options.Add(optionData);
        }
        dropdownStake.options = options;
    }

    public void OnLimitTypeToggleValueChanged()
    {
        limitType = toggleLimit.isOn;
    }

    public void OnBuyinToggleValueChanged()
    {
        // With either toggle on, the typed amount is cleared and locked. With both off, the field
        // becomes editable and gets focus.
        if (toggleMinBuyin.isOn || toggleMaxBuyin.isOn)
        {
            inputFieldBuyin.text = string.Empty;
            inputFieldBuyin.interactable = false;
        }
        else
        {
            inputFieldBuyin.interactable = true;
            inputFieldBuyin.ActivateInputField();
        }
    }

    public void OnGameTypeButtonTap()
    {
        // Alternates between the two types; any other value becomes Texas.
        selectedGameType = selectedGameType == GameType.Texas ? GameType.Omaha : GameType.Texas;

        SetGameTypeBgImage();
    }

    private void SetGameTypeBgImage()
    {
        imgTexasOmahaSelect.sprite = selectedGameType == GameType.Texas ? spTexasSelect : spOmahaSelect;
    }

    public void OnStakeValueChanged()
    {
    }

    public void OnSubmitButtonTap()
    {
        // Blinds are the stake's min and max, and the buy-in range is 10 and 100 times min: stake
        // 1/2 gives blinds 1 and 2 and a range of 10 to 100. With an empty stake list this
        // indexing throws.
        smallBlind = stakes.statcks[dropdownStake.value].minStack;
        bigBlind = stakes.statcks[dropdownStake.value].maxStack;
        minBuyinAmount = stakes.statcks[dropdownStake.value].minStack * 10;
        maxBuyinAmount = stakes.statcks[dropdownStake.value].minStack * 100;
        selectedBuyinAmount = GetSelectedBuyin();
        // Only exactly 0 is refused; a typed amount outside the range still passes.
        if (selectedBuyinAmount == 0)
        {
            txtMessage.text = "Enter buyin amount first.";
            return;
        }
        txtMessage.text = string.Empty;
        // Dropdown index 0 means 5 seats; any other index means 9.
        seat = GetSelectedSeat();

        LobbyPanel lobbyPanel = UIManager.Instance.lobbyPanel;
        lobbyPanel.selectedBlindAmount = smallBlind;
        lobbyPanel.selectedMinBuyinAmount = minBuyinAmount;
        lobbyPanel.selectedMaxBuyinAmount = maxBuyinAmount;

        lobbyPanel.selectedLimitGameType = limitType;
        lobbyPanel.totalSeat = seat;

        MyExtension.Open(UIManager.Instance.texasGamePanel);
        MyExtension.Close(this);
    }

    private double GetSelectedBuyin()
    {
        if (toggleMinBuyin.isOn)
        {
            // Same multipliers as OnSubmitButtonTap, so the toggles yield exactly minBuyinAmount
            // or maxBuyinAmount.
            return stakes.statcks[dropdownStake.value].minStack * 10;
        }
        else if (toggleMaxBuyin.isOn)
        {
            return stakes.statcks[dropdownStake.value].minStack * 100;
        }
        else
        {
            // Empty or non-numeric text (in the current culture) gives 0, which OnSubmitButtonTap refuses.
            double amount;
            double.TryParse(inputFieldBuyin.text, out amount);
            return amount;
        }
    }

    private int GetSelectedSeat()
    {
        if (dropdownSeat.value == 0)
        {
            return 5;
        }
        else
        {
            return 9;
        }
    }

    private void StakeResponseReceived(Socket socket, Packet packet, params object[] args)
    {
        Debug.Log(packet.ToString());

        UIManager.Instance.HideLoader();
        // The first array element is the response JSON as a string. Its result replaces stakes and
        // rebuilds the dropdown; status is not read.
        JSONArray data = new JSONArray(packet.ToString());

        PokerEventResponse<StakeResponse> resp = JsonUtility.FromJson<PokerEventResponse<StakeResponse>>(data.getString(0));
        stakes = resp.result;
        SetStakeDropdown();
    }
}
