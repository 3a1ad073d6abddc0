using System.IO;
using System.Net.Http;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// F1-F3: friend challenges for the account with challengeType 1 (Challenger, user 2).
    /// </summary>
    public class ChallengeTests
    {
        /// <summary>
        /// Sends plug and waits for the VIP unlocked tip to show and then close, so each later step
        /// starts with the tip gone.
        /// </summary>
        private static void OpenMain(GameProcess game)
        {
            game.WaitForScreen("[UIMainForm]");
            game.Send("plug");
            game.Tip("VIP unlocked");
        }

        /// <summary>
        /// Creates a challenge from the speed course, saves its QR picture and plays it. The
        /// picture folder is made before the processes start so it can be handed to the game's file
        /// command.
        /// </summary>
        [Fact]
        public void CreateSaveAndPlayAQrChallenge()
        {
            string pictures = Directory.CreateTempSubdirectory("pictures").FullName;
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn("13800000002", "654321")))
            {
                OpenMain(game);
                game.Send("click BtnMatch");
                game.WaitForScreen("[UIPkCourseSelectForm]");
                game.Send("click BtnSpeed");
                game.WaitForScreen("UIPkCourseSelectItem");
                game.Send("click UIPkCourseSelectItem 1");
                game.WaitForScreen("UIPkCourseItem");
                game.Send("click UIPkCourseItem");
                game.WaitForScreen("ImgQRCode [image challenge5.png]");
                // The file command gives the game the folder the saved picture goes to, and
                // exactly one Screenshot_*.png must land in it.
                game.Send("file \"" + pictures + "\"");
                game.Send("click SavePicture");
                game.Tip("Saved to album");
                Assert.Single(Directory.GetFiles(pictures, "Screenshot_*.png"));
                game.Send("click Challenge");
                // Three hits at 0.5, 0.8 and 1.1 seconds give the 3/8 checked next, and the result
                // screen may take up to 20 seconds.
                game.HitAt(0.5, 0.8, 1.1);
                Assert.Contains("Score: \"3/8\"", game.WaitForScreen("MusicName: \"Speed 30s\"", 20));
                // With no start index, this matches any addChallengeRecord post the server has
                // logged so far.
                server.WaitForLine("POST /yg/game/v2/addChallengeRecord");
                Assert.Contains("TxtScore: \"3\"", game.WaitForScreen("UIResultRankingItem"));
            }
        }

        /// <summary>
        /// Plays a pending challenge from the history. On the speed tab its row reads 6:- before
        /// the round and 6:2 after two hits, and the score of 2 also appears on the 30 s ranking
        /// board.
        /// </summary>
        [Fact]
        public void PlaysAPendingChallengeFromTheHistory()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn("13800000002", "654321")))
            {
                OpenMain(game);
                game.Send("click BtnChallenge");
                // The same screen that shows 9:5 must also hold the pending row 6:-.
                Assert.Contains("TxtFraction: \"6:-\"", game.WaitForScreen("TxtFraction: \"9:5\""));
                game.Send("click Rhythm");
                game.WaitForScreen("TxtFraction: \"10:14\"");
                game.Send("click Speed");
                game.WaitForScreen("TxtFraction: \"9:5\"");
                game.Send("click UIChallengeResultItem 2");
                game.Send("click UIChallengeResultItem 1");
                game.WaitForScreen("TxtContent: \"Start this challenge?\"");
                // Before the round is confirmed, the history route has not asked the server for
                // this challenge's record info, unlike the QR file route below.
                Assert.DoesNotContain(server.Lines, (line) => line.Contains("getChallengeRecordInfo?id=2"));
                game.Send("click BtnConfitm");
                // Two hits at 0.5 and 0.8 give the 2/8 score.
                game.HitAt(0.5, 0.8);
                game.WaitForScreen("Score: \"2/8\"", 20);
                server.WaitForLine("POST /yg/game/v2/addChallengeRecord");
                game.Send("click BtnClose");
                game.Send("click Speed");
                game.WaitForScreen("TxtFraction: \"6:2\"");
                // The round counts on the PK board of the challenge's level, 30 s.
                game.Send("click BtnClose");
                game.Send("click BtnRanking");
                game.WaitForScreen("UIRankTabItem");
                game.Send("click UIRankSelectItem 2");
                // The 30 s tab must be the selected one, and the Challenger row must show score 2
                // with empty level and course names.
                Assert.Contains("TxtName: \"30 s\"\n      ImgSelected", game.WaitForScreen("TxtName: \"Challenger\"\n      TxtCourseLevel: \"\"\n      TxtCourseName: \"\"\n      TxtScore: \"2\""));
            }
        }

        /// <summary>
        /// A file that is not an image must give the load failure tip. Only the real QR file,
        /// fetched from the server, opens the confirmation and a request for record 4.
        /// </summary>
        [Fact]
        public void AcceptsAChallengeFromAQrImageFile()
        {
            string folder = Directory.CreateTempSubdirectory("qr").FullName;
            string notImage = Path.Combine(folder, "note.png");
            File.WriteAllText(notImage, "not an image");
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn("13800000002", "654321")))
            using (HttpClient http = new HttpClient())
            {
                OpenMain(game);
                string qr = Path.Combine(folder, "challenge4.png");
                File.WriteAllBytes(qr, http.GetByteArrayAsync(server.Url + "/qr/challenge4.png").Result);
                game.Send("click BtnChallenge");
                game.WaitForScreen("UIChallengeResultItem");
                game.Send("file \"" + notImage + "\"");
                game.Send("click BtnChallenge");
                game.Tip("Failed to load image");
                game.Send("file \"" + qr + "\"");
                game.Send("click BtnChallenge");
                game.WaitForScreen("TxtContent: \"Start this challenge?\"");
                server.WaitForLine("GET /yg/game/v2/getChallengeRecordInfo?id=4");
                game.Send("click BtnConfitm");
                // One hit at 0.5 gives 1/8, and the speed history row then reads 7:1.
                game.HitAt(0.5);
                game.WaitForScreen("Score: \"1/8\"", 20);
                server.WaitForLine("POST /yg/game/v2/addChallengeRecord");
                game.Send("click BtnClose");
                game.Send("click Speed");
                game.WaitForScreen("TxtFraction: \"7:1\"");
            }
        }
    }
}
