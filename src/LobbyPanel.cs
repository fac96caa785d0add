/*
 * Runs a Unity poker lobby screen that talks to the server through PokerAPIManager socket
 * callbacks. Each time the panel is shown it refreshes the player's profile and fetches the stake
 * list, which fills a stake dropdown. The cash-game table list is requested by RefreshTable;
 * OnTableListReceived reuses, creates or prunes row objects in tableObjectList, then reapplies the
 * hide filters. A chosen row or a validated quick buy-in copies table settings into this panel's
 * public fields and Constants.Poker before the game panel opens. Constants.Player.PlayerInfo is
 * the shared chip balance read by every display and check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;

/// <summary>
/// The public selected* fields, totalSeat and gameType are the settings of the chosen table,
/// written by SelectTable or by OnSubmitButtonTap.
/// </summary>
public class LobbyPanel : Singleton<LobbyPanel>
{
    public Toggle toggleCashGame, toggleSngTournament, toggleRegularTournament;

    public GameObject cashGameObject, regularTournamentObj;

    public TournamentType selectedTournamentType;

    public Image imgPlayerProfile;
    public Text txtPlayerName;
    public Image imgXpStrength;
    public Text txtXpLevel;
    public Text txtTotalChips;
    public Text txtUpdateProfile, txtChangePassword;

    public Button btnTexas, btnOmaha;
    public Text txtTexas, txtOmaha;

    public Button btnRegularTable, btnFastTable;
    public Text txtRegularTable, txtFastTable;

    public GameObject tablePrefab;

    public Color selectedGameTabColor, deselectedGameTabColor;

    public Text txtIdTitle, txtNameTitle, txtBlindTitle, txtPlayersTitle, txtBuyinTitle;

    public TableRowObject tableRowPrefab;
    public Transform tableRawContentParent;
    public Sprite spOddRow, spEvenRow;

    public Toggle toggleHideFullTable, toggleHideEmptyTable;

    public GameSpeed selectedGameSpeed;

    /// <summary>
    /// Rows currently on screen, matched to server rooms by tableId; DestroyAllTables swaps in a
    /// new empty list and RemoveOtherRooms prunes entries.
    /// </summary>
    public List<TableRowObject> tableObjectList;

    /// <summary>
    /// Filled by SelectTable from the clicked row's tableProperties; OnEnterButtonTap compares
    /// selectedMinBuyinAmount with the player's chips.
    /// </summary>
    public string selectedTableId;
    public string selectedTableNumber;
    public double selectedBlindAmount;
    public double selectedMinBuyinAmount;
    public double selectedMaxBuyinAmount;
    public bool selectedLimitGameType;
    public int totalSeat;
    public string gametype;
    public GameType gameType;

    [Header("Panels")]
    public CreateTablePanel createTablePanel;
    public Loader loadingPanel;
    public SngTournamentPanel sngTournamentPanel;

    [Header("UPDATED LOBBY")]
    public Image imgTexasOmahaSelect;
    public Sprite spTexasSelect, spOmahaSelect;
    public Button btnTexasGameType, btnOmahaGameType;
    public Toggle toggleLimit, toggleNoLimit;
    public Dropdown dropdownSeat, dropdownStake;
    public Toggle toggleMinBuyin, toggleMaxBuyin;
    public InputField inputFieldBuyin;
    public Text txtMinBuyinAmount, txtMaxBuyinAmount;
    public Text txtMessage;

    /// <summary>
    /// Drives the Texas/Omaha art and buttons of the quick-seat area; OnGameTypeButtonTap flips it
    /// and copies it into gameType.
    /// </summary>
    public GameType selectedGameType;
    public bool limitType;
    public double blind, minBuyin, maxBuyin;
    public double smallBlind, bigBlind, minBuyinAmount, maxBuyinAmount, selectedBuyinAmount;
    public int seat;

    [SerializeField]
    private StakeResponse stakes;

    public int seats = 5;
    private bool regularTableBool = true;

    /// <summary>
    /// gameType is set to Omaha only so that the toggle in OnTexasOmahaButtonTap flips it to Texas
    /// and shows the Texas sprite. Unity calls Start after the first OnEnable, so this sprite
    /// replaces the one SetGameTypeBgImage chose there.
    /// </summary>
    void Start()
    {
        UIManager.updateChips += OnUpdateChips;

        gameType = GameType.Omaha;
        OnTexasOmahaButtonTap();

        toggleCashGame.isOn = true;
    }

    /// <summary>
    /// Runs on every activation. The profile request is asynchronous, so cached values are shown
    /// right away and the callback overwrites them when the reply comes back.
    /// </summary>
    void OnEnable()
    {
        txtMessage.text = string.Empty;

        PokerAPIManager.Instance.GetProfile((socket, packet, args) => {
            Debug.Log("GetProfile response  : " + packet);

            // The reply is a JSON array whose first element holds the event response.
            JSONArray jsnarr = new JSONArray(packet.ToString());
            var result = JsonUtility.FromJson<PokerEventResponse<PlayerLoginResponse>>(jsnarr.getString(0));

            // The cached player info is kept when the reply's result is null.
            if (result.result != null)
            {
                Constants.Player.PlayerInfo = result.result;
            }

            if (Constants.Player.PlayerInfo != null)
            {
                txtPlayerName.text = Constants.Player.PlayerInfo.username;
                txtTotalChips.text = MyExtension.ConvertToCommaSeparatedValue(Constants.Player.PlayerInfo.chips);
            }


        });

        PokerAPIManager.Instance.GetProfileImage();

        if (Constants.Player.PlayerInfo != null)
        {
            txtPlayerName.text = Constants.Player.PlayerInfo.username;
            txtTotalChips.text = MyExtension.ConvertToCommaSeparatedValue(Constants.Player.PlayerInfo.chips);
        }

        // Emptied so stakes from an earlier visit can't be chosen before the new list arrives;
        // StakeResponseReceived refills it.
        dropdownStake.ClearOptions();

        SetGameTypeBgImage();

        OnLimitTypeToggleValueChanged();
        OnBuyinToggleValueChanged();

        //Send Socket for stakes
        UIManager.Instance.DisplayLoader("Please wait..");

        PokerAPIManager.Instance.GetStakes(StakeResponseReceived);

        OnTournamentToggleValueChanged();


    }

    void Update()
    {
        // Escape starts the logout flow only while no loader, message panel, profile,
        // update-profile or change-password panel is showing.
        if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.IsLoadingSomething && !UIManager.Instance.IsMessagePanelOpen
        && !UIManager.Instance.profilePanel.gameObject.activeSelf
        && !UIManager.Instance.updateProfilePanel.gameObject.activeSelf
        && !UIManager.Instance.changePasswordPanel.gameObject.activeSelf)
        {
            OnLogoutButtonTap();
        }
    }

    void OnDestroy()
    {
        UIManager.updateChips -= OnUpdateChips;
    }

    /// <summary>
    /// Handler for UIManager.updateChips, subscribed in Start and removed in OnDestroy.
    /// </summary>
    void OnUpdateChips()
    {
        txtTotalChips.text = MyExtension.ConvertToCommaSeparatedValue(Constants.Player.PlayerInfo.chips);
    }

    void OnTableListReceived(Socket socket, Packet packet, params object[] args)
    {
        Log(packet);

        // Closed first so the loader goes away even when one of the early returns below is taken.
        MyExtension.Close(loadingPanel);

        SimpleJSON.JSONNode n = SimpleJSON.JSON.Parse(packet.ToString());
        JSON_Object jsnObj = new JSON_Object(n[0].ToString());

        // The raw result is checked before the typed parse; an empty value or the literal text
        // "null" leaves the current rows untouched.
        if (string.IsNullOrEmpty(jsnObj.getString("result")) || jsnObj.getString("result").Equals("null"))
        {
            return;
        }

        RoomsListing result = JsonUtility.FromJson<RoomsListing>(n[0].ToString());
        if (!result.status.Equals("success"))
        {
            return;
        }

        if (result.result != null)
        {
            for (int i = 0; i < result.result.Count; i++)
            {
                // A room already on screen only refreshes its details through GetTableInfo, which
                // keeps its row and stripe.
                TableRowObject tableRow = GetTableObjIfAlreadyCreated(result.result[i].roomId);

                if ( tableRow != null )
                {
                    tableRow.GetTableInfo();

                }
                else
                {
                    tableRow = Instantiate(tableRowPrefab);
                    tableRow.tableId = result.result[i].roomId;
                    tableRow.txtId.text = result.result[i].tableNumber;
                    tableRow.txtName.text = result.result[i].roomName;
                    // worldPositionStays is false, so the row takes the content parent's layout
                    // and not its prefab world position.
                    tableRow.transform.SetParent(tableRawContentParent, false);
                    tableRow.gameObject.SetActive(true);

                    tableRow.GetTableInfo();

                    // Stripe by position in the reply; the filter call at the end restripes by
                    // visible order.
                    tableRow.imgBG.sprite = (i % 2 == 0) ? spOddRow : spEvenRow;

                    tableObjectList.Add(tableRow);
                }
            }
        }

        //Now remove all table which are not needed
        RemoveOtherRooms(result.result);

        OnHideTableToggleValueChanged();
    }

    /// <summary>
    /// Answer to the GetStakes request made in OnEnable.
    /// </summary>
    void StakeResponseReceived(Socket socket, Packet packet, params object[] args)
    {
        Debug.Log(packet.ToString());

        UIManager.Instance.HideLoader();

        JSONArray jsnarr = new JSONArray(packet.ToString());
        var result = JsonUtility.FromJson<PokerEventResponse<StakeResponse>>(jsnarr.getString(0));

        stakes = result.result;

        // Sorted ascending, so stakes 25/50 and 5/10 become 5/10, 25/50, matching the dropdown
        // order SetStakeDropdown builds.
        stakes.statcks = stakes.statcks.OrderBy(o => o.minStack).ToList();

        SetStakeDropdown();
    }

    #region BUTTONS
    public void OnUpdateProfileButtonTap()
    {
        MyExtension.Open(UIManager.Instance.updateProfilePanel);

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnChangePasswordButtonTap()
    {
        MyExtension.Open(UIManager.Instance.changePasswordPanel);

        SoundManager.Instance.PlayButtonSound();
    }

    /// <summary>
    /// Changing the game type reloads the list with the loader shown.
    /// </summary>
    public void OnTexasGameButtonTap()
    {
        btnTexas.image.enabled = true;
        btnOmaha.image.enabled = false;

        gameType = GameType.Texas;
        RefreshTable(true);
    }

    public void OnOmahaGameButtonTap()
    {
        btnOmaha.image.enabled = true;
        btnTexas.image.enabled = false;

        gameType = GameType.Omaha;
        RefreshTable(true);
    }

    public void OnCreateTableButtonTap()
    {
        MyExtension.Open(createTablePanel);

        SoundManager.Instance.PlayButtonSound();
    }

    /// <summary>
    /// The active tab text and image fade to full and the other image to half alpha over 0.25 s,
    /// ignoring time scale.
    /// </summary>
    public void OnRegualarGameTabButtonTap()
    {
        regularTableBool = true;
        txtRegularTable.color = selectedGameTabColor;
        txtFastTable.color = deselectedGameTabColor;

        selectedGameSpeed = GameSpeed.Regular;

        btnRegularTable.image.CrossFadeAlpha(1, 0.25f, true);
        btnFastTable.image.CrossFadeAlpha(0.5f, 0.25f, true);

        //Clear old speed list
        DestroyAllTables();

        RefreshTable(true);
    }

    public void OnFastGameTabButtonTap()
    {
        regularTableBool = false;

        txtRegularTable.color = deselectedGameTabColor;
        txtFastTable.color = selectedGameTabColor;

        selectedGameSpeed = GameSpeed.Fast;

        btnFastTable.image.CrossFadeAlpha(1, 0.25f, true);
        btnRegularTable.image.CrossFadeAlpha(0.5f, 0.25f, true);

        DestroyAllTables();

        RefreshTable(true);
    }

    /// <summary>
    /// Only one filter applies: hide-empty wins when both toggles are on. Each branch also
    /// restripes the visible rows.
    /// </summary>
    public void OnHideTableToggleValueChanged()
    {
        if (toggleHideEmptyTable.isOn)
        {
            HideEmptyTable();
        }
        else if (toggleHideFullTable.isOn)
        {
            HideFullTable();
        }
        else
        {
            ShowAllTables();
        }
    }

    /// <summary>
    /// The limit toggle, the speed tab and the game type are the filters sent to the server.
    /// gameType is turned into the strings "omaha" or "texas". The loader is optional so
    /// RefreshTableOnInterval can poll without showing it.
    /// </summary>
    public void RefreshTable(bool displayLoader = false)
    {
        bool limit = toggleLimit.isOn;
        if (displayLoader)
        {
            MyExtension.Open(loadingPanel);
        }

        if (gameType == GameType.Omaha)
        {
            gametype = "omaha";
        }
        else
        {
            gametype = "texas";
        }

        PokerAPIManager.Instance.ListRooms(selectedGameSpeed, string.Empty, limit, gametype, OnTableListReceived);
    }

    /// <summary>
    /// Rows whose tableProperties is still null are ignored. A match copies the table's blind,
    /// buy-in range, limit flag and seat count, sets TipAmount to the small blind, then tries to
    /// enter.
    /// </summary>
    public void SelectTable(TableRowObject obj)
    {
        if (obj.tableProperties == null)
        {
            return;
        }

        foreach (TableRowObject tblObj in tableObjectList)
        {
            if (obj == tblObj)
            {
                selectedTableId = tblObj.tableId;
                selectedTableNumber = tblObj.tableProperties.tableNumber;
                selectedBlindAmount = tblObj.tableProperties.smallBlind;
                selectedMinBuyinAmount = tblObj.tableProperties.minBuyIn;
                selectedMaxBuyinAmount = tblObj.tableProperties.maxBuyIn;
                selectedLimitGameType = tblObj.tableProperties.isLimitGame;
                totalSeat = tblObj.tableProperties.maxPlayers;


                Constants.Poker.TipAmount = tblObj.tableProperties.smallBlind;
            }
        }

        OnEnterButtonTap();
    }

    public void OnEnterButtonTap()
    {
        // Written before the checks, so these ids stay set even when a message refuses entry.
        Constants.Poker.TableId = selectedTableId;
        Constants.Poker.TableNumber = selectedTableNumber;

        if (string.IsNullOrEmpty(selectedTableId))
        {
            UIManager.Instance.DisplayMessagePanel("Select table first");
        }
        else if (Constants.Player.PlayerInfo.chips < selectedMinBuyinAmount)
        {
            UIManager.Instance.DisplayMessagePanel("You do not have enough chips to play in this table.");
        }
        else
        {
            UIManager.Instance.lobbyPanel.gameObject.SetActive(false);
            MyExtension.Open(UIManager.Instance.texasGamePanel);
        }

        SoundManager.Instance.PlayButtonSound();

    }

    public void OnBackButtonTap()
    {
        // Cancel does nothing; confirm quits the application.
        UIManager.Instance.DisplayConfirmationPanel("App will be closed. Are you sure?", () =>
        {
            Application.Quit();
        }
        , () =>
        {

        });

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnProfileButtonTap()
    {
        UIManager.Instance.profilePanel.OnProfileClicked();

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnLogoutButtonTap()
    {
        // When the loginPanel's fblogin flag is set, the panels are swapped without a confirmation
        // or a server call.
        if (UIManager.Instance.loginPanel.fblogin)
        {
            MyExtension.Close(UIManager.Instance.lobbyPanel);

            MyExtension.Open(UIManager.Instance.loginPanel);
        }
        else
        {
            UIManager.Instance.DisplayConfirmationPanel("You will be logout. Are you sure?", () =>
            {
                // Remember-me is cleared before the reply, so it stays cleared even if the logout
                // fails.
                DataManager.IsRememberMe = false;

                UIManager.Instance.DisplayLoader("Please wait..");

                PokerAPIManager.Instance.Logout(GameType.Texas, (socket, packet, args) =>
                {
                    UIManager.Instance.HideLoader();

                    Log(packet.ToString());

                    JSONArray jsnarr = new JSONArray(packet.ToString());
                    var result = JsonUtility.FromJson<PokerEventResponse>(jsnarr.getString(0));

                    // On success the Facebook session is also closed if open, and the avatar
                    // reverts to the default image; otherwise the server message is shown.
                    if (result.status.Equals("success"))
                    {
                        if (FB.IsLoggedIn)
                        {
                            FB.LogOut();
                        }

                        MyExtension.Close(UIManager.Instance.lobbyPanel);

                        MyExtension.Open(UIManager.Instance.loginPanel);

                        imgPlayerProfile.sprite = UIManager.Instance.spDefaultProfileImage;
                    }
                    else
                    {
                        UIManager.Instance.DisplayMessagePanel(result.message);
                    }


                });
            }
            , () =>
            {

            });
        }


        SoundManager.Instance.PlayButtonSound();
    }

    /// <summary>
    /// Flips gameType and its sprite only; selectedGameType and the game-type buttons are left as
    /// they are.
    /// </summary>
    public void OnTexasOmahaButtonTap()
    {
        gameType = (gameType == GameType.Texas) ? GameType.Omaha : GameType.Texas;

        imgTexasOmahaSelect.sprite = (gameType == GameType.Texas) ? spTexasSelect : spOmahaSelect;
    }

    public void OnLimitTypeToggleValueChanged()
    {
        limitType = toggleLimit.isOn;
    }

    /// <summary>
    /// Either preset toggle empties and locks the amount field; with both off the field is unlocked
    /// and focused for typing.
    /// </summary>
    public void OnBuyinToggleValueChanged()
    {
        if(toggleMinBuyin.isOn || toggleMaxBuyin.isOn)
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

    /// <summary>
    /// The flip is based on selectedGameType, and the result is written to both fields.
    /// </summary>
    public void OnGameTypeButtonTap()
    {
        selectedGameType = gameType = (selectedGameType == GameType.Omaha) ? GameType.Texas : GameType.Omaha;

        SetGameTypeBgImage();
    }

    /// <summary>
    /// Checks run in order: stakes loaded, an amount given, amount within chips and at least the
    /// minimum, amount not above the maximum. For a 5/10 stake and 300 chips, typing 40 fails the
    /// minimum, 600 fails the chip check, and 200 passes and leaves 100 chips.
    /// </summary>
    public void OnSubmitButtonTap()
    {
        if (stakes == null || stakes.statcks.Count == 0)
        {
            txtMessage.text = "No stake available.";
            return;
        }

        selectedBuyinAmount = GetSelectedBuyin();

        // The minimum buy-in is ten times the stake's minStack and the maximum a hundred times. For
        // a 5/10 stake that is 50 and 500 chips.
        minBuyinAmount = (stakes.statcks[dropdownStake.value].minStack * 10.0);
        maxBuyinAmount = (stakes.statcks[dropdownStake.value].minStack * 100.0);
         
        if(selectedBuyinAmount == 0)
        {
            txtMessage.text = "Enter buyin amount first.";
            return;
        }

        if ((Constants.Player.PlayerInfo.chips < selectedBuyinAmount) || selectedBuyinAmount < minBuyinAmount)
        { 
            txtMessage.text = "Insufficient chips to play in this room.";
            return;
        }

        if (selectedBuyinAmount > maxBuyinAmount)
        {
            txtMessage.text = "Buyin amount is more than the maximum.";
            return;
        }

        txtMessage.text = string.Empty;

        // The dropdown label "5/10" is read as small blind 5 and big blind 10.
        smallBlind = stakes.statcks[dropdownStake.value].minStack;

        bigBlind =  stakes.statcks[dropdownStake.value].maxStack;

        selectedBuyinAmount = selectedBuyinAmount > Constants.Player.PlayerInfo.chips ? Constants.Player.PlayerInfo.chips : selectedBuyinAmount;

        seat = GetSelectedSeat();

        // The values are written through UIManager.Instance.lobbyPanel rather than through this.
        LobbyPanel lobbyPanel = UIManager.Instance.lobbyPanel;
        lobbyPanel.selectedBlindAmount = smallBlind;
        Constants.Poker.TipAmount = (long)smallBlind;
        lobbyPanel.selectedMinBuyinAmount = minBuyinAmount;
        lobbyPanel.selectedMaxBuyinAmount = maxBuyinAmount;
        lobbyPanel.selectedLimitGameType = limitType;
        lobbyPanel.totalSeat = seat;
        lobbyPanel.gameType = selectedGameType;

        // Chips are taken from the local balance before the game panel opens.
        Constants.Player.PlayerInfo.chips -= (long) selectedBuyinAmount;

        // A room picked from the list and refused stays in TableId; this table is found by its stakes.
        Constants.Poker.TableId = Constants.Poker.TableNumber = string.Empty;
        MyExtension.Open(UIManager.Instance.texasGamePanel);
        MyExtension.Close(this);
        
    }

    /// <summary>
    /// Shows the buy-in range with the same 10x and 100x multipliers as OnSubmitButtonTap; a
    /// minStack of 25 shows 250 and 2500.
    /// </summary>
    public void OnStakeDropdownValueChanged()
    {
        var stakeIndex = dropdownStake.value;
        txtMinBuyinAmount.text = "(" + MyExtension.ConvertToCommaSeparatedValue(stakes.statcks[stakeIndex].minStack * 10.0) + ")";
        txtMaxBuyinAmount.text = "(" + MyExtension.ConvertToCommaSeparatedValue(stakes.statcks[stakeIndex].minStack * 100.0) + ")";
    }
    #endregion

    #region TOURNAMENTS
    /// <summary>
    /// The first toggle that is on wins. With none on, the sections and selectedTournamentType are
    /// left unchanged.
    /// </summary>
    public void OnTournamentToggleValueChanged()
    {
        if (toggleCashGame.isOn)
        {
            cashGameObject.SetActive(true);
            MyExtension.Close(sngTournamentPanel);
            regularTournamentObj.SetActive(false);
            selectedTournamentType = TournamentType.CashGame;
        }
        else if (toggleSngTournament.isOn)
        {
            cashGameObject.SetActive(false);
            MyExtension.Open(sngTournamentPanel);
            regularTournamentObj.SetActive(false);
            selectedTournamentType = TournamentType.Sng;
        }
        else if (toggleRegularTournament.isOn)
        {
            cashGameObject.SetActive(false);
            MyExtension.Close(sngTournamentPanel);
            regularTournamentObj.SetActive(true);
            selectedTournamentType = TournamentType.Regular;
        }
    }
    #endregion

    #region PrivateMethods
    /// <summary>
    /// A table is full when its joined count equals maxPlayers; a null joined list counts as not
    /// full. visibleRowCount grows only for shown rows, so stripes alternate among visible rows.
    /// </summary>
    void HideFullTable()
    {
        int visibleRowCount = 0;
        foreach (TableRowObject tblObj in tableObjectList)
        {
            if (tblObj.tableProperties.joinedPlayer != null && tblObj.tableProperties.joinedPlayer.Count == tblObj.tableProperties.maxPlayers)
            {
                tblObj.gameObject.SetActive(false);
            }
            else
            {
                if (visibleRowCount++ % 2 == 0)
                {
                    tblObj.imgBG.sprite = spOddRow;

                }
                else
                {
                    tblObj.imgBG.sprite = spEvenRow;
                }

                tblObj.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// A null or zero-length joined list counts as empty.
    /// </summary>
    void HideEmptyTable()
    {
        int visibleRowCount = 0;
        foreach (TableRowObject tblObj in tableObjectList)
        {
            if (tblObj.tableProperties.joinedPlayer == null || tblObj.tableProperties.joinedPlayer.Count == 0)
            {
                tblObj.gameObject.SetActive(false);
            }
            else
            {
                if (visibleRowCount++ % 2 == 0)
                {
                    tblObj.imgBG.sprite = spOddRow;
                }
                else
                {
                    tblObj.imgBG.sprite = spEvenRow;
                }

                tblObj.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Every row is shown and striped by its place in tableObjectList.
    /// </summary>
    void ShowAllTables()
    {
        int visibleRowCount = 0;
        foreach (TableRowObject tblObj in tableObjectList)
        {
            if (visibleRowCount++ % 2 == 0)
            {
                tblObj.imgBG.sprite = spOddRow;

            }
            else
            {
                tblObj.imgBG.sprite = spEvenRow;
            }

            tblObj.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A null list is left alone; otherwise each row object is destroyed and the list replaced.
    /// </summary>
    void DestroyAllTables()
    {
        if (tableObjectList == null)
        {
            return;
        }

        foreach (TableRowObject tblObj in tableObjectList)
        {
            Destroy(tblObj.gameObject);
        }

        tableObjectList = new List<TableRowObject>();
    }

    /// <summary>
    /// Linear search returning the first row with the given id, or null.
    /// </summary>
    TableRowObject GetTableObjIfAlreadyCreated(string tableID)
    {
        for (int i = 0; i < tableObjectList.Count; i++)
        {
            if (tableID.Equals(tableObjectList[i].tableId))
            {
                return tableObjectList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// An empty or null room list removes every row. Otherwise a row stays only if its tableId is
    /// among the reply's room ids. Both loops run over a ToArray snapshot so removing from
    /// tableObjectList inside them doesn't break enumeration.
    /// </summary>
    void RemoveOtherRooms(List<RoomsListing.Room> roomsList)
    {
        if (tableObjectList != null)
        {
            if (roomsList == null || roomsList.Count == 0)
            {
                foreach (var tblObj in tableObjectList.ToArray())
                {
                    tableObjectList.Remove(tblObj);
                    Destroy(tblObj.gameObject);
                }
            }
            else
            {
                List<string> idList = roomsList.Select(o => o.roomId).ToList();

                foreach (var tblObj in tableObjectList.ToArray())
                {
                    for (int i = 0; i < roomsList.Count; i++)
                    {
                        if (roomsList == null || !idList.Contains(tblObj.tableId))
                        {
                            tableObjectList.Remove(tblObj);
                            Destroy(tblObj.gameObject);
                        }
                    }
                }
            }
        }
    }

    void SetStakeDropdown()
    {
        dropdownStake.ClearOptions();

        var stakeOptions = new List<Dropdown.OptionData>();
        
        foreach (var item in stakes.statcks)
        {
            // Each option reads minStack/maxStack, for example "5/10", in the sorted order.
            stakeOptions.Add(new Dropdown.OptionData { text = item.minStack + "/" + item.maxStack});
        }

        dropdownStake.options = stakeOptions;
        
        // The buy-in range labels are refreshed only when at least one stake exists, because
        // OnStakeDropdownValueChanged indexes statcks.
        if (stakes.statcks.Count > 0)
        {
            OnStakeDropdownValueChanged();
        }
    }

    void SetGameTypeBgImage()
    {
        // The button for the current type is disabled, so only the other type can be tapped.
        imgTexasOmahaSelect.sprite = (selectedGameType == GameType.Texas) ? spTexasSelect : spOmahaSelect;
        btnTexasGameType.interactable = (selectedGameType != GameType.Texas);
        btnOmahaGameType.interactable = (selectedGameType != GameType.Omaha);
    }

    /// <summary>
    /// Min and max toggles take precedence over typed text. An empty field, or text that is not a
    /// number, returns 0, which OnSubmitButtonTap treats as "no amount entered".
    /// </summary>
    double GetSelectedBuyin()
    {
        if(toggleMinBuyin.isOn)
        {
            return stakes.statcks[dropdownStake.value].minStack * 10.0;
        }

        if(toggleMaxBuyin.isOn)
        {
            return stakes.statcks[dropdownStake.value].minStack * 100.0;
        }

        if(string.IsNullOrEmpty(inputFieldBuyin.text) )
        {
            return 0;
        }
        else
        {
            double amount;
            double.TryParse(inputFieldBuyin.text, out amount);
            return amount;
        }

    }

    int GetSelectedSeat()
    {
        // Option index 0 gives 5 seats; any other index gives 9.
        return (dropdownSeat.value == 0) ? 5 : 9;
    }
    #endregion

    /// <summary>
    /// Calls RefreshTable without the loader every 5 seconds, for as long as the coroutine runs.
    /// </summary>
    IEnumerator RefreshTableOnInterval()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);
            RefreshTable();
        }
    }

}
