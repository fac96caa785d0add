/*
 * Plays cash and listed tables through the Game harness. It enters a listed room as a watcher and
 * takes a seat through the buy-in panel. It plays a full hand in Texas and Omaha from deal to
 * payout and into the next hand, and checks pre-bets, chat, tips and the rebuy toggle. It then
 * checks the betting and seating rules the table keeps. Table and Bet read the live panels from
 * UIManager.Instance on every access. Raise pushes the other seat's moves through Emit, and
 * CaptureLog catches what the game logs by swapping Console.Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The table: opening and seating, a hand in Texas and Omaha, pre-bets, chat,
    /// tips and the rebuy toggle; then the rules the table rests on.
    /// </summary>
    public class TableTests
    {
        private static TexasGameManager Table
        {
            // This is read on each access rather than stored, so it always refers to the current
            // UIManager's panel.
            get { return UIManager.Instance.texasGamePanel; }
        }

        private static BetPanel Bet
        {
            get { return Table.betPanel; }
        }

        #region Play

        [Fact]
        public void TableFromTheListReplaysTheHandInProgressAndSeatsThePlayerWithTheBuyinPanel()
        {
            using (Game game = new Game())
            {
                game.Login();
                EnterListedRoom(game, "OnOmahaGameButtonTap");
                // A watcher of an Omaha room sees all nine Omaha seat buttons and has no own seat.
                Assert.Equal(9, Table.OMASeatButtonsList.Count(b => b.gameObject.activeSelf));
                Assert.Null(Table.GetOwnPlayer());

                // Two seated players let a hand begin, and Game ID : 1 marks the first hand.
                game.Run("seat bob 1000", "seat carol 1000");
                game.TickUntil(() => Table.txtGameId.text == "Game ID : 1");
                PokerPlayer bob = Table.OMAPlayersList[0], carol = Table.OMAPlayersList[1];

                // Back in after the blinds: the bets and the turn come from the server's history.
                game.LeaveTable();
                EnterListedRoom(game, "OnOmahaGameButtonTap");
                // Entering again replays the server's history: blinds of 10 and 5 are posted, and
                // stacks of 1000 drop to 990 and 995.
                Assert.Equal(new long[] { 10, 5 }, new[] { bob.BetAmount, carol.BetAmount });
                Assert.Equal(new long[] { 990, 995 }, new[] { bob.BuyInAmount, carol.BuyInAmount });
                Assert.True(carol.imgTurnAnimation.transform.parent.gameObject.activeSelf);
                // Two taken seats leave 7 of the 9 buttons shown.
                Assert.Equal(7, Table.OMASeatButtonsList.Count(b => b.gameObject.activeSelf));

                // Back in on the flop: the board and the pot.
                game.TickUntil(() => Table.tableCardsList[2].gameObject.activeSelf);
                game.LeaveTable();
                EnterListedRoom(game, "OnOmahaGameButtonTap");
                Assert.All(Table.tableCardsList.Take(3), c => Assert.False(string.IsNullOrEmpty(c.currentCard)));
                // The pot text shows the server's 20.
                Assert.Equal("20", Table.txtPotAmount.text);

                game.Run("tap TexasGameManager.OnSeatButtonTap 3");
                BuyinPanel buyin = Table.buyInPanel;
                // The panel offers a minimum of 50 and a maximum of 100,000, and the slider starts
                // at the midpoint, (50 + 100000) / 2 = 50025.
                Assert.Equal(new[] { "MIN\n50", "MAX\n100,000" }, new[] { buyin.txtMinBuyin.text, buyin.txtMaxBuyin.text });
                Assert.Equal(50025f, buyin.buyinSlider.value);
                // Two plus taps and one minus tap move the slider one step in all: 50025 becomes
                // 50035, so a step is 10.
                game.Run("tap BuyinPanel.btnPlus", "tap BuyinPanel.btnPlus", "tap BuyinPanel.btnMinus");
                Assert.Equal("50,035", buyin.txtSliderSelectedChips.text);
                game.Run("tap BuyinPanel.btnSelectBuyin");
                game.TickUntil(() => Table.GetOwnPlayer() != null);

                PokerPlayer own = Table.GetOwnPlayer();
                // Tapping seat 3 places the player in OMAPlayersList[3].
                Assert.Same(Table.OMAPlayersList[3], own);
                Assert.Equal(50035, own.BuyInAmount);
                // The buy-in leaves 100000 - 50035 in the balance, and once seated every seat
                // button is hidden.
                Assert.Equal(100000 - 50035, Constants.Player.PlayerInfo.chips);
                Assert.Equal(0, Table.OMASeatButtonsList.Count(b => b.gameObject.activeSelf));

                // Dealt in from the next hand.
                game.TickUntil(() => !string.IsNullOrEmpty(own.ownPlayerCard4.currentCard), 20f);
            }
        }

        [Fact]
        public void HandIsDealtBetPlayedOutPaidAndFollowedByTheNextInTexasAndOmaha()
        {
            foreach (bool omaha in new[] { false, true })
            {
                using (Game game = new Game())
                {
                    // Texas is submitted after a look at the Omaha room list.
                    PokerPlayer own = game.SitAtCashTable(500, omaha ? "tap LobbyPanel.btnOmahaGameType" : "tap LobbyPanel.OnOmahaGameButtonTap");
                    PokerPlayer bob = game.SeatBob();
                    PokerCard[] ownCards = { own.ownPlayerCard1, own.ownPlayerCard2, own.ownPlayerCard3, own.ownPlayerCard4 };
                    // Omaha deals four hole cards and Texas two, and only that many are compared.
                    int dealt = omaha ? 4 : 2;

                    // Own seat is dealer and big blind; bob posts the small blind and calls.
                    game.TickUntil(() => Bet.gameObject.activeSelf && own.imgStrengthMeter.fillAmount > 0);
                    // The shown cards match the server's cards, in order.
                    Assert.Equal(own.playerInfo.cards.Take(dealt), ownCards.Take(dealt).Select(c => c.currentCard));
                    // The other seat's cards show face down: visible, but with no card value.
                    Assert.True(bob.otherPlayerCard1.gameObject.activeSelf && string.IsNullOrEmpty(bob.otherPlayerCard1.currentCard));
                    Assert.Equal(new long[] { 10, 10, 490 }, new[] { own.BetAmount, bob.BetAmount, own.BuyInAmount });
                    Assert.True(own.imgDealer.gameObject.activeSelf && !bob.imgDealer.gameObject.activeSelf);
                    Assert.True(Bet.btnCheck.gameObject.activeSelf && !Bet.btnCall.gameObject.activeSelf);
                    Assert.True(own.ownPlayerObjects.activeSelf && !own.otherPlayerObjects.activeSelf && bob.otherPlayerObjects.activeSelf);
                    // The own bet moved to the pot adds to it.
                    own.MoveBetAmountToPot();
                    game.Tick(0.5f);
                    Assert.Equal(10, Table.PotAmount);

                    // Two plus taps take the raise to a bet of 35, and btnRaise sends it.
                    game.Run("tap BetPanel.raiseSliderPlusButton", "tap BetPanel.raiseSliderPlusButton", "tap BetPanel.btnRaise");
                    game.TickUntil(() => own.BetAmount == 35);
                    // Both seats put in 35, so the flop arrives with a pot of 70.
                    game.TickUntil(() => Table.tableCardsList[2].gameObject.activeSelf && Table.PotAmount == 70);
                    // Checks on the flop, turn and river finish the hand.
                    for (int street = 0; street < 3; street++)
                    {
                        game.TickUntil(() => Bet.gameObject.activeSelf);
                        game.Run("tap BetPanel.btnCheck");
                    }

                    // The stacks add back up to 500 + 1000 = 1500 only once the 70 is paid out.
                    game.TickUntil(() => own.BuyInAmount + bob.BuyInAmount == 1500);
                    // The player wins with 465 + 70 = 535, or the other seat with 965 + 70 = 1035.
                    PokerPlayer winner = own.BuyInAmount == 535 ? own : bob;
                    Assert.Equal(winner == own ? 535 : 1035, winner.BuyInAmount);
                    Assert.True(winner.txtWinnerHandRank.transform.parent.gameObject.activeSelf);
                    Assert.NotEmpty(winner.txtWinnerHandRank.text);
                    Assert.Contains(winner.playerInfo.playerName + "</color> won 70 chips with", Table.historyPanel.txtHistory.text);

                    // The next hand: own seat posts the small blind and calls, then folds.
                    game.TickUntil(() => Table.txtGameId.text == "Game ID : 2" && Bet.gameObject.activeSelf);
                    // In the second hand the dealer moves to the other seat, and the player's
                    // small blind of 5 needs 5 more to call the 10.
                    Assert.Equal("5", Bet.txtCallAmount.text);
                    Assert.True(bob.imgDealer.gameObject.activeSelf && !own.imgDealer.gameObject.activeSelf);
                    game.Run("tap BetPanel.btnCall");
                    game.TickUntil(() => own.BetAmount == 10);
                    game.TickUntil(() => Bet.gameObject.activeSelf);
                    game.Run("tap BetPanel.btnFold");
                    // The fold shows both as the fold image and as the status.
                    game.TickUntil(() => own.imgFold.gameObject.activeSelf && own.status == PlayerStatus.Fold);
                }
            }
        }

        [Fact]
        public void PreBetChosenBeforeTheTurnIsSentWhenTheTurnComes()
        {
            using (Game game = new Game())
            {
                PokerPlayer own = game.SitAtCashTable(500);
                game.SeatBob();

                // The pre-bet panel is shown while it is not yet the player's turn.
                game.TickUntil(() => Table.preBetButtonsPanel.gameObject.activeSelf);
                game.Run("set PreBetButtonsPanel.toggleCheck on");
                game.TickUntil(() => Table.CurrentRound == PokerGameRound.Flop && Table.preBetButtonsPanel.gameObject.activeSelf);
                game.Run("set PreBetButtonsPanel.toggleFold on");
                // The fold chosen on the flop is applied when the turn comes, so the bet panel
                // never opens. The earlier check was sent and logged.
                game.TickUntil(() => own.status == PlayerStatus.Fold);
                Assert.False(Bet.gameObject.activeSelf);
                Assert.Contains("demo_user</color> checked.", Table.historyPanel.txtHistory.text);
            }
        }

        [Fact]
        public void ChatMessageShowsInTheHistoryAndTheSendersBubbleAndEmptySendsNothing()
        {
            using (Game game = new Game())
            {
                PokerPlayer own = game.SitAtCashTable(500);
                // The type command with no text submits an empty message, which adds nothing to
                // the history.
                game.Run("tap TexasGameManager.btnMessage", "type ChatPanel.inputFieldChat", "wait 0.3");
                Assert.Equal(string.Empty, Table.chatPanel.txtChatHistory.text);

                game.Run("type ChatPanel.inputFieldChat hello table");
                game.TickUntil(() => Table.chatPanel.txtChatHistory.text.Length > 0);
                // The history line names the sender and wraps the text in a red colour tag with a
                // newline. The sender's bubble shows the bare text, and the input is cleared.
                Assert.Equal("demo_user : <color=red>hello table</color>\n", Table.chatPanel.txtChatHistory.text);
                Assert.Equal("hello table", own.txtChatMessage.text);
                Assert.Equal(string.Empty, Table.chatPanel.inputFieldChat.text);
            }
        }

        [Fact]
        public void TipTakesTheSmallBlindFromTheChipsUntilTooFewAreLeft()
        {
            using (Game game = new Game())
            {
                game.Login();
                // Setting chips to 505 and then sitting with 500 leaves 5 in the balance.
                game.SetChips(505);
                game.SitAtCashTable(500);
                Assert.Equal("Total Chips\n5", Table.txtTotalChips.text);

                game.Run("tap TexasGameManager.btnTip");
                // The test waits for the tip button to become interactable again before reading
                // the balance.
                game.TickUntil(() => Table.btnTip.interactable);
                // The tip took the small blind of 5, leaving 0.
                Assert.Equal("Total Chips\n0", Table.txtTotalChips.text);
                Assert.Null(game.Message);

                game.Run("tap TexasGameManager.btnTip");
                Assert.Equal("You do not have enough chips.", game.Message);
            }
        }

        [Fact]
        public void RebuyToggleSendsTheLastBuyinAndZero()
        {
            using (Game game = new Game())
            {
                game.Login();
                EnterListedRoom(game, "OnTexasGameButtonTap");
                // The player takes seat 0 with a buy-in of 400 chosen on the slider.
                game.Run("tap TexasGameManager.OnSeatButtonTap 0", "set BuyinPanel.buyinSlider 400", "tap BuyinPanel.btnSelectBuyin");
                game.TickUntil(() => Table.GetOwnPlayer() != null && Table.btnRebuy.interactable);

                // Both toggles run inside CaptureLog, with waits so that each answer is logged
                // before stderr is restored.
                string log = CaptureLog(() => game.Run("set TexasGameManager.btnRebuy on", "wait 0.2", "set TexasGameManager.btnRebuy off", "wait 0.2"));
                Assert.Contains("\"autoBuyin\":400,", log);
                Assert.Contains("\"autoBuyin\":0,", log);
                // Splitting gives one more piece than there are matches, so two answers make
                // Length - 1 equal 2.
                Assert.Equal(2, log.Split("Auto buy-in updated.").Length - 1);
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void AmountToCallIsTheRoundsHighestBetLessOwnAndAtMostTheStack()
        {
            using (Game game = new Game())
            {
                // Bets of a hand left at another table count nowhere else.
                game.SitAtCashTable(1000, "set LobbyPanel.dropdownStake 1");
                game.SeatBob();
                // Game ID : 1 shows a hand began at the first table before the player left it.
                game.TickUntil(() => Table.txtGameId.text == "Game ID : 1");
                game.LeaveTable();

                PokerPlayer own = game.SitAtCashTable(500, "set LobbyPanel.dropdownStake 0");
                game.SeatBob();
                game.TickUntil(() => Table.preBetButtonsPanel.gameObject.activeSelf);
                game.Run("set PreBetButtonsPanel.toggleCheck on");

                // Bob raises to 100 before the own turn: 100 - 10 to call; a chosen check is not sent.
                Raise(game, 95, 900);
                Assert.True(Bet.gameObject.activeSelf);
                Assert.Equal("90", Bet.txtCallAmount.text);
                Assert.True(Bet.btnCall.gameObject.activeSelf && Bet.btnCall.interactable && !Bet.btnCheck.gameObject.activeSelf);
                // The slider runs from 95 up to the whole 490 stack.
                Assert.Equal(new[] { 95f, 490f }, new[] { Bet.sliderRaise.minValue, Bet.sliderRaise.maxValue });

                // To 2,000, past the own 490: all in, no slider and no call.
                Raise(game, 1900, 0);
                Assert.Equal(new[] { "ALLIN", string.Empty }, new[] { Bet.txtRaiseButton.text, Bet.txtCallAmount.text });
                Assert.False(Bet.sliderRaise.transform.parent.gameObject.activeSelf);
                Assert.False(Bet.btnCall.interactable);
                // The stack is still 490.
                Assert.Equal(490, own.BuyInAmount);
            }
        }

        [Fact]
        public void LimitGameCapsTheRaiseAtFourBlindsOverTheCallAndAtTheStack()
        {
            using (Game game = new Game())
            {
                // The limit toggle and stake 1 give a limit table, with 200 bought in.
                game.SitAtCashTable(200, "set LobbyPanel.toggleLimit on", "set LobbyPanel.dropdownStake 1");
                game.SeatBob();
                game.TickUntil(() => Bet.gameObject.activeSelf);
                // With nothing to call, the raise cap is 40, four times 10, while the raise text
                // starts at 10.
                Assert.Equal(new[] { "40", "10" }, new[] { Bet.txtSlider5.text, Bet.txtRaiseSlider.text });
                game.Run("set BetPanel.sliderRaise 500");
                // Setting the slider to 500 clamps it to the cap of 40.
                Assert.Equal(40f, Bet.sliderRaise.value);

                Raise(game, 30, 950);
                // 30 to call lifts the cap to 30 + 40 = 70.
                Assert.Equal(new[] { "30", "70" }, new[] { Bet.txtCallAmount.text, Bet.txtSlider5.text });

                // To 170: 150 to call, and 190 would pass the own 180.
                Raise(game, 120, 830);
                // 150 to call would put the cap at 190, so it is held at the player's remaining
                // 180.
                Assert.Equal(new[] { "150", "180" }, new[] { Bet.txtCallAmount.text, Bet.txtSlider5.text });
            }
        }

        [Fact]
        public void OwnSeatTurnsToTheFirstSlotAndTheOthersFollowInTexasAndOmaha()
        {
            using (Game game = new Game())
            {
                game.Login();
                foreach (bool omaha in new[] { false, true })
                {
                    EnterListedRoom(game, omaha ? "OnOmahaGameButtonTap" : "OnTexasGameButtonTap");
                    game.Run("tap TexasGameManager.OnSeatButtonTap 3", "tap BuyinPanel.btnSelectBuyin");
                    game.TickUntil(() => Table.GetOwnPlayer() != null);

                    List<PokerPlayer> seats = omaha ? Table.OMAPlayersList : Table.playersList;
                    List<Transform> slots = omaha ? Table.OMAPlayerPositionsList : Table.playerPositionsList;
                    List<Button> buttons = omaha ? Table.OMASeatButtonsList : Table.seatButtonsList;
                    foreach (int[] seatSlot in new[] { new[] { 3, 0 }, new[] { 5, 2 }, new[] { 0, 6 }, new[] { 2, 8 } })
                    {
                        // Seats rotate so that own seat 3 sits in slot 0, and the others keep
                        // their order: seat 5 goes to slot 2, seat 0 to 6 and seat 2 to 8, that is
                        // (seat - 3 + 9) % 9.
                        Assert.Equal(slots[seatSlot[1]].position, seats[seatSlot[0]].transform.position);
                        // Seat buttons move along with their seats.
                        Assert.Equal(slots[seatSlot[1]].position, buttons[seatSlot[0]].transform.position);
                    }

                    game.LeaveTable();
                    // After leaving, seat 3 returns to its own slot.
                    Assert.Equal(slots[3].position, seats[3].transform.position);
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>Lists the rooms with the lobby's tab and enters the first, watching.</summary>
        private static void EnterListedRoom(Game game, string tab)
        {
            LobbyPanel lobby = UIManager.Instance.lobbyPanel;
            game.Run("tap LobbyPanel." + tab);
            // The wait lasts until the first row carries a room id, so the tap selects a loaded
            // room.
            game.TickUntil(() => lobby.tableObjectList.Count > 0 && !string.IsNullOrEmpty(lobby.tableObjectList[0].tableProperties.id));
            game.Run("tap TableRowObject[0].OnTableRowSelect");
            // Entry is complete once any Texas or Omaha seat button is shown, which is the
            // watcher's view.
            game.TickUntil(() => Table.seatButtonsList.Concat(Table.OMASeatButtonsList).Any(b => b.gameObject.activeInHierarchy));
        }

        /// <summary>The server tells the table that bob put chips in, then that the turn is the player's.</summary>
        private static void Raise(Game game, long chips, long stack)
        {
            // The other seat's id comes from playersList[1] in the Texas list.
            string bob = Table.playersList[1].playerId;
            // The PlayerAction carries betAmount chips and playerBuyIn as the other seat's
            // remaining stack. NextTurnPlayer then names the own id, so the bet panel opens on the
            // new amount.
            game.Emit("PlayerAction", "{\"action\":{\"playerId\":\"" + bob + "\",\"betAmount\":" + chips +
                ",\"action\":3,\"hasRaised\":true,\"gameRound\":\"Preflop\"},\"playerBuyIn\":" + stack + "}");
            game.Emit("NextTurnPlayer", "{\"nextTurnPlayerId\":\"" + Constants.Player.PlayerInfo.id + "\"}");
        }

        /// <summary>What the game logs (Debug, on stderr) while the action runs.</summary>
        private static string CaptureLog(Action action)
        {
            // Console.Error is swapped for a StringWriter and restored in finally, so a failing
            // action never leaves stderr redirected.
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
            }
            return log.ToString();
        }

        #endregion
    }
}
