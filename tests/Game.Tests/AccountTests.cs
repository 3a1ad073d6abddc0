/*
 * Drives the game's account screens end to end. Each test starts a ServerProcess and one or two
 * GameProcess instances against its Url, using saves from GameProcess.SaveWith or
 * GameProcess.LoggedOn. It sends text commands such as click, type, toggle, choose, wait and plug,
 * then checks screen text, tips, saved prefs or logged lines. Tests that start the game twice keep
 * one server and one save string, so the second run checks what the first left behind.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A3, A7, A8, A9, A10, B2, B3, B4, B5/C1: the account jobs.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Blocks until the server logs a line containing "SMS code for " and the number, then
        /// returns the digits that end that line: a line ending "for 13900000009 is 4821" gives
        /// "4821". If the number itself ended the line, its own digits would come back instead.
        /// </summary>
        private static string SmsCode(ServerProcess server, string mobile)
        {
            int index = server.WaitForLine("SMS code for " + mobile);
            string line = server.Lines[index];
            return Regex.Match(line, @"(\d+)$").Groups[1].Value;
        }

        [Fact]
        public void RegisterChecksEveryFieldThenOpensTheMainForm()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.SaveWith("ShowDealForm", "true", "Language", "English")))
            {
                game.WaitForScreen("[UILogOnForm]");
                game.Send("toggle TgAgree");
                game.Send("click BtnReg");
                game.WaitForScreen("[UIRegForm]");
                // 13800000001 is an account the server already knows
                // (ResetPasswordReplacesTheOldOne resets its password), so the code request must
                // be refused; 13900000009 is expected to be new.
                game.Send("type InputPhone 13800000001");
                game.Send("click BtnSend");
                game.Tip("Mobile or e-mail already registered");
                game.Send("type InputPhone 13900000009");
                game.Send("click BtnSend");
                string code = SmsCode(server, "13900000009");
                // After a successful request the send button counts down and is disabled; the
                // screen must show it at "59".
                game.WaitForScreen("BtnSend: \"59\" [button] [disabled]");
                // Fields keep what earlier rows typed, so each BtnConfirm passes one more check:
                // nick, code present, password present, six-digit password, confirmation present,
                // confirmation matching, and last the code itself, still the wrong "0".
                string[][] steps =
                {
                    new[] { "InputNick", "", "Please enter a user name" },
                    new[] { "InputNick", "Newbie", "Please enter the verification code" },
                    new[] { "InputCode", "0", "Password" },
                    new[] { "InputPwd", "12345", "Please enter a 6-digit password" },
                    new[] { "InputPwd", "123456", "Please enter the password again" },
                    new[] { "InputVerify", "123457", "The passwords do not match" },
                    new[] { "InputVerify", "123456", "Wrong or expired verification code" }
                };
                foreach (string[] step in steps)
                {
                    game.Send("type " + step[0] + " " + step[1]);
                    game.Send("click BtnConfirm");
                    game.Tip(step[2]);
                }
                // Only now does the real code from the server log replace "0", with every other
                // field already valid.
                game.Send("type InputCode " + code);
                game.Send("click BtnConfirm");
                game.TipShown("Registered successfully");
                game.WaitForScreen("TxtNick: \"Newbie\"");
                // The saved prefs must hold the MD5 of the password, not the password, in exactly
                // the form "Pwd": "<hash>"; any change in the spacing of the prefs text would fail
                // this.
                Assert.Contains("\"Pwd\": \"" + GameProcess.Md5("123456") + "\"", game.Prefs);
            }
        }

        [Fact]
        public void ResetPasswordReplacesTheOldOne()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.SaveWith("ShowDealForm", "true", "Language", "English")))
            {
                game.WaitForScreen("[UILogOnForm]");
                game.Send("toggle TgAgree");
                game.Send("click BtnLogOn");
                game.WaitForScreen("[UIPhoneLogOnForm]");
                game.Send("click BtnForget");
                game.WaitForScreen("[UIForgetForm]");
                game.Send("type InputPhone 13800000001");
                game.Send("click BtnSend");
                game.Send("type InputCode " + SmsCode(server, "13800000001"));
                game.Send("type InputPwd 888888");
                game.Send("type InputVerify 888888");
                game.Send("click BtnConfirm");
                game.TipShown("Changed successfully");
                // The wait lets the forget form close on its own after the success tip; the fields
                // typed next belong to the form underneath it.
                game.Send("wait 1.2");
                Assert.DoesNotContain("[UIForgetForm]", game.Show());
                game.Send("type InputPhone 13800000001");
                game.Send("type InputPwd 123456");
                game.Send("click BtnConfirm");
                game.Tip("Wrong password");
                game.Send("type InputPwd 888888");
                game.Send("click BtnConfirm");
                game.WaitForScreen("[UIMainForm]");
                // The send button's countdown stops with the forget form: nothing throws after it is gone.
                game.Send("wait 1.5");
                game.Show();
                Assert.DoesNotContain(game.Lines, (line) => line.Contains("Exception"));
            }
        }

        [Fact]
        public void QuickLoginSkipsTheLogOnForm()
        {
            // The launcher passes the user as Base64 of UTF-8 JSON in --extraData, and the game is
            // expected to log on as "Quick" from it.
            string extra = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"uuid\":\"launcher-7\",\"name\":\"Quick\"}"));
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.SaveWith("Language", "English"), "--extraData=" + extra))
            {
                game.WaitForScreen("TxtNick: \"Quick\"");
                Assert.DoesNotContain("UILogOnForm", string.Join("\n", game.Lines));
            }
        }

        [Fact]
        public void UpdatePromptShowsOnceADay()
        {
            // --pcVersion 9.9.9 makes the server report a version the game treats as newer, so a
            // LoggedOn save reaches the update dialog.
            using (ServerProcess server = new ServerProcess(0, "--pcVersion 9.9.9"))
            {
                string save = GameProcess.LoggedOn();
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    game.WaitForScreen("A new version is available");
                    game.Send("click BtnConfitm");
                    // Confirming must open the download page under the server's URL, which the
                    // game reports as an OpenURL line.
                    game.WaitForLine("OpenURL: " + server.Url + "/files/download.html");
                    game.Quit();
                }
                // Same server and save on the second start: during the wait no dialog may appear,
                // because the prompt was already shown that day.
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    game.WaitForScreen("[UIMainForm]");
                    game.Send("wait 1");
                    Assert.DoesNotContain("[UIDialogForm]", game.Show());
                }
            }
        }

        [Fact]
        public void LanguageChoiceQuitsAndAppliesOnTheNextStart()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string save = GameProcess.SaveWith("ShowDealForm", "true", "Language", "English");
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    game.WaitForScreen("BtnLogOn: \"Log In\"");
                    // Option 0 of DropdownLanguage is the language whose log-on label is "登录";
                    // picking it asks to quit, and confirming must end the process.
                    game.Send("choose DropdownLanguage 0");
                    game.WaitForScreen("Change language? The game will quit.");
                    game.Send("click BtnConfitm");
                    Assert.True(game.Exited());
                }
                // The save string is the English one again, so the new language has to outlive the
                // exited process to show here.
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    game.WaitForScreen("BtnLogOn: \"登录\"");
                }
            }
        }

        [Fact]
        public void ChangeNicknameFromTheUserInfoForm()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("click BtnUser");
                // WaitForScreen returns the screen text it matched, so the ID is checked on that
                // same screen; the LoggedOn user shows as U0001.
                Assert.Contains("TxtId: \"ID:U0001\"", game.WaitForScreen("[UIUserInfoForm]"));
                game.Send("click BtnChangeNick");
                game.WaitForScreen("InputContent [input]");
                game.Send("click BtnConfitm");
                game.Tip("Please enter a nickname");
                game.Send("type InputContent Rocker");
                game.Send("click BtnConfitm");
                game.TipShown("Changed successfully");
                Assert.Contains("TxtNick: \"Rocker\"", game.Show());
                game.Send("click BtnClose");
                game.WaitForScreen("TxtNick: \"Rocker\"");
            }
        }

        [Fact]
        public void DeleteAccountReturnsToTheLogOnForm()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("click BtnUser");
                game.WaitForScreen("[UIUserInfoForm]");
                game.Send("click BtnLogOut");
                game.WaitForScreen("InputContent [input]");
                // Closing the dialog must drop the deletion: after a short wait no dialog remains,
                // and BtnLogOut opens it again.
                game.Send("click BtnClose");
                game.Send("wait 0.2");
                Assert.DoesNotContain("[UIDialogForm]", game.Show());
                game.Send("click BtnLogOut");
                game.WaitForScreen("InputContent [input]");
                game.Send("click BtnConfitm");
                // Deletion needs the password; with 123456, the LoggedOn account's password in
                // these tests, it returns to the log-on form and removes the saved mobile from
                // prefs.
                game.Tip("Please enter the password");
                game.Send("type InputContent 123456");
                game.Send("click BtnConfitm");
                string screen = game.WaitForScreen("[UILogOnForm]");
                Assert.DoesNotContain("[UIMainForm]", screen);
                Assert.DoesNotContain("Mobile", game.Prefs);
            }
        }

        [Fact]
        public void HomeBackgroundAndPetAreSaved()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("ImgBg [image bg1.png]");
                game.Send("click BtnHomeSetting");
                game.WaitForScreen("UIPetItem");
                // Picking the second background changes ImgBg before anything is confirmed; the
                // second pet item is expected on the main form as GameObjPets1, replacing
                // GameObjPets0.
                game.Send("click UIBgItem 2");
                game.WaitForScreen("ImgBg [image bg2.png]");
                game.Send("click UIPetItem 2");
                game.Send("click BtnConfirm");
                game.TipShown("Replaced successfully");
                game.Send("click BtnClose");
                string screen = game.WaitForScreen("ImgBg [image bg2.png]");
                Assert.Contains("GameObjPets1", screen);
                Assert.DoesNotContain("GameObjPets0", screen);
            }
        }

        [Fact]
        public void PluggingTheDrumCountsItAndUnlocksVip()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                // A fresh LoggedOn account starts without ImgCorner; plugging the drum must show
                // the VIP tip, a count of 1 and the VIP border, and send the upgrade request that
                // the server logs.
                Assert.DoesNotContain("ImgCorner", game.WaitForScreen("[UIMainForm]"));
                game.Send("plug");
                game.TipShown("VIP unlocked");
                string screen = game.WaitForScreen("TxtNumber: \"1\"");
                Assert.Contains("VipBorder", screen);
                server.WaitForLine("POST /yg/game/v2/user/upgradeVip");
            }
        }
    }
}
