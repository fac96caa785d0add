/*
 * Drives the lobby through the scripted Game harness and asserts on what the screens and the
 * server show. Each test logs in, then issues "tap", "type" and "set" commands through game.Run
 * against named panel members. Server answers come back only as the engine loop advances, so each
 * test ticks or waits before asserting. The helpers read the visible room rows, ask the server for
 * a room through the game's own request, and join the sit-and-go amounts into one string.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The lobby: the lobby's own values, the cash game form, the room list
    /// with its filters, creating a table and the sit-and-go lobby.
    /// </summary>
    public class LobbyTests
    {
        [Fact]
        public void LobbyShowsThePlayerAndTheStakesSorted()
        {
            // Disposing the Game at the end of the using block lets the next test start from a
            // fresh login.
            using (Game game = new Game())
            {
                game.Login();
                LobbyPanel lobby = game.UI.lobbyPanel;
                Assert.Equal("demo_user", lobby.txtPlayerName.text);
                Assert.Equal("100,000", lobby.txtTotalChips.text);
                // The server sends the stakes out of order.
                Assert.Equal(new[] { "5/10", "10/20", "25/50", "50/100" }, lobby.dropdownStake.options.Select(o => o.text));
                // The cash form starts on the first sorted stake, 5/10, whose bounds are 50 and
                // 500.
                Assert.Equal("(50)|(500)", lobby.txtMinBuyinAmount.text + "|" + lobby.txtMaxBuyinAmount.text);

                // Index 3 is 50/100 in the sorted list, so the bounds scale to 500 and 5,000, ten
                // times the 5/10 ones.
                game.Run("set LobbyPanel.dropdownStake 3");
                Assert.Equal("(500)|(5,000)", lobby.txtMinBuyinAmount.text + "|" + lobby.txtMaxBuyinAmount.text);
            }
        }

        [Fact]
        public void CashGameRefusesBadBuyinsAndSeatsAtATableOfTheChoices()
        {
            using (Game game = new Game())
            {
                game.Login();
                LobbyPanel lobby = game.UI.lobbyPanel;
                // Each pair is a typed buy-in and the message it must leave on the lobby. 49 is
                // under the 5/10 minimum of 50. 501 is over the maximum of 500. 100001 is above
                // both the maximum and the 100,000 chips, and it gets the chips message.
                string[][] refused =
                {
                    new[] { "", "Enter buyin amount first." },
                    new[] { "49", "Insufficient chips to play in this room." },
                    new[] { "abc", "Enter buyin amount first." },
                    new[] { "501", "Buyin amount is more than the maximum." },
                    new[] { "100001", "Insufficient chips to play in this room." },
                };
                foreach (string[] buyin in refused)
                {
                    game.Run("type LobbyPanel.inputFieldBuyin " + buyin[0], "tap LobbyPanel.OnSubmitButtonTap");
                    Assert.Equal(buyin[1], lobby.txtMessage.text);
                    Assert.True(lobby.gameObject.activeSelf);
                }
                // None of the refused submits took chips.
                Assert.Equal(100000, Constants.Player.PlayerInfo.chips);

                // Omaha, limit, 9 seats, 10/20, the max buy-in (100 x 10).
                game.Run("tap LobbyPanel.OnGameTypeButtonTap", "set LobbyPanel.toggleLimit on", "set LobbyPanel.dropdownSeat 1",
                    "set LobbyPanel.dropdownStake 1", "set LobbyPanel.toggleMaxBuyin on", "tap LobbyPanel.OnSubmitButtonTap");
                TexasGameManager table = game.UI.texasGamePanel;
                // The table panel opens before the server has assigned a table id, so the wait
                // needs both.
                game.TickUntil(() => table.gameObject.activeSelf && !string.IsNullOrEmpty(Constants.Poker.TableId));
                Assert.False(lobby.gameObject.activeSelf);
                Assert.True(table.oma.activeSelf);
                // 100,000 minus the 1,000 max buy-in at 10/20 leaves 99,000.
                Assert.Equal(99000, Constants.Player.PlayerInfo.chips);

                // The room is read back from the server, so the blinds, 9 seats and limit flag are
                // checked as the server stored them, not as the form showed them.
                PokerTable room = RoomInfo(game, Constants.Poker.TableId);
                Assert.Equal("10/20 9 True", room.smallBlind + "/" + room.bigBlind + " " + room.maxPlayers + " " + room.isLimitGame);
                Assert.Equal(new[] { "player1" }, room.joinedPlayer);
            }
        }

        [Fact]
        public void RoomListListsByTypeAndSpeedAndAPickedRowEntersThatRoom()
        {
            using (Game game = new Game())
            {
                game.Login();
                // With no row picked, the Enter button only raises the shared message.
                game.Run("tap LobbyPanel.OnEnterButtonTap");
                Assert.Equal("Select table first", game.Message);

                game.Run("tap UIManager.OnMessageOkButtonTap", "tap LobbyPanel.OnOmahaGameButtonTap");
                // Each pair of game-type and speed taps leaves one room shown. The rows read "id
                // name blinds seated/seats buy-in", where the buy-in is the stake's minimum.
                Assert.Equal(new[] { "1004 Omaha Regular 5/10 0/9 50" }, ListedRows(game));
                game.Run("tap LobbyPanel.OnFastGameTabButtonTap");
                Assert.Equal(new[] { "1005 Omaha Fast 10/20 0/5 100" }, ListedRows(game));
                game.Run("tap LobbyPanel.OnTexasGameButtonTap");
                Assert.Equal(new[] { "1003 Texas Fast 25/50 0/5 250" }, ListedRows(game));

                // Table 1003 needs 250, so 200 chips are refused and no table panel opens.
                game.SetChips(200);
                game.Run("tap TableRowObject.OnTableRowSelect");
                Assert.Equal("You do not have enough chips to play in this table.", game.Message);
                Assert.False(game.UI.texasGamePanel.gameObject.activeSelf);

                // The refused pick does not steer the cash game form: it seats at a table of its stakes.
                game.SetChips(100000);
                // The form is still on its default stake, 5/10, so 300 lies within 50 to 500.
                game.Run("tap UIManager.OnMessageOkButtonTap", "type LobbyPanel.inputFieldBuyin 300", "tap LobbyPanel.OnSubmitButtonTap");
                game.TickUntil(() => !string.IsNullOrEmpty(Constants.Poker.TableId));
                // Being seated elsewhere shows the earlier refused row did not carry over into
                // this join.
                Assert.NotEqual("room3", Constants.Poker.TableId);
                Assert.Contains("player1", RoomInfo(game, Constants.Poker.TableId).joinedPlayer);
                game.LeaveTable();

                game.Run("tap TableRowObject.OnTableRowSelect");
                // Half a second of ticks lets the join answer reach the table panel before its id
                // text is read.
                game.Tick(0.5f);
                Assert.Equal("Table ID : 1003", game.UI.texasGamePanel.txtTableId.text);
                // The server has the player at that very table.
                Assert.Contains("at table 1003", game.Server.SeatOpponent("bob", 1000));
            }
        }

        [Fact]
        public void HideFullAndHideEmptyFilterTheRoomsAlsoWhenSetBeforeTheList()
        {
            using (Game game = new Game())
            {
                game.Login();
                game.Run("tap LobbyPanel.OnTexasGameButtonTap");
                // Table 1001 maps to server room "room1", the id awaited after picking its row.
                Assert.Equal(new[] { "1001 Texas Regular 5/10 0/9 50" }, ListedRows(game));
                game.Run("tap TableRowObject.OnTableRowSelect");
                game.TickUntil(() => Constants.Poker.TableId == "room1");
                // Nine opponents fill the 9-seat room, so after leaving it the row reads 9/9.
                for (int i = 0; i < 9; i++)
                {
                    game.Server.SeatOpponent("o" + i, 1000);
                }
                game.LeaveTable();
                game.Run("tap LobbyPanel.OnCreateTableButtonTap", "type CreateTablePanel.inputFieldTableName Quick",
                    "tap CreateTablePanel.OnCreateButtonTap");
                string full = "1001 Texas Regular 5/10 9/9 50", empty = "1006 Quick 5/10 0/9 50";
                // The created table joins the Texas regular list with no one seated, which gives a
                // full row and an empty row for the filters.
                Assert.Equal(new[] { full, empty }, ListedRows(game));

                // Hide-full drops the 9/9 row.
                game.Run("set LobbyPanel.toggleHideFullTable on");
                Assert.Equal(new[] { empty }, ListedRows(game));
                // Both on: hide-empty wins.
                game.Run("set LobbyPanel.toggleHideEmptyTable on");
                Assert.Equal(new[] { full }, ListedRows(game));

                // A fresh list under a filter: the rows come before their details.
                game.Run("set LobbyPanel.toggleHideFullTable off", "tap LobbyPanel.OnRegualarGameTabButtonTap");
                Assert.Equal(new[] { full }, ListedRows(game));
                // Tapping the tab again asks the server for a fresh list. A filter that was
                // already on must still apply when the rows arrive, in either direction.
                game.Run("set LobbyPanel.toggleHideEmptyTable off", "set LobbyPanel.toggleHideFullTable on",
                    "tap LobbyPanel.OnRegualarGameTabButtonTap");
                Assert.Equal(new[] { empty }, ListedRows(game));
            }
        }

        [Fact]
        public void CreateTableRefusesAnEmptyNameAndListsTheNewTable()
        {
            using (Game game = new Game())
            {
                game.Login();
                game.Run("tap LobbyPanel.OnFastGameTabButtonTap", "tap LobbyPanel.OnCreateTableButtonTap",
                    "tap CreateTablePanel.OnCreateButtonTap");
                CreateTablePanel panel = game.UI.lobbyPanel.createTablePanel;
                // The panel stays open on an empty name, so the user can correct it.
                Assert.Equal("Table name is empty.", panel.txtMessage.text);
                Assert.True(panel.gameObject.activeSelf);

                game.Run("type CreateTablePanel.inputFieldTableName Quick", "set CreateTablePanel.ddSpeed 1",
                    "set CreateTablePanel.ddStake 2");
                // ddStake 2 is 25/50, so the shown range is 250 to 2,500.
                Assert.Equal("250/2,500", panel.txtBuyin.text);
                game.Run("tap CreateTablePanel.OnCreateButtonTap");
                // The new table appears in the Fast list beside 1003, and creating it closes the
                // panel.
                Assert.Equal(new[] { "1003 Texas Fast 25/50 0/5 250", "1006 Quick 25/50 0/9 250" }, ListedRows(game));
                Assert.False(panel.gameObject.activeSelf);
            }
        }

        [Fact]
        public void SitAndGoShowsTheStakesAndTheSeatButtonJoinsThatStake()
        {
            using (Game game = new Game())
            {
                game.Login("demo_user2");
                game.Run("set LobbyPanel.toggleSngTournament on");
                SngTournamentPanel sng = game.UI.lobbyPanel.sngTournamentPanel;
                // The slider's maximum reaching 2 means the stake list has arrived, three
                // positions from 0 to 2.
                game.TickUntil(() => sng.sliderSng.maxValue == 2 && !game.UI.IsLoadingSomething);
                Assert.Equal("100 300 180 120", Payouts(sng));
                // Stepping below the first position changes nothing, so the payouts stay at the
                // 100 stake.
                game.Run("tap SngTournamentPanel.AddSliderValue -1");
                Assert.Equal("100 300 180 120", Payouts(sng));
                // Three steps from 0 stop at the top position. At the 1,000 stake the payouts are
                // 3, 1.8 and 1.2 times the buy-in.
                game.Run("tap SngTournamentPanel.AddSliderValue 1", "tap SngTournamentPanel.AddSliderValue 1",
                    "tap SngTournamentPanel.AddSliderValue 1");
                Assert.Equal("1,000 3,000 1,800 1,200", Payouts(sng));

                game.Run("tap SngTournamentPanel.OnSeatButtonTap");
                // Waiting for the chips as well as the table id means the 1,000 buy-in has been
                // taken before the room is read.
                game.TickUntil(() => !string.IsNullOrEmpty(Constants.Poker.TableId) && Constants.Player.PlayerInfo.chips == 9000);
                Assert.True(game.UI.texasGamePanel.gameObject.activeSelf);
                PokerTable room = RoomInfo(game, Constants.Poker.TableId);
                Assert.Equal("Sit & Go 1000 50/100", room.name + " " + room.smallBlind + "/" + room.bigBlind);
                Assert.Equal(new[] { "player2" }, room.joinedPlayer);
            }
        }

        #region Helpers

        /// <summary>The shown rows, "id name blinds players buy-in", once the list and the rows' details have come.</summary>
        private static string[] ListedRows(Game game)
        {
            // Half a second of ticks lets both the list answer and the per-row detail answers
            // land. Only rows still active count, so hidden or unused pooled rows are skipped.
            game.Tick(0.5f);
            return game.UI.lobbyPanel.tableObjectList.Where(r => r.gameObject.activeSelf)
                .Select(r => r.txtId.text + " " + r.txtName.text + " " + r.txtBlind.text + " " + r.txtPlayers.text + " " + r.txtBuyin.text)
                .ToArray();
        }

        /// <summary>The server's room, asked through the game's own request.</summary>
        private static PokerTable RoomInfo(Game game, string roomId)
        {
            PokerTable room = null;
            // The packet is a JSON array whose first element is a JSON string holding the response
            // envelope. Only its result is kept.
            PokerAPIManager.Instance.GetRoomInfo(roomId, (socket, packet, args) =>
                room = UnityEngine.JsonUtility.FromJson<PokerEventResponse<PokerTable>>(new JSONArray(packet.ToString()).getString(0)).result);
            // The room stays null until the callback runs, so this waits on the server's answer.
            game.TickUntil(() => room != null);
            return room;
        }

        private static string Payouts(SngTournamentPanel sng)
        {
            return sng.txtBuyin.text + " " + sng.txtFirstPlace.text + " " + sng.txtSecondPlace.text + " " + sng.txtThirdPlace.text;
        }

        #endregion
    }
}
