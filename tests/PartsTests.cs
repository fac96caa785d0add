/*
 * Calls public parts that no screen reaches, the way a caller would. These parts are Google
 * sign-in, profile updates over HTTP and over the socket, the multi-key dictionary and string and
 * number conversions, the rotator, the unsupported image picker and the floating table message.
 * Tests that need a logged-in player use the Game harness. The sign-in test builds its own object
 * and resets the engine loop itself. Culture is switched to invariant only around the number
 * formatting and is always restored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Google;
using Kakera;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The public parts that no screen reaches, called as a caller would.
    /// </summary>
    public class PartsTests
    {
        [Fact]
        public void GoogleSigninHandsTheCanceledTaskToTheCallback()
        {
            try
            {
                // No Game is created here, so the finally block has to reset the engine loop for
                // later tests.
                GoogleSigninManager manager = new GameObject("GoogleSigninManager").AddComponent<GoogleSigninManager>();
                TaskCompletionSource<Task<GoogleSignInUser>> answer = new TaskCompletionSource<Task<GoogleSignInUser>>();
                manager.Signin(task => answer.SetResult(task));

                // Waiting at most ten seconds turns a callback that never comes into a failed
                // assert rather than a hang.
                Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(10)));
                Assert.True(answer.Task.Result.IsCanceled);
                // Signin writes the manager's web client id and its sign-in flags into the shared
                // GoogleSignIn configuration before signing in.
                Assert.Equal(manager.webClientId, GoogleSignIn.Configuration.WebClientId);
                Assert.True(GoogleSignIn.Configuration.UseGameSignIn && GoogleSignIn.Configuration.RequestIdToken);
            }
            finally
            {
                EngineLoop.Reset();
            }
        }

        [Fact]
        public void ProfileFormGoesOverHttpAndThePlayerAndPictureRefresh()
        {
            using (Game game = new Game())
            {
                game.Login();
                // The 3x5 texture is sent with the form. The wait ends on the result message, so
                // the player fields are checked only after the reply.
                PokerAPIManager.Instance.UpdateProfileImage("Ann", "Lee", "ann@example.com", "demo_user", "9123456780", "Female", new Texture2D(3, 5));
                game.TickUntilLoaded(() => game.Message != null);
                Assert.Equal("Profile updated successfully.", game.Message);
                PlayerLoginResponse player = Constants.Player.PlayerInfo;
                Assert.Equal(new[] { "Ann", "Lee", "ann@example.com", "9123456780", "Female" },
                    new[] { player.firstname, player.lastname, player.email, player.mobile, player.gender });
                game.Run("tap UIManager.OnMessageOkButtonTap");

                // The lobby shown again reads the server's copy (with the picture's path); the next
                // form's picture then shows in the lobby.
                game.UI.lobbyPanel.Close();
                game.UI.lobbyPanel.Open();
                game.TickUntilLoaded(() => !string.IsNullOrEmpty(Constants.Player.PlayerInfo.profilePic));
                Assert.Equal("Ann", Constants.Player.PlayerInfo.firstname);
                PokerAPIManager.Instance.UpdateProfileImage("Ann", "Lee", "ann@example.com", "demo_user", "9123456780", "Female", new Texture2D(4, 7));
                // The new picture is 7 high while the first was 5, so this height shows the lobby
                // swapped in the latest picture.
                game.TickUntilLoaded(() => game.UI.lobbyPanel.imgPlayerProfile.sprite.texture.height == 7);

                // An HTTP error status (a token the server no longer knows) fails and keeps the player.
                game.Run("tap UIManager.OnMessageOkButtonTap");
                // An unknown token makes the server answer with an error status. Firstname stays
                // "Ann" although "Bo" was sent.
                Constants.Player.PlayerInfo.token = "expired";
                PokerAPIManager.Instance.UpdateProfileImage("Bo", "Lee", "ann@example.com", "demo_user", "9123456780", "Female");
                game.TickUntilLoaded(() => game.Message != null);
                Assert.Equal("Profile not updated. Please try again.", game.Message);
                Assert.Equal("Ann", Constants.Player.PlayerInfo.firstname);
            }
        }

        [Fact]
        public void ProfileEventAndImageSentReachTheServerOverTheSocket()
        {
            using (Game game = new Game())
            {
                game.Login();
                string acked = null;
                // The profile event has no callback, so the image ack that follows is what the
                // test waits on.
                PokerAPIManager.Instance.UpdateProfileEvent("Ann", "Lee", "ann@example.com", "demo_user", "9123456780", "Female");
                PokerAPIManager.Instance.ImageSent(Convert.ToBase64String(new Texture2D(2, 9).EncodeToPNG()), GameType.Texas,
                    (socket, packet, args) => acked = packet.ToString());
                game.TickUntil(() => acked != null);
                Assert.Contains("Profile updated successfully.", acked);

                // The lobby shown again reads the server's copy, with the picture's path.
                game.UI.lobbyPanel.Close();
                game.UI.lobbyPanel.Open();
                game.TickUntil(() => !string.IsNullOrEmpty(Constants.Player.PlayerInfo.profilePic));
                Assert.Equal("Ann Lee", Constants.Player.PlayerInfo.firstname + " " + Constants.Player.PlayerInfo.lastname);
            }
        }

        [Fact]
        public void MultiKeyDictionaryAndConversionsKeepTheirRules()
        {
            MultiKeyDictionary<string, int, string> seats = new MultiKeyDictionary<string, int, string>();
            // ContainsKey on a missing outer key returns false without adding it, so the
            // dictionary stays empty.
            Assert.False(seats.ContainsKey("room1", 3));
            Assert.Empty(seats);
            seats["room1"][3] = "Ann";
            Assert.True(seats.ContainsKey("room1", 3));
            Assert.False(seats.ContainsKey("room1", 4));
            // Reading a missing outer key through the indexer adds an empty inner map. Count is 2
            // after reading room1 and room2.
            Assert.Empty(seats["room2"]);
            Assert.Equal(2, seats.Count);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Invariant culture makes the group separator a comma whatever the machine's culture
            // is.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("John  Smith ", "john  smith".ToPascalCase());
                // The fraction rounds before grouping: 1234567.6 becomes 1,234,568.
                Assert.Equal("1,234,568", 1234567.6.ConvertToCommaSeparatedValue());
                Assert.Equal("-1,500", (-1500L).ConvertToCommaSeparatedValue());
                Assert.Equal("0", 0L.ConvertToCommaSeparatedValue());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // The parse ignores case, so "river" gives River. A name the enum lacks throws
            // ArgumentException.
            Assert.Equal(PokerGameRound.River, "river".ToEnum<PokerGameRound>());
            Assert.Equal(PlayerStatus.Allin, "Allin".ToEnum<PlayerStatus>());
            Assert.Throws<ArgumentException>(() => "Showdown".ToEnum<PokerGameRound>());
        }

        [Fact]
        public void RotatorPickerFailureAndFloatingTableMessage()
        {
            using (Game game = new Game())
            {
                // Rotator: rotationVector is degrees a second.
                Rotator rotator = new GameObject("Spinner").AddComponent<Rotator>();
                // rotationVector is private, so reflection sets it to 90 degrees a second about z.
                typeof(Rotator).GetField("rotationVector", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(rotator, new Vector3(0, 0, 90));
                for (int i = 0; i < 10; i++)
                {
                    EngineLoop.Tick(0.05f);
                }
                // Ten ticks of 0.05 s are 0.5 s, and 0.5 s at 90 degrees a second gives 45
                // degrees.
                Assert.Equal(45f, rotator.transform.eulerAngles.z, 3);

                // The unsupported platform's picker reports its failure to the scene's Unimgpicker.
                string failure = null;
                UnityEngine.Object.FindObjectOfType<Unimgpicker>().Failed += message => failure = message;
                // The type is not public, so it is found by name and built through its non-public
                // constructor.
                object picker = Activator.CreateInstance(typeof(Unimgpicker).Assembly.GetType("Kakera.PickerUnsupported"), true);
                picker.GetType().GetMethod("Show").Invoke(picker, new object[] { "Select Image", "unimgpicker", 1024 });
                Assert.Equal("Unimgpicker is not supported on this platform.", failure);

                // The table's floating message: a new blind level rises 50, grows to 1.25 and goes
                // after 5.5 s.
                game.SitAtCashTable(100);
                // The payload is a JSON string literal, hence the escaped quotes.
                game.Emit("BlindLevelUpdated", "\"Blinds are now 10/20\"");
                TableMessageTextObject floating = UnityEngine.Object.FindObjectOfType<TableMessageTextObject>();
                Assert.Equal("Blinds are now 10/20", floating.txtMessage.text);
                Vector3 start = floating.transform.localPosition;
                game.Tick(5.1f);
                // After 5.1 s the text has risen 50 units and grown to 1.25.
                Assert.Equal(start.y + 50f, floating.transform.localPosition.y, 3);
                Assert.Equal(1.25f, floating.transform.localScale.x, 3);
                game.Tick(0.5f);
                // The extra 0.5 s takes the total past 5.5 s. Unity's == reports a destroyed
                // object as null.
                Assert.True(floating == null);
            }
        }
    }
}
