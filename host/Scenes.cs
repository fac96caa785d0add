// The game's two scenes, built in code as a scene author lays them out in the editor: "Loading"
// (build index 0) and "Main 1" (build index 1). Art is blank placeholder sprites.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Kakera;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Registers the scenes; the host and the tests load them by name or index.
    /// </summary>
    public static class Scenes
    {
        #region Public Data Members

        public const string LoadingSceneName = "Loading";
        public const string MainSceneName = "Main 1";

        #endregion

        #region Private Data Members

        private static string _placeholderPngPath;

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers "Loading" (index 0) and "Main 1" (index 1) with the engine's SceneManager.
        /// </summary>
        public static void Register()
        {
            // Loading: one object with LoadingScene, which opens "Main 1" after 3 seconds. "Main 1" wakes
            // when built (UIManager connects in its Awake).
            SceneManager.RegisterScene(LoadingSceneName, 0, () => new GameObject("LoadingScene").AddComponent<LoadingScene>());
            SceneManager.RegisterScene(MainSceneName, 1, () => new MainSceneBuilder().Build());
        }

        /// <summary>
        /// A small blank PNG in the temp folder: the editor's profile picture (UIManager.ttt) and
        /// the picture the phone's gallery gives back unless the host is told another.
        /// </summary>
        public static string PlaceholderPngPath
        {
            get
            {
                if (_placeholderPngPath == null)
                {
                    string path = Path.Combine(Path.GetTempPath(), "poker-host-placeholder.png");
                    try
                    {
                        File.WriteAllBytes(path, new Texture2D(2, 2).EncodeToPNG());
                    }
                    catch (IOException)
                    {
                        // Another process is writing the same bytes.
                    }
                    _placeholderPngPath = path;
                }
                return _placeholderPngPath;
            }
        }

        #endregion
    }

    /// <summary>
    /// Lays out "Main 1". A reflection pass fills each still-empty serialized reference of the
    /// game's components (a new child of the field's type, each under a holder object of its own;
    /// a reference to another of the game's panels gets the one instance in the scene); the tables
    /// below then say what a scene author sets by hand.
    /// </summary>
    internal class MainSceneBuilder
    {
        #region Scene Tables

        /// <summary>
        /// "Type.container: fields": these fields go inside the container field of the same
        /// component, so hiding the container hides them. The container is made with its first member.
        /// </summary>
        private static readonly string[] Layout =
        {
            "UIManager.loaderPanel: txtLoader",
            "UIManager.messagePanel: txtMessage btnMessageOk",
            "UIManager.confirmationPanel: txtConfirmation btnConfirmationYes btnConfirmationNo",
            "LoginPanel.loginObject: inputFieldUsername inputFieldPassword toggleRememberMe txtMessage btnLogin btnRegister btnForgotPassword btnFacebook",
            "LobbyPanel.cashGameObject: imgTexasOmahaSelect btnTexasGameType btnOmahaGameType toggleLimit toggleNoLimit dropdownSeat dropdownStake toggleMinBuyin toggleMaxBuyin inputFieldBuyin txtMinBuyinAmount txtMaxBuyinAmount txtMessage btnSubmit btnTexas txtTexas btnOmaha txtOmaha btnRegularTable txtRegularTable btnFastTable txtFastTable toggleHideFullTable toggleHideEmptyTable txtIdTitle txtNameTitle txtBlindTitle txtPlayersTitle txtBuyinTitle tableRawContentParent btnCreateTable btnEnter",
            "TexasGameManager.texas: playersList seatButtonsList",
            "TexasGameManager.oma: OMAPlayersList OMASeatButtonsList",
            "PokerPlayer.ownPlayerObjects: txtOwnPlayerBuyinAmount",
            "PokerPlayer.otherPlayerObjects: txtOtherPlayerBuyinAmount",
        };

        /// <summary>
        /// "Type.field count": lists the builder fills with that many new elements.
        /// </summary>
        private static readonly string[] Lists =
        {
            "TexasGameManager.playersList 9",
            "TexasGameManager.seatButtonsList 9",
            "TexasGameManager.playerPositionsList 9",
            "TexasGameManager.dealerPositionsList 9",
            "TexasGameManager.playerBetAmountPositionsList 9",
            "TexasGameManager.playerSidePotAmountPositionList 9",
            "TexasGameManager.OMAPlayersList 9",
            "TexasGameManager.OMASeatButtonsList 9",
            "TexasGameManager.OMAPlayerPositionsList 9",
            "TexasGameManager.OMADealerPositionsList 9",
            "TexasGameManager.OMAPlayerBetAmountPositionsList 9",
            "TexasGameManager.sidePotImageList 9",
            "TexasGameManager.tableCardsList 5",
            "InAppPanel.txtChipsList 5",
            "InAppPanel.txtPriceList 5",
        };

        /// <summary>
        /// Images that carry a Text as their first child (the code reads it with GetChild(0) or
        /// GetComponentInChildren), and Texts whose holder is a badge Image (the code clones the
        /// holder and fades its Image).
        /// </summary>
        private static readonly string[] LabeledImages =
        {
            "PokerPlayer.imgSidePotAmount",
            "TexasGameManager.sidePotImageList",
        };

        private static readonly string[] BadgeHolders =
        {
            "TexasGameManager.txtPotAmount",
            "TexasGameManager.txtRevertPoint",
            "TexasGameManager.txtDealerMessage",
            "PokerPlayer.txtBetAmount",
        };

        /// <summary>
        /// Seat buttons carry an animated child that the table shows and hides.
        /// </summary>
        private static readonly string[] AnimatedButtons =
        {
            "TexasGameManager.seatButtonsList",
            "TexasGameManager.OMASeatButtonsList",
        };

        /// <summary>
        /// Radio groups: turning one toggle on turns the others off (a ToggleGroup in the editor).
        /// </summary>
        private static readonly string[] ToggleGroups =
        {
            "LobbyPanel: toggleCashGame toggleSngTournament toggleRegularTournament",
            "LobbyPanel: toggleLimit toggleNoLimit",
            "LobbyPanel: toggleMinBuyin toggleMaxBuyin",
            "PreBetButtonsPanel: toggleCheck toggleCall toggleCallAny toggleFold",
        };

        /// <summary>
        /// "Type.control -> Method [arg]": the UI events. A Button is wired to onClick, a Toggle,
        /// Slider or Dropdown to onValueChanged, an InputField to onEndEdit. A control that is not a
        /// field of the type is a new button. For a list of controls, the arg # is the index.
        /// </summary>
        private static readonly string[] Wiring =
        {
            "UIManager.btnMessageOk -> OnMessageOkButtonTap",
            "UIManager.btnConfirmationYes -> OnConfirmationYesButtonTap",
            "UIManager.btnConfirmationNo -> OnConfirmationNoButtonTap",

            "LoginPanel.btnLogin -> OnLoginButtonTap",
            "LoginPanel.btnRegister -> OnRegisterButtonTap",
            "LoginPanel.btnForgotPassword -> OnForgotPasswordButtonTap",
            "LoginPanel.btnFacebook -> OnFacebookButtonTap",
            "LoginPanel.btnPreview -> OnPreviewButtonTap",

            "RegistrationPanel.btnRegister -> OnRegisterButtonTap",
            "RegistrationPanel.btnCancel -> OnCancelButtonTap",
            "RegistrationPanel.btnPreview -> OnPreviewButtonTap",

            "ForgotPasswordPanel.btnSubmit -> OnSubmitButtonTap",
            "ForgotPasswordPanel.btnClose -> Close",

            "LobbyPanel.toggleCashGame -> OnTournamentToggleValueChanged",
            "LobbyPanel.toggleSngTournament -> OnTournamentToggleValueChanged",
            "LobbyPanel.toggleRegularTournament -> OnTournamentToggleValueChanged",
            "LobbyPanel.btnTexas -> OnTexasGameButtonTap",
            "LobbyPanel.btnOmaha -> OnOmahaGameButtonTap",
            "LobbyPanel.btnRegularTable -> OnRegualarGameTabButtonTap",
            "LobbyPanel.btnFastTable -> OnFastGameTabButtonTap",
            "LobbyPanel.toggleHideFullTable -> OnHideTableToggleValueChanged",
            "LobbyPanel.toggleHideEmptyTable -> OnHideTableToggleValueChanged",
            "LobbyPanel.btnTexasGameType -> OnGameTypeButtonTap",
            "LobbyPanel.btnOmahaGameType -> OnGameTypeButtonTap",
            "LobbyPanel.toggleLimit -> OnLimitTypeToggleValueChanged",
            "LobbyPanel.toggleNoLimit -> OnLimitTypeToggleValueChanged",
            "LobbyPanel.dropdownStake -> OnStakeDropdownValueChanged",
            "LobbyPanel.toggleMinBuyin -> OnBuyinToggleValueChanged",
            "LobbyPanel.toggleMaxBuyin -> OnBuyinToggleValueChanged",
            "LobbyPanel.btnSubmit -> OnSubmitButtonTap",
            "LobbyPanel.btnCreateTable -> OnCreateTableButtonTap",
            "LobbyPanel.btnEnter -> OnEnterButtonTap",
            "LobbyPanel.btnProfile -> OnProfileButtonTap",
            "LobbyPanel.btnUpdateProfile -> OnUpdateProfileButtonTap",
            "LobbyPanel.btnChangePassword -> OnChangePasswordButtonTap",
            "LobbyPanel.btnLogout -> OnLogoutButtonTap",
            "LobbyPanel.btnBack -> OnBackButtonTap",

            "CreateTablePanel.ddStake -> OnStakeValueChanged",
            "CreateTablePanel.btnCreate -> OnCreateButtonTap",
            "CreateTablePanel.btnClose -> OnCloseButtonTap",

            "SngTournamentPanel.sliderSng -> OnSliderValueChanged",
            "SngTournamentPanel.btnMinus -> AddSliderValue -1",
            "SngTournamentPanel.btnPlus -> AddSliderValue 1",
            "SngTournamentPanel.btnSeat -> OnSeatButtonTap",

            "TexasGameManager.seatButtonsList -> OnSeatButtonTap #",
            "TexasGameManager.OMASeatButtonsList -> OnSeatButtonTap #",
            "TexasGameManager.btnTip -> OnTipButtonTap",
            "TexasGameManager.btnMessage -> OnChatButtonTap",
            "TexasGameManager.btnMessage2 -> OnChatButtonTap",
            "TexasGameManager.btnRebuy -> rebuyValueChanged",
            "TexasGameManager.btnPreview -> OnPreviewButtonTap",
            "TexasGameManager.btnLobby -> OnLobbyButtonTap",
            "TexasGameManager.btnMenu -> OnMenuButtonTap",
            "TexasGameManager.btnChips -> OnChipsButtonTap",
            "TexasGameManager.btnLog -> OnLogButtonTap",

            "PokerPlayer.btnProfile -> OnProfileImageButtonTap",

            "BetPanel.btnFold -> OnFoldButtonTap",
            "BetPanel.btnCheck -> OnCheckButtonTap",
            "BetPanel.btnCall -> OnCallButtonTap",
            "BetPanel.btnRaise -> OnRaiseButtonTap",
            "BetPanel.sliderRaise -> OnRaiseSliderValueChanged",
            "BetPanel.raiseSliderMinusButton -> OnRaiseSliderMinusButtonTap",
            "BetPanel.raiseSliderPlusButton -> OnRaiseSliderPlusButtonTap",

            "BuyinPanel.buyinSlider -> BuyinSliderValueChanged",
            "BuyinPanel.btnMinus -> OnMinusBuyinButtonTap",
            "BuyinPanel.btnPlus -> OnPlusBuyinButtonTap",
            "BuyinPanel.btnSelectBuyin -> OnSelectBuyinButtonTap",
            "BuyinPanel.btnClose -> OnCloseButtonTap",

            "ChatPanel.inputFieldChat -> OnChatMessageEndEditing",
            "ChatPanel.btnChatIcon -> OnChatIconButtonTap",
            "ChatPanel.btnSend -> OnChatMessageEndEditing",

            "ProfilePanel.btnClose -> OnCloseButtonTap",
            "ProfilePanel.btnPreview -> OnPreviewButtonTap",

            "UpdateProfilePanel.btnProfilePic -> OnUpdateProfilePicButtonTap",
            "UpdateProfilePanel.btnUpdate -> OnUpdateButtonTap",
            "UpdateProfilePanel.btnCancel -> OnCancelButtonTap",
            "UpdateProfilePanel.btnPreview -> OnPreviewButtonTap",

            "ChangePasswordPanel.btnChange -> OnChangeButtonTap",
            "ChangePasswordPanel.btnCancel -> OnCancelButtonTap",
            "ChangePasswordPanel.btnPreview -> OnPreviewButtonTap",

            "InAppPanel.btnRequest0 -> OnRequestButtonTap 0",
            "InAppPanel.btnRequest1 -> OnRequestButtonTap 1",
            "InAppPanel.btnRequest2 -> OnRequestButtonTap 2",
            "InAppPanel.btnRequest3 -> OnRequestButtonTap 3",
            "InAppPanel.btnRequest4 -> OnRequestButtonTap 4",
            "InAppPanel.btnRequestCustom -> OnRequestButtonTap 5",
            "InAppPanel.btnClose -> OnCloseButtonTap",

            "TournamentWinnerPanel.btnClose -> OnCloseButtonTap",
        };

        /// <summary>
        /// "Type.field = text": the fixed labels of the screens.
        /// </summary>
        private static readonly string[] Labels =
        {
            "LoginPanel.txtTitle = LOGIN",
            "RegistrationPanel.txtTitle = REGISTER",
            "ChangePasswordPanel.txtTitle = CHANGE PASSWORD",
            "UpdateProfilePanel.txtTitle = UPDATE PROFILE",
            "CreateTablePanel.txtTitle = CREATE TABLE",
            "InAppPanel.txtTitle = REQUEST CHIPS",
            "LobbyPanel.txtTexas = TEXAS",
            "LobbyPanel.txtOmaha = OMAHA",
            "LobbyPanel.txtRegularTable = REGULAR",
            "LobbyPanel.txtFastTable = FAST",
            "LobbyPanel.txtIdTitle = ID",
            "LobbyPanel.txtNameTitle = NAME",
            "LobbyPanel.txtBlindTitle = BLINDS",
            "LobbyPanel.txtPlayersTitle = PLAYERS",
            "LobbyPanel.txtBuyinTitle = BUY-IN",
            "LobbyPanel.txtUpdateProfile = UPDATE PROFILE",
            "LobbyPanel.txtChangePassword = CHANGE PASSWORD",
            "BetPanel.txtRaiseButton = RAISE",
            "Loader.txtMessage = Please wait..",
        };

        /// <summary>
        /// The chip amounts the chips request offers (index 5: the custom amount's slot).
        /// </summary>
        private static readonly long[] ChipRequestAmounts = { 1000, 5000, 10000, 50000, 100000, 0 };

        /// <summary>
        /// The stakes (small blinds) the create-table panel offers.
        /// </summary>
        private static readonly long[] CreateTableStakes = { 5, 10, 25, 50, 100 };

        private static readonly string[] CardSuits = { "S", "D", "C", "H" };
        private const string CardRanks = "23456789TJQKA";

        #endregion

        #region Private Data Members

        private readonly List<Component> _built = new List<Component>();
        private readonly List<GameObject> _roots = new List<GameObject>();
        private Sprite _blank;
        private Sprite _defaultProfile;
        private Transform _prefabs;

        #endregion

        #region Build

        public void Build()
        {
            _blank = NewSprite("blank");
            _defaultProfile = NewSprite("defaultProfile");

            GameObject camera = Root("Main Camera");
            camera.AddComponent<Camera>();
            camera.tag = "MainCamera";

            Own(Root("SoundManager").AddComponent<SoundManager>());
            Own(Root("Utility").AddComponent<Utility>());
            PokerAPIManager api = Own(Root("PokerAPIManager").AddComponent<PokerAPIManager>());
            ImagePickerManager picker = Own(Root("ImagePickerManager").AddComponent<ImagePickerManager>());
            picker.imagePicker = Own(Add<Unimgpicker>(picker.transform, "Unimgpicker"));

            GameObject canvas = Root("Canvas");
            canvas.AddComponent<Canvas>();
            UIManager ui = Own(canvas.AddComponent<UIManager>());
            Transform c = canvas.transform;

            Panel<LoginPanel>(c, "LoginPanel", true);
            Panel<RegistrationPanel>(c, "RegistrationPanel", false);
            Panel<ForgotPasswordPanel>(c, "ForgotPasswordPanel", false);
            LobbyPanel lobby = Panel<LobbyPanel>(c, "LobbyPanel", false);
            Panel<CreateTablePanel>(lobby.transform, "createTablePanel", false);
            Panel<SngTournamentPanel>(lobby.transform, "sngTournamentPanel", false);
            lobby.loadingPanel = Panel<Loader>(lobby.transform, "loadingPanel", false);
            TexasGameManager table = Panel<TexasGameManager>(c, "TexasGamePanel", false);
            Panel<BetPanel>(table.transform, "betPanel", false);
            Panel<PreBetButtonsPanel>(table.transform, "preBetButtonsPanel", false);
            Panel<BuyinPanel>(table.transform, "buyInPanel", false);
            Panel<ChatPanel>(table.transform, "chatPanel", false);
            Panel<HistoryPanel>(table.transform, "historyPanel", false);
            Panel<ProfilePanel>(c, "ProfilePanel", false);
            Panel<UpdateProfilePanel>(c, "UpdateProfilePanel", false);
            Panel<ChangePasswordPanel>(c, "ChangePasswordPanel", false);
            Panel<InAppPanel>(c, "InAppPanel", false);
            TournamentWinnerPanel winners = Panel<TournamentWinnerPanel>(c, "TournamentWinnerPanel", false);

            BuildPrefabs(lobby, table, winners);

            // Each component's empty references, in creation order; new ones (seats, cards) join the end.
            for (int i = 0; i < _built.Count; i++)
            {
                Fill(_built[i]);
            }

            SetSceneValues(ui, api, lobby, table);
            WireEvents();

            // The views of UIManager start hidden; the login screen is the one panel shown.
            ui.loaderPanel.SetActive(false);
            ui.messagePanel.SetActive(false);
            ui.confirmationPanel.SetActive(false);

            foreach (GameObject root in _roots)
            {
                if (root.transform != _prefabs)
                {
                    root.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Prefabs live under an inactive holder: active themselves, so their clones are active, and
        /// outside every panel and list.
        /// </summary>
        private void BuildPrefabs(LobbyPanel lobby, TexasGameManager table, TournamentWinnerPanel winners)
        {
            _prefabs = Root("Prefabs").transform;

            TableRowObject row = Own(Add<TableRowObject>(_prefabs, "TableRow"));
            row.gameObject.AddComponent<Button>();
            lobby.tableRowPrefab = row;
            lobby.tablePrefab = Child(_prefabs, "Table");

            winners.tournamentWinnerPrefab = Own(Add<TournamentWinnerObj>(_prefabs, "TournamentWinner"));

            Text message = Add<Text>(_prefabs, "TableMessage");
            TableMessageTextObject messageObject = message.gameObject.AddComponent<TableMessageTextObject>();
            messageObject.txtMessage = message;
            table.txtTableMesagePrefab = message;

            table.cardPrefab = Add<Image>(_prefabs, "Card").gameObject;
            table.cardPrefab.GetComponent<Image>().sprite = _blank;
            table.imgBetBgPrefab = LabeledImage(_prefabs, "BetBg");
            table.imgLastActionPrefab = LabeledImage(_prefabs, "LastAction");
        }

        /// <summary>
        /// What the scene author types into the inspector: art, positions, amounts, start states.
        /// </summary>
        private void SetSceneValues(UIManager ui, PokerAPIManager api, LobbyPanel lobby, TexasGameManager table)
        {
            ui.spDefaultProfileImage = _defaultProfile;
            // The panels read their preview button's label in OnEnable, which finds no label on a
            // hidden button: the preview buttons are shown.
            ui.canPreviewUI = true;
            ui.ttt = new Texture2D(2, 2);
            ui.ttt.LoadImage(File.ReadAllBytes(Scenes.PlaceholderPngPath));
            // A Toggle made in the editor starts on; LoginPanel never sets remember-me from PlayerPrefs.
            ui.loginPanel.toggleRememberMe.isOn = true;

            // Faces a suit at a time, 2 up to the ace, as PokerCard reads them.
            List<Sprite>[] suits = { api.spadesCardsList, api.diamondsCardsList, api.clubsCardsList, api.heartsCardsList };
            for (int s = 0; s < suits.Length; s++)
            {
                suits[s].Clear();
                foreach (char rank in CardRanks)
                {
                    suits[s].Add(NewSprite(rank.ToString() + CardSuits[s]));
                }
            }
            api.cardBackSprite = NewSprite("back");

            foreach (PokerCard card in _built.OfType<PokerCard>())
            {
                card.imgCard.sprite = api.cardBackSprite;
            }

            lobby.imgPlayerProfile.sprite = _defaultProfile;
            ui.profilePanel.profilePhoto.sprite = _defaultProfile;
            ui.updateProfilePanel.imgPlayerProfile.sprite = _defaultProfile;
            foreach (PokerPlayer seat in _built.OfType<PokerPlayer>())
            {
                SetField(seat, "spDefaultProfileImage", _defaultProfile);
            }

            lobby.selectedGameTabColor = Color.white;
            lobby.deselectedGameTabColor = Color.gray;
            lobby.dropdownSeat.options = new List<Dropdown.OptionData>
            {
                new Dropdown.OptionData { text = "5 Seats" },
                new Dropdown.OptionData { text = "9 Seats" },
            };
            lobby.toggleNoLimit.isOn = true;
            lobby.regularTournamentObj.SetActive(false);

            lobby.createTablePanel.stakesList = new List<long>(CreateTableStakes);
            ui.inAppPanel.priceList = new List<long>(ChipRequestAmounts);
            foreach (Text price in ui.inAppPanel.txtPriceList)
            {
                price.text = "REQUEST";
            }

            foreach (string label in Labels)
            {
                string[] parts = label.Split(new[] { " = " }, StringSplitOptions.None);
                foreach (Component owner in Owners(parts[0]))
                {
                    ((Text)FieldOf(owner, Member(parts[0]))).text = parts[1];
                }
            }

            PlaceTable(table);
        }

        /// <summary>
        /// Seats round an ellipse, slot 0 at the bottom (the own seat after the table turns to it);
        /// dealer buttons, bets and side pots on the way to the middle.
        /// </summary>
        private void PlaceTable(TexasGameManager table)
        {
            for (int i = 0; i < 9; i++)
            {
                double angle = -Math.PI / 2 + i * 2 * Math.PI / 9;
                Vector3 Ring(float scale)
                {
                    return new Vector3((float)Math.Cos(angle) * 400f * scale, (float)Math.Sin(angle) * 220f * scale, 0f);
                }

                table.playerPositionsList[i].localPosition = table.OMAPlayerPositionsList[i].localPosition = Ring(1f);
                table.dealerPositionsList[i].localPosition = table.OMADealerPositionsList[i].localPosition = Ring(0.8f);
                table.playerBetAmountPositionsList[i].localPosition = table.OMAPlayerBetAmountPositionsList[i].localPosition = Ring(0.65f);
                table.playerSidePotAmountPositionList[i].localPosition = Ring(0.45f);

                table.playersList[i].transform.position = table.seatButtonsList[i].transform.position = table.playerPositionsList[i].position;
                table.OMAPlayersList[i].transform.position = table.OMASeatButtonsList[i].transform.position = table.OMAPlayerPositionsList[i].position;
                table.sidePotImageList[i].transform.position = table.playerSidePotAmountPositionList[i].position;
            }

            for (int i = 0; i < table.tableCardsList.Count; i++)
            {
                table.tableCardsList[i].transform.localPosition = new Vector3((i - 2) * 90f, 40f, 0f);
            }
            table.txtPotAmount.transform.parent.localPosition = new Vector3(0f, -60f, 0f);
            table.cardGeneratePosition.localPosition = new Vector3(0f, 200f, 0f);
            table.foldedCardsPosition.localPosition = new Vector3(0f, 200f, 0f);
        }

        #endregion

        #region Filling References

        /// <summary>
        /// Fills the empty serialized fields of one component: Sprites with the blank sprite, lists
        /// with new empty lists (or their elements, per Lists), strings and [Serializable] classes as
        /// Unity's serializer leaves them (empty, not null), a reference to one of the game's own
        /// components with the scene's one instance of it (PokerCard: a new card per field), any
        /// other Component or GameObject with a new child object under a holder of its own.
        /// </summary>
        private void Fill(Component owner)
        {
            string typeName = owner.GetType().Name;

            foreach (FieldInfo field in SerializedFields(owner.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(owner);

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (value == null)
                    {
                        value = Activator.CreateInstance(type);
                        field.SetValue(owner, value);
                    }
                    string spec = Lists.FirstOrDefault(l => l.StartsWith(typeName + "." + field.Name + " "));
                    if (spec != null && ((IList)value).Count == 0)
                    {
                        Type element = type.GetGenericArguments()[0];
                        int count = int.Parse(spec.Split(' ')[1]);
                        for (int i = 0; i < count; i++)
                        {
                            ((IList)value).Add(Make(element, owner, field.Name, field.Name + "[" + i + "]"));
                        }
                    }
                    continue;
                }

                if (!IsEmpty(value))
                {
                    continue;
                }

                if (type == typeof(Sprite))
                {
                    field.SetValue(owner, _blank);
                }
                else if (type == typeof(string) || type.IsArray || IsSerializableClass(type))
                {
                    field.SetValue(owner, NewSerialized(type, 0));
                }
                else if (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && (!IsGameType(type) || type == typeof(PokerCard))))
                {
                    field.SetValue(owner, Make(type, owner, field.Name, field.Name));
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    List<Component> found = _built.Where(b => type.IsInstanceOfType(b) && b.transform.parent != _prefabs).ToList();
                    if (found.Count == 1)
                    {
                        field.SetValue(owner, found[0]);
                    }
                    else
                    {
                        Debug.LogWarning("Scene: " + typeName + "." + field.Name + " has " + found.Count + " candidates");
                    }
                }
            }
        }

        /// <summary>
        /// A new object for a field of owner: a GameObject, or a child with a component of that
        /// type, under a holder object of its own (in the field's container if Layout names one).
        /// </summary>
        private object Make(Type type, Component owner, string fieldName, string name)
        {
            string key = owner.GetType().Name + "." + fieldName;
            Transform parent = owner.transform;
            string layout = Layout.FirstOrDefault(l => Type(l) == owner.GetType().Name && Fields(l).Contains(fieldName));
            if (layout != null)
            {
                // The container is made where its first member is, if it is not there yet.
                string containerName = Member(layout);
                if (IsEmpty(FieldOf(owner, containerName)))
                {
                    SetField(owner, containerName, Make(typeof(GameObject), owner, containerName, containerName));
                }
                parent = ((GameObject)FieldOf(owner, containerName)).transform;
            }

            GameObject holder = Child(parent, name + "Holder");
            if (BadgeHolders.Contains(key))
            {
                holder.AddComponent<Image>().sprite = _blank;
            }

            GameObject go = Child(holder.transform, name);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }

            Component component = go.AddComponent(type);
            if (component is Image)
            {
                ((Image)component).sprite = _blank;
                if (LabeledImages.Contains(key))
                {
                    Add<Text>(go.transform, name);
                }
            }
            else if (component is Button)
            {
                Decorate((Button)component, name);
                if (AnimatedButtons.Contains(key))
                {
                    Child(go.transform, "seatAnimation").AddComponent<Animator>();
                }
            }
            else if (component is InputField)
            {
                InputField input = (InputField)component;
                if (input.textComponent == null)
                {
                    input.textComponent = Add<Text>(go.transform, "Text");
                }
            }

            if (IsGameType(type))
            {
                Own(component);
            }
            return component;
        }

        /// <summary>
        /// What Unity's serializer leaves in an unset field of a scene object: an empty string, an
        /// empty list, or an instance of a [Serializable] class with its own fields so filled.
        /// </summary>
        private static object NewSerialized(Type type, int depth)
        {
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (!IsSerializableClass(type) || depth > 7)
            {
                return null;
            }

            object instance = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in SerializedFields(type))
            {
                if (field.GetValue(instance) == null)
                {
                    field.SetValue(instance, NewSerialized(field.FieldType, depth + 1));
                }
            }
            return instance;
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
                && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false)
                && type.Namespace != "System" && (type.Namespace == null || !type.Namespace.StartsWith("System."));
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
            {
                chain.Insert(0, t);
            }

            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        yield return field;
                    }
                }
            }
        }

        #endregion

        #region Wiring Events

        /// <summary>
        /// Toggle groups first (a group turns the others off before the toggle's own handlers run,
        /// as Unity's ToggleGroup does), then each control to its handler.
        /// </summary>
        private void WireEvents()
        {
            foreach (string group in ToggleGroups)
            {
                foreach (Component owner in Owners(group))
                {
                    List<Toggle> toggles = Fields(group).Select(f => (Toggle)FieldOf(owner, f)).ToList();
                    foreach (Toggle toggle in toggles)
                    {
                        Toggle self = toggle;
                        self.onValueChanged.AddListener(on =>
                        {
                            if (on)
                            {
                                foreach (Toggle other in toggles.Where(t => t != self && t.isOn))
                                {
                                    other.isOn = false;
                                }
                            }
                        });
                    }
                }
            }

            foreach (string wire in Wiring)
            {
                string[] parts = wire.Split(new[] { " -> " }, StringSplitOptions.None);
                string[] call = parts[1].Split(' ');
                foreach (Component owner in Owners(parts[0]))
                {
                    string controlName = Member(parts[0]);
                    FieldInfo field = owner.GetType().GetField(controlName);
                    object control = field != null ? field.GetValue(owner) : Make(typeof(Button), owner, controlName, controlName);

                    if (control is IList)
                    {
                        IList list = (IList)control;
                        for (int i = 0; i < list.Count; i++)
                        {
                            Listen(list[i], Handler(owner, call[0], call.Length > 1 ? call[1].Replace("#", i.ToString()) : null));
                        }
                    }
                    else
                    {
                        Listen(control, Handler(owner, call[0], call.Length > 1 ? call[1] : null));
                    }
                }
            }

            // The row prefab's own button: its clones call their own row.
            TableRowObject row = _built.OfType<TableRowObject>().First();
            Listen(row.GetComponent<Button>(), Handler(row, "OnTableRowSelect", null));
        }

        private static void Listen(object control, Action handler)
        {
            if (control is Button)
            {
                ((Button)control).onClick.AddListener(() => handler());
            }
            else if (control is Toggle)
            {
                ((Toggle)control).onValueChanged.AddListener(value => handler());
            }
            else if (control is Slider)
            {
                ((Slider)control).onValueChanged.AddListener(value => handler());
            }
            else if (control is Dropdown)
            {
                ((Dropdown)control).onValueChanged.AddListener(value => handler());
            }
            else if (control is InputField)
            {
                ((InputField)control).onEndEdit.AddListener(value => handler());
            }
            else
            {
                throw new InvalidOperationException("Not a UI control: " + control);
            }
        }

        /// <summary>
        /// A call of target.method(arg), the argument converted to the parameter's type. A method
        /// the type lacks is looked up among MyExtension's (Close, Open).
        /// </summary>
        private static Action Handler(Component target, string method, string arg)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            object[] args;
            object instance = target;
            if (info == null)
            {
                info = typeof(MyExtension).GetMethod(method, BindingFlags.Static | BindingFlags.Public);
                if (info == null)
                {
                    throw new MissingMethodException(target.GetType().Name, method);
                }
                instance = null;
                args = new object[] { target };
            }
            else
            {
                ParameterInfo[] parameters = info.GetParameters();
                args = parameters.Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                if (arg != null)
                {
                    args[0] = Convert.ChangeType(arg, parameters[0].ParameterType);
                }
            }

            return () =>
            {
                try
                {
                    info.Invoke(instance, args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            };
        }

        #endregion

        #region Helpers

        private GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            _roots.Add(go);
            return go;
        }

        /// <summary>
        /// A new object under parent. Parenting comes before any component, so nothing wakes
        /// before the scene is complete.
        /// </summary>
        private static GameObject Child(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        private static T Add<T>(Transform parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        private T Panel<T>(Transform parent, string name, bool active) where T : MonoBehaviour
        {
            T panel = Own(Add<T>(parent, name));
            panel.gameObject.SetActive(active);
            return panel;
        }

        private T Own<T>(T component) where T : Component
        {
            _built.Add(component);
            return component;
        }

        private Image LabeledImage(Transform parent, string name)
        {
            Image image = Add<Image>(parent, name);
            image.sprite = _blank;
            Add<Text>(image.transform, name);
            return image;
        }

        /// <summary>
        /// A button has its Image (button.image) and a Text label child, as the editor makes them.
        /// </summary>
        private void Decorate(Button button, string name)
        {
            Image image = button.gameObject.AddComponent<Image>();
            image.sprite = _blank;
            button.image = image;
            Add<Text>(button.transform, "Text").text = name.StartsWith("btn") ? name.Substring(3) : name;
        }

        private static Sprite NewSprite(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        private static bool IsGameType(Type type)
        {
            return type.Assembly == typeof(UIManager).Assembly;
        }

        private static bool IsEmpty(object value)
        {
            return value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null);
        }

        /// <summary>The scene's components of the type that a table row names.</summary>
        private IEnumerable<Component> Owners(string spec)
        {
            string typeName = Type(spec);
            return _built.Where(b => b.GetType().Name == typeName).ToList();
        }

        private static string Type(string spec)
        {
            return spec.Split('.', ':')[0].Trim();
        }

        private static string Member(string spec)
        {
            return spec.Split(':')[0].Split('.')[1].Trim();
        }

        private static string[] Fields(string spec)
        {
            return spec.Split(':')[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static object FieldOf(Component owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void SetField(Component owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
        }

        #endregion
    }
}
