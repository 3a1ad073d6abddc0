/*
 * Covers the agreement panel, phone and email log-on with its validation, log-on from saved
 * credentials, the main form's profile, a head that is not an image, and quitting. A save value
 * built by SaveWith sets the client's stored state; the agreement test passes one save to two
 * launches, so acceptance in the first shows in the second, while a freshly built save brings the
 * panel back. LoggedOn gives saved credentials, so those tests start at the main form, and its
 * two-argument form logs on as user 3.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A2, A4, A5, A11 and B1: the agreement, log-on, the main form and quitting.
    /// </summary>
    public class LogOnTests
    {
        [Fact]
        public void AgreementPanelOpensPagesAndIsKeptClosedOnceAccepted()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string save = GameProcess.SaveWith("Language", "English");
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    // GoDeal is the agreement panel; its confirm button must read Agree in
                    // English.
                    Assert.Contains("BtnSure: \"Agree\" [button]", game.WaitForScreen("GoDeal"));
                    game.Send("click BtnAgreement");
                    // Each link is opened on the server's own URL, which the test checks through
                    // the client's OpenURL log line.
                    game.WaitForLine("OpenURL: " + server.Url + "/yg/game/app/agreement");
                    game.Send("click BtnPrivacy");
                    game.WaitForLine("OpenURL: " + server.Url + "/yg/game/app/privacy");
                    game.Send("click BtnSure");
                    Assert.DoesNotContain("GoDeal", game.Show());
                    // Quitting ends the first process before the same save is launched again.
                    game.Quit();
                }
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    Assert.DoesNotContain("GoDeal", game.WaitForScreen("[UILogOnForm]"));
                }
                // A freshly built save has not accepted, so the panel shows again, and Cancel must
                // end the process instead of going on to log-on.
                using (GameProcess game = new GameProcess(server.Url, GameProcess.SaveWith("Language", "English")))
                {
                    game.WaitForScreen("GoDeal");
                    game.Send("click BtnCancel");
                    Assert.True(game.Exited());
                }
            }
        }

        [Fact]
        public void LogOnValidatesThenOpensTheMainForm()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.SaveWith("ShowDealForm", "true", "Language", "English")))
            {
                game.WaitForScreen("[UILogOnForm]");
                game.Send("click BtnLogOn");
                // Log-on is refused with a tip until TgAgree is toggled.
                game.Tip("Please read and agree to the User Agreement and Privacy Policy first");
                game.Send("toggle TgAgree");
                game.Send("click BtnLogOn");
                game.WaitForScreen("[UIPhoneLogOnForm]");
                // Pairs of typed input and the tip it should raise, walked two at a time: i = 0
                // types 1380000 and expects the phone error, i = 2 an email that is not valid, i =
                // 4 a valid number with no password.
                string[] tips = { "1380000", "Invalid phone number", "a@b.", "Invalid email address", "13800000001", "Please enter the password" };
                for (int i = 0; i < tips.Length; i += 2)
                {
                    game.Send("type InputPhone " + tips[i]);
                    game.Send("click BtnConfirm");
                    game.Tip(tips[i + 1]);
                }
                game.Send("type InputPwd wrong");
                game.Send("click BtnConfirm");
                // The wrong password is sent and refused, and the field is then typed over with
                // the right one.
                game.Tip("Wrong password");
                game.Send("type InputPwd 123456");
                game.Send("click BtnConfirm");
                game.TipShown("Logged in successfully");
                // The main form shows the logged-on user's nickname, fetched after log-on.
                game.WaitForScreen("TxtNick: \"Drummer\"");
                // The saved password is its MD5, not the typed text.
                Assert.Contains("\"Pwd\": \"" + GameProcess.Md5("123456") + "\"", game.Prefs);
            }
        }

        [Fact]
        public void SavedCredentialsLogOnByThemselves()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("TxtNick: \"Drummer\"");
            }
        }

        [Fact]
        public void MainFormShowsTheProfile()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn("player@example.com", "abcdef")))
            {
                game.WaitForScreen("ImgBg [image bg3.png]");
                // The head loads after the background, so the screen is read once the head image
                // is in it.
                string screen = game.WaitForScreen("ImgHead [image head3.png]");
                Assert.Contains("TxtNick: \"Mailer\"", screen);
                Assert.Contains("TxtId: \"ID:U0003\"", screen);
                Assert.Contains("VipBorder", screen);
                // Six spaces pick the plain Border child; a VIP user shows VipBorder instead.
                Assert.DoesNotContain("      Border", screen);
                Assert.Contains("GameObjPets2", game.WaitForScreen("GameObjPets2"));
                // The midi config request carries the same user id as the profile.
                server.WaitForLine("GET /yg/game/midi/config?userId=3");
            }
        }

        [Fact]
        public void AHeadThatIsNoImageIsLeftOut()
        {
            using (ServerProcess server = new ServerProcess())
            {
                server.Api("/yg/game/v2/user/updateInfo", "uid", "1", "imgHead", "privacy.html");
                using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
                {
                    game.WaitForScreen("ImgBg [image bg1.png]");
                    server.WaitForLine("GET /files/privacy.html");
                    // The half-second wait lets the failed image load finish before the log is
                    // checked for exceptions.
                    game.Send("wait 0.5");
                    game.Show();
                    Assert.DoesNotContain(game.Lines, (line) => line.Contains("Exception"));
                }
            }
        }

        [Fact]
        public void QuitFromTheMainFormDialog()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("click BtnQuit");
                game.WaitForScreen("[UIDialogForm]");
                game.Send("click BtnConfitm");
                Assert.True(game.Exited());
            }
        }
    }
}
