/*
 * Creates a table. On enable it clears the inputs and rebuilds the speed and stake dropdowns from
 * stakesList. On create it sends a room request built from the selected stake, speed and limit
 * toggle. A successful reply closes the panel and refreshes the lobby table list; a failure shows
 * the server message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class CreateTablePanel : Singleton<CreateTablePanel>
{
    #region INSPECTOR_VARIABLES

    public Text txtTitle;
    public InputField inputFieldTableName;
    public Dropdown ddSpeed;
    public Dropdown ddStake;
    public Dropdown ddBuyin;
    public Text txtBuyin;
    public Toggle toggleLimit;
    public Text txtMessage;

    public List<long> stakesList;

    #endregion

    /// <summary>
    /// Scales a stake to a buy-in; applied twice, it gives the upper figure shown in txtBuyin.
    /// </summary>
    private long buyinMultiplier = 10;

    #region PRIVATE_MEMBER_VARIABLES


    #endregion

    #region UNITY_CALLBACKS

    private void OnEnable()
    {
        ResetAllInputFields();
        SetDropdownValues();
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

    public void OnCreateButtonTap()
    {
        string tableName = inputFieldTableName.text;
        txtMessage.text = string.Empty;

        SoundManager.Instance.PlayButtonSound();

        if (string.IsNullOrEmpty(tableName))
        {
            txtMessage.text = "Table name is empty.";
            return;
        }

        UIManager.Instance.DisplayLoader("Please wait..");
        // The first amount sent is the stake times buyinMultiplier and the second is the stake
        // itself, so a stake of 50 sends 500 and 50.
        PokerAPIManager.Instance.CreateRoom(tableName, stakesList[ddStake.value] * buyinMultiplier, stakesList[ddStake.value], 9, GetSelectedGameSpeed(), toggleLimit.isOn, (socket, packet, args) =>
         {
             UIManager.Instance.HideLoader();
             Log(packet.ToString());

             JSONNode msg = JSON.Parse(packet.ToString());
             PokerEventResponse resp = JsonUtility.FromJson<PokerEventResponse>(msg[0].ToString());

             if (resp.status.Equals("success"))
             {
                 this.Close();
                 UIManager.Instance.lobbyPanel.RefreshTable(false);
             }
             else
             {
                 UIManager.Instance.DisplayMessagePanel(resp.message);
             }

         });
    }

    public void OnCloseButtonTap()
    {
        this.Close();
    }

    public void OnStakeValueChanged()
    {
        // Shows the stake times 10, then that figure times 10 again, so a stake of 50 displays
        // 500/5,000. stakesList needs at least one entry, since it is indexed by the dropdown
        // value.
        long buyin = stakesList[ddStake.value] * buyinMultiplier;
        txtBuyin.text = buyin.ConvertToCommaSeparatedValue() + "/" + (buyin * buyinMultiplier).ConvertToCommaSeparatedValue();
    }

    private void SetDropdownValues()
    {
        // Options are cleared first, so enabling the panel again does not append duplicate
        // entries.
        ddSpeed.ClearOptions();
        ddStake.ClearOptions();
        ddBuyin.ClearOptions();

        List<Dropdown.OptionData> speedOptions = new List<Dropdown.OptionData>();
        speedOptions.Add(new Dropdown.OptionData() { text = GameSpeed.Regular.ToString() });
        speedOptions.Add(new Dropdown.OptionData() { text = GameSpeed.Fast.ToString() });
        ddSpeed.AddOptions(speedOptions);

        List<Dropdown.OptionData> stakeOptions = new List<Dropdown.OptionData>();
        foreach (long stake in stakesList)
        {
            // Each stake is shown next to double its value, e.g. 50/100. Dropdown index i maps to
            // stakesList[i].
            stakeOptions.Add(new Dropdown.OptionData() { text = stake.ConvertToCommaSeparatedValue() + "/" + (stake * 2).ConvertToCommaSeparatedValue() });
        }
        ddStake.AddOptions(stakeOptions);

        OnStakeValueChanged();

    }

    GameSpeed GetSelectedGameSpeed()
    {
        // Index 0 is Regular because Regular is added first in SetDropdownValues; any other index
        // gives Fast.
        return ddSpeed.value == 0 ? GameSpeed.Regular : GameSpeed.Fast;
    }

    #endregion

    #region GETTER_SETTER_METHODS
    #endregion

    private void ResetAllInputFields()
    {
        inputFieldTableName.text = string.Empty;
        toggleLimit.isOn = false;
        txtMessage.text = string.Empty;
    }
}
