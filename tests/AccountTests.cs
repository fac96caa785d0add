/*
 * Each test builds its own Game and plays the account screens by feeding it command lines: type,
 * tap, key, set and wait, plus harness lines such as offline, drop, seat and gallery. It then
 * asserts on which panels are active, the validation line of each form and the message box's text.
 * Check and Reply are the two ways an outcome is read. Check looks at a form's own message line
 * right after the last command. Reply waits for the message box that follows a server answer and
 * then dismisses it. State that outlives one Game, such as the prefs file path or the static
 * UIManager.updateChips event, is handed on or unsubscribed by the test that uses it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The account screens, driven through the panels as a player would.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Runs the lines, then checks the form's text. A tap is read before the next frame (the forms
        /// clear their text a second later); a key needs its frame.
        /// </summary>
        private static void Check(Game game, Text text, string expected, params string[] lines)
        {
            // lines must hold at least one entry, because the last one is split off. All the lines
            // before it go through Run, and the last goes straight to Console.Execute. Example:
            // Check(game, text, "Email is invalid.", R + "inputFieldEmail ann@x", Register) runs
            // the type line, executes the tap alone, then compares text.text.
            string last = lines[lines.Length - 1];
            game.Run(lines.Take(lines.Length - 1).ToArray());
            game.Console.Execute(last);
            // A line starting with key gets exactly one EngineLoop.Tick of Game.Step before the
            // text is read; a tap line gets no tick at all.
            if (last.StartsWith("key"))
            {
                EngineLoop.Tick(Game.Step);
            }
            Assert.Equal(expected, text.text);
        }

        /// <summary>Runs the lines, waits for the message box, checks its text and taps OK.</summary>
        private static void Reply(Game game, string expected, params string[] lines)
        {
            // The server's answer comes later, so the box is awaited with TickUntil rather than
            // read at once. Tapping OK afterwards closes it before the caller's next step.
            game.Run(lines);
            game.TickUntil(() => game.Message != null);
            Assert.Equal(expected, game.Message);
            game.Run("tap UIManager.OnMessageOkButtonTap");
        }

        /// <summary>A start with remember-me saved: the fields are filled and the lobby opens on connect.</summary>
        private static void AssertLoggedInOnConnect(Game game)
        {
            // Both the lobby and the end of loading are awaited before the fields are read. The
            // expected values are the demo_user2 account that the first Game of
            // RememberMeLogsInOnEveryRestartUntilLogout logged into, read back through the shared
            // prefs path.
            game.TickUntil(() => game.UI.lobbyPanel.gameObject.activeSelf && !game.UI.IsLoadingSomething);
            Assert.Equal("demo_user2", game.UI.loginPanel.inputFieldUsername.text);
            Assert.Equal("123456", game.UI.loginPanel.inputFieldPassword.text);
            Assert.Equal("demo_user2", game.UI.lobbyPanel.txtPlayerName.text);
        }

        [Fact]
        public void DroppedConnectionShowsItsMessageAndOkOpensLogin()
        {
            using (Game game = new Game())
            {
                // Remember-me off: on, the reconnect logs in again on its own.
                game.Run("set LoginPanel.toggleRememberMe off");
                game.Login();
                // After the drop, the message appears while the lobby is still active, and only
                // the OK tap moves to the login panel. The final Login shows that the login panel
                // still works after a drop.
                game.Run("drop");
                game.TickUntil(() => game.Message != null);
                Assert.Equal("Disconnected from the server.", game.Message);
                Assert.True(game.UI.lobbyPanel.gameObject.activeSelf);

                game.Run("tap UIManager.OnMessageOkButtonTap");
                Assert.False(game.UI.lobbyPanel.gameObject.activeSelf);
                Assert.True(game.UI.loginPanel.gameObject.activeSelf);
                game.Login("demo_user2");
            }
        }

        [Fact]
        public void OfflineLoginAndRegisterShowTheMessageWithoutLoaderOrRequest()
        {
            using (Game game = new Game())
            {
                const string R = "type RegistrationPanel.";
                // The connection is made before offline. The wait 0.5 gives a request time to
                // start, yet no loader shows and PlayerInfo stays null.
                game.WaitForConnection();
                game.Run("offline", "type LoginPanel.inputFieldUsername demo_user", "type LoginPanel.inputFieldPassword 123456",
                    "tap LoginPanel.btnLogin", "wait 0.5");
                Assert.Equal("Internet connection not available.", game.Message);
                Assert.False(game.UI.IsLoadingSomething);
                Assert.Null(Constants.Player.PlayerInfo);

                game.Run("tap UIManager.OnMessageOkButtonTap", "tap LoginPanel.btnRegister", R + "inputFieldFirstName Al",
                    R + "inputFieldLastName Bo", R + "inputFieldEmail al@bo.com", R + "inputFieldUsername albo",
                    R + "inputFieldPassword 123456", R + "inputFieldConfirmPassword 123456", R + "inputFieldMobile 1234567890",
                    "tap RegistrationPanel.btnRegister", "wait 0.5");
                Assert.Equal("Internet connection not available.", game.Message);
                Assert.False(game.UI.IsLoadingSomething);

                // Back online, Enter logs in: nothing was left in the way.
                game.Run("tap UIManager.OnMessageOkButtonTap", "online", "tap RegistrationPanel.btnCancel", "key Return");
                game.TickUntil(() => game.UI.lobbyPanel.gameObject.activeSelf);
            }
        }

        [Fact]
        public void RegisterChecksEachFieldRefusesATakenNameAndRegisters()
        {
            using (Game game = new Game())
            {
                Text text = game.UI.registrationPanel.txtMessage;
                const string R = "type RegistrationPanel.", Register = "tap RegistrationPanel.btnRegister";
                game.Run("tap LoginPanel.btnRegister");
                // Each Check fills in one more field, so every message names the first check still
                // failing. The order of the messages is the order in which the form validates.
                Check(game, text, "First name is empty.", Register);
                Check(game, text, "Last name is empty.", R + "inputFieldFirstName Ann", Register);
                Check(game, text, "Email is empty.", R + "inputFieldLastName Lee", Register);
                // ann@x is refused, while addresses ending in .info and .com both pass on to the
                // username check.
                Check(game, text, "Email is invalid.", R + "inputFieldEmail ann@x", Register);
                Check(game, text, "Username is empty.", R + "inputFieldEmail ann@example.info", Register);
                Check(game, text, "Username is empty.", R + "inputFieldEmail ann@example.com", Register);
                Check(game, text, "Password is empty.", R + "inputFieldUsername demo_user", Register);
                Check(game, text, "Password must be at least 6 characters.", R + "inputFieldPassword 12345", Register);
                Check(game, text, "Confirm password is empty.", R + "inputFieldPassword 123456", Register);
                Check(game, text, "Password not matched.", R + "inputFieldConfirmPassword 123457", Register);
                Check(game, text, "Mobile is empty.", R + "inputFieldConfirmPassword 123456", Register);
                Check(game, text, "Mobile is invalid.", R + "inputFieldMobile 12345", Register);
                // After more than a second with no new attempt, the message line has been cleared.
                game.Run("wait 1.1");
                Assert.Equal(string.Empty, text.text);

                // demo_user is already taken, so the server refuses and the form stays open. The
                // ddGender index 1 set here later shows as Female.
                Reply(game, "Username already exists.", R + "inputFieldMobile 1234567890", "set RegistrationPanel.ddGender 1", Register);
                Assert.True(game.UI.registrationPanel.gameObject.activeSelf);
                // Only the username changes; every other field keeps the value typed above.
                Reply(game, "Registration successful. You can login now.", R + "inputFieldUsername ann", Register);
                Assert.False(game.UI.registrationPanel.gameObject.activeSelf);
                Assert.True(game.UI.loginPanel.loginObject.activeSelf);

                game.Login("ann");
                Assert.Equal("Female", Constants.Player.PlayerInfo.gender);
                // A new account shows 10,000 in the lobby, against 100,000 for demo_user in the
                // login test.
                Assert.Equal("10,000", game.UI.lobbyPanel.txtTotalChips.text);
            }
        }

        [Fact]
        public void LoginChecksFieldsShowsTheServersRefusalTabsAndLogsInWithEnter()
        {
            using (Game game = new Game())
            {
                LoginPanel login = game.UI.loginPanel;
                game.WaitForConnection();
                // The first two attempts use the button and the next two use Return, and both
                // reach the same checks. The wrong password 654321 passes the form and gets the
                // server's refusal in the message box.
                Check(game, login.txtMessage, "Username is empty.", "tap LoginPanel.btnLogin");
                Check(game, login.txtMessage, "Password is empty.", "type LoginPanel.inputFieldUsername demo_user", "tap LoginPanel.btnLogin");
                Check(game, login.txtMessage, "Password must be at least 6 characters.", "type LoginPanel.inputFieldPassword 12345", "key Return");
                Reply(game, "Invalid username or password.", "type LoginPanel.inputFieldPassword 654321", "key Return");

                // Tab moves focus between the two fields and wraps from the password back to the
                // username.
                game.Run("key Tab");
                Assert.True(login.inputFieldUsername.isFocused);
                game.Run("key Tab");
                Assert.True(login.inputFieldPassword.isFocused);
                game.Run("key Tab");
                Assert.True(login.inputFieldUsername.isFocused);

                // A type line replaces the password left from the refused attempt, and KeypadEnter
                // submits as Return does.
                game.Run("type LoginPanel.inputFieldPassword 123456", "key KeypadEnter");
                game.TickUntil(() => game.UI.lobbyPanel.gameObject.activeSelf && !game.UI.IsLoadingSomething);
                Assert.False(login.gameObject.activeSelf);
                Assert.Equal("demo_user", game.UI.lobbyPanel.txtPlayerName.text);
                Assert.Equal("100,000", game.UI.lobbyPanel.txtTotalChips.text);
            }
        }

        [Fact]
        public void RememberMeLogsInOnEveryRestartUntilLogout()
        {
            // The four Games share one prefs file through PrefsPath, so what one Game saves, the
            // next one reads when it starts.
            using (Game first = new Game())
            {
                // The scene's toggle starts on.
                first.Login("demo_user2");

                using (Game second = new Game(prefsPath: first.PrefsPath))
                {
                    AssertLoggedInOnConnect(second);
                    using (Game third = new Game(prefsPath: first.PrefsPath))
                    {
                        AssertLoggedInOnConnect(third);
                        // Logging out in the third Game turns remember-me off in the shared prefs.
                        // So the fourth, even after a further second, stays on the login panel
                        // with an empty username.
                        third.Run("tap LobbyPanel.btnLogout", "tap UIManager.OnConfirmationYesButtonTap");
                        third.WaitForConnection();

                        using (Game fourth = new Game(prefsPath: first.PrefsPath))
                        {
                            fourth.WaitForConnection();
                            fourth.Tick(1f);
                            Assert.True(fourth.UI.loginPanel.gameObject.activeSelf);
                            Assert.False(fourth.UI.lobbyPanel.gameObject.activeSelf);
                            Assert.Equal(string.Empty, fourth.UI.loginPanel.inputFieldUsername.text);
                        }
                    }
                }
            }
        }

        [Fact]
        public void ForgotPasswordChecksTheEmailAndClosesOnTheServersSuccess()
        {
            using (Game game = new Game())
            {
                Text text = game.UI.forgotPasswordPanel.txtMessage;
                game.WaitForConnection();
                game.Run("tap LoginPanel.btnForgotPassword");
                // demo@user is refused by the form itself. An unknown address reaches the server,
                // whose refusal leaves the panel open; only a known address closes it.
                Check(game, text, "Email is empty.", "tap ForgotPasswordPanel.btnSubmit");
                Check(game, text, "Email is invalid.", "type ForgotPasswordPanel.inputFieldEmail demo@user", "key Return");
                Reply(game, "No account found with this email.", "type ForgotPasswordPanel.inputFieldEmail nobody@example.info", "key Return");
                Assert.True(game.UI.forgotPasswordPanel.gameObject.activeSelf);
                Reply(game, "Password reset instructions have been sent to your email.",
                    "type ForgotPasswordPanel.inputFieldEmail demo_user2@example.com", "key Return");
                Assert.False(game.UI.forgotPasswordPanel.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ChangePasswordChecksRefusesAWrongOldOneAndTheNextLoginNeedsTheNewOne()
        {
            using (Game game = new Game())
            {
                Text text = game.UI.changePasswordPanel.txtMessage;
                const string C = "type ChangePasswordPanel.", Change = "tap ChangePasswordPanel.btnChange";
                game.Login("demo_user2");
                game.Run("tap LobbyPanel.btnChangePassword");
                // The old password is checked first, then the new one, then the confirmation.
                // abcdeF against abcdef shows that the match is case-sensitive.
                Check(game, text, "Password is empty.", Change);
                Check(game, text, "Password must be at least 6 characters.", C + "inputFieldOldPassword 12345", Change);
                Check(game, text, "New password is empty.", C + "inputFieldOldPassword 111111", Change);
                Check(game, text, "Password must be at least 6 characters.", C + "inputFieldNewPassword abc", Change);
                Check(game, text, "Confirm password is empty.", C + "inputFieldNewPassword abcdef", Change);
                Check(game, text, "Password not matched.", C + "inputFieldConfirmPassword abcdeF", Change);
                // 111111 passes the form but not the server, which keeps the panel open. With the
                // right old password, 123456, the change goes through and the panel closes.
                Reply(game, "Old password is wrong.", C + "inputFieldConfirmPassword abcdef", Change);
                Assert.True(game.UI.changePasswordPanel.gameObject.activeSelf);
                Reply(game, "Password changed successfully.", C + "inputFieldOldPassword 123456", Change);
                Assert.False(game.UI.changePasswordPanel.gameObject.activeSelf);

                // After logging out, the old password is refused and only abcdef logs in, so the
                // change was stored on the server and not just shown.
                game.Run("tap LobbyPanel.btnLogout", "tap UIManager.OnConfirmationYesButtonTap");
                game.WaitForConnection();
                Reply(game, "Invalid username or password.", "type LoginPanel.inputFieldUsername demo_user2",
                    "type LoginPanel.inputFieldPassword 123456", "tap LoginPanel.btnLogin");
                game.Login("demo_user2", "abcdef");
            }
        }

        [Fact]
        public void ProfileShowsTheOwnPlayerAndASeatedOpponent()
        {
            using (Game game = new Game())
            {
                ProfilePanel profile = game.UI.profilePanel;
                game.Login();
                game.Run("tap LobbyPanel.btnProfile");
                // The ID line puts a newline between the label and the id.
                Assert.Equal("Unique ID: \n" + Constants.Player.PlayerInfo.id, profile.profileId.text);
                Assert.Equal("Demo User", profile.profileName.text);
                Assert.Equal("Username: demo_user", profile.profileUserId.text);
                Assert.Equal("Email: demo_user@example.com", profile.profileMailId.text);
                Assert.Equal("Mobile: 9876543210", profile.profileMobileNumber.text);
                Assert.Equal("Gender: Male", profile.profileGender.text);

                game.Run("tap ProfilePanel.btnClose");
                game.SitAtCashTable(200);
                // Bob's seat is found by the name shown on it, and that index is put into the tap
                // command's PokerPlayer[...].
                game.Run("seat Bob 1000", "wait 0.5");
                UnityEngine.Object[] seats = UnityEngine.Object.FindObjectsOfType(typeof(PokerPlayer));
                int index = Array.FindIndex(seats, s => ((PokerPlayer)s).txtName.text == "Bob");
                game.Run("tap PokerPlayer[" + index + "].btnProfile");
                Assert.True(profile.gameObject.activeSelf);
                Assert.StartsWith("Unique ID: \nopponent", profile.profileId.text);
                Assert.Equal("Username: Bob", profile.profileUserId.text);
                // Assert.Same needs the very sprite instance of Bob's seat, not an equal copy.
                Assert.Same(((PokerPlayer)seats[index]).imgProfile.sprite, profile.profilePhoto.sprite);
            }
        }

        [Fact]
        public void UpdateProfileChecksFieldsAndSavesWithThePickedOrThePlaceholderPicture()
        {
            using (Game game = new Game())
            {
                UpdateProfilePanel update = game.UI.updateProfilePanel;
                const string U = "type UpdateProfilePanel.", Update = "tap UpdateProfilePanel.btnUpdate";
                // A 7 by 5 picture has a different width and height, so the checks on width 7 and
                // height 5 below tell this picture apart from the others by its size.
                string png = Path.Combine(Path.GetTempPath(), "acct-7x5.png");
                File.WriteAllBytes(png, new Texture2D(7, 5).EncodeToPNG());

                game.Login("demo_user2");
                game.Run("tap LobbyPanel.btnUpdateProfile");
                // The form opens filled in from demo_user2's account, with the email and username
                // fields locked.
                Assert.Equal("Second", update.inputFieldFirstName.text);
                Assert.Equal("9876543211", update.inputFieldMobile.text);
                Assert.Equal(1, update.ddGender.value);
                Assert.False(update.inputFieldEmail.interactable || update.inputFieldUsername.interactable);
                // A type line with no value empties the field, which is how each required field is
                // tested here.
                Check(game, update.txtMessage, "First name is empty.", U + "inputFieldFirstName", Update);
                Check(game, update.txtMessage, "Last name is empty.", U + "inputFieldFirstName Sara", U + "inputFieldLastName", Update);
                Check(game, update.txtMessage, "Mobile is empty.", U + "inputFieldLastName Page", U + "inputFieldMobile", Update);
                // Five digits are refused, while the ten digits typed next pass.
                Check(game, update.txtMessage, "Mobile is invalid.", U + "inputFieldMobile 98765", Update);

                // The phone: the gallery's picture through Kakera's picker, sent, then downloaded back.
                game.Run(U + "inputFieldMobile 9123456789", "set UpdateProfilePanel.ddGender 2", "gallery " + png,
                    "tap UpdateProfilePanel.btnProfilePic");
                // TickUntilLoaded waits until the picked file shows in the form. After the save,
                // the lobby's picture and then the profile's picture must reach the same size, 7
                // wide and 5 high.
                game.TickUntilLoaded(() => update.imgPlayerProfile.sprite.texture.width == 7);
                Reply(game, "Profile updated successfully.", Update);
                Assert.False(update.gameObject.activeSelf);
                game.TickUntilLoaded(() => game.UI.lobbyPanel.imgPlayerProfile.sprite.texture.width == 7);
                game.Run("tap LobbyPanel.btnProfile");
                Assert.Equal("Sara Page", game.UI.profilePanel.profileName.text);
                // The ddGender index 2 set above shows as Other.
                Assert.Equal("Gender: Other", game.UI.profilePanel.profileGender.text);
                game.TickUntilLoaded(() => game.UI.profilePanel.profilePhoto.sprite.texture.height == 5);

                // The editor: the placeholder picture instead of the picker.
                game.Run("tap ProfilePanel.btnClose", "platform WindowsEditor", "tap LobbyPanel.btnUpdateProfile",
                    "tap UpdateProfilePanel.btnProfilePic");
                // On WindowsEditor the form takes game.UI.ttt itself, the same texture instance,
                // and after the save the lobby shows a picture of its width.
                Assert.Same(game.UI.ttt, update.imgPlayerProfile.sprite.texture);
                Reply(game, "Profile updated successfully.", Update);
                game.TickUntilLoaded(() => game.UI.lobbyPanel.imgPlayerProfile.sprite.texture.width == game.UI.ttt.width);

                // A scene with no ImagePickerManager: the picture button makes one with its picker. A stored
                // email whose ending has four letters passes the locked field's check.
                UnityEngine.Object.Destroy(GameObject.Find("ImagePickerManager"));
                Constants.Player.PlayerInfo.email = "demo_user2@example.info";
                // No new gallery line is run, so a width of 7 shows that the earlier PNG is picked
                // again through the newly made picker.
                game.Run("platform Android", "tap LobbyPanel.btnUpdateProfile", "tap UpdateProfilePanel.btnProfilePic");
                game.TickUntilLoaded(() => update.imgPlayerProfile.sprite.texture.width == 7);
                Reply(game, "Profile updated successfully.", Update);
            }
        }

        [Fact]
        public void ChipsRequestConfirmsAndTheGrantRaisesTheLobbysChips()
        {
            using (Game game = new Game())
            {
                // raised counts every updateChips call made during this test.
                int raised = 0;
                Action onChips = () => raised++;
                // The event is static and outlives this Game, so the handler is removed in finally
                // even when an assertion fails.
                UIManager.updateChips += onChips;
                try
                {
                    game.Login("demo_user2");
                    game.SitAtCashTable(500);
                    game.Run("tap TexasGameManager.btnChips");
                    Assert.Equal("1,000", game.UI.inAppPanel.txtChipsList[0].text);
                    Assert.Equal("100,000", game.UI.inAppPanel.txtChipsList[4].text);

                    // A custom amount with a letter in it is not accepted: after half a second, no
                    // confirmation is open.
                    game.Run("type InAppPanel.customReq 12x", "tap InAppPanel.btnRequestCustom", "wait 0.5");
                    Assert.False(game.UI.confirmationPanel.activeSelf);

                    // btnRequest1 asks for 5,000, which the confirmation names. Yes grants it,
                    // raises updateChips exactly once, closes the chips panel and updates the
                    // lobby total.
                    game.Run("tap InAppPanel.btnRequest1");
                    Assert.Contains("5,000", game.UI.txtConfirmation.text);
                    Reply(game, "5,000 chips have been added to your account.", "tap UIManager.OnConfirmationYesButtonTap");
                    Assert.Equal(1, raised);
                    Assert.Equal("14,500", game.UI.lobbyPanel.txtTotalChips.text);
                    Assert.False(game.UI.inAppPanel.gameObject.activeSelf);
                    // The table shows the raised balance too.
                    game.TickUntil(() => game.UI.texasGamePanel.txtTotalChips.text.Contains("14,500"));
                }
                finally
                {
                    UIManager.updateChips -= onChips;
                }
            }
        }

        [Fact]
        public void LogoutByButtonOrEscapeConfirmsAndTurnsRememberMeOff()
        {
            using (Game game = new Game())
            {
                game.Login();
                // IsRememberMe is on after a plain Login, because the scene's toggle starts on.
                Assert.True(DataManager.IsRememberMe);

                game.Run("tap LobbyPanel.btnLogout");
                Assert.Equal("You will be logout. Are you sure?", game.UI.txtConfirmation.text);
                // No closes the confirmation and leaves the lobby open.
                game.Run("tap UIManager.OnConfirmationNoButtonTap");
                Assert.True(game.UI.lobbyPanel.gameObject.activeSelf);

                // Escape does nothing behind the profile, and asks to log out in the lobby.
                game.Run("tap LobbyPanel.btnProfile", "key Escape");
                Assert.False(game.UI.confirmationPanel.activeSelf);
                game.Run("tap ProfilePanel.btnClose", "key Escape");
                Assert.True(game.UI.confirmationPanel.activeSelf);
                game.Run("tap UIManager.OnConfirmationYesButtonTap");
                game.WaitForConnection();
                Assert.True(game.UI.loginPanel.gameObject.activeSelf);
                Assert.False(game.UI.lobbyPanel.gameObject.activeSelf);
                // Logging out clears remember-me as well as the username field.
                Assert.False(DataManager.IsRememberMe);
                Assert.Equal(string.Empty, game.UI.loginPanel.inputFieldUsername.text);
            }
        }

        [Fact]
        public void BackConfirmsAndQuits()
        {
            using (Game game = new Game())
            {
                game.Login();
                game.Run("tap LobbyPanel.btnBack");
                Assert.Equal("App will be closed. Are you sure?", game.UI.txtConfirmation.text);
                // No leaves Application.HasQuit false; only Yes on the second Back sets it.
                game.Run("tap UIManager.OnConfirmationNoButtonTap");
                Assert.False(Application.HasQuit);
                game.Run("tap LobbyPanel.btnBack", "tap UIManager.OnConfirmationYesButtonTap");
                Assert.True(Application.HasQuit);
            }
        }
    }
}
