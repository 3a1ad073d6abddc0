/*
 * Drives a running game client against a local server through the hit-nail flow: choosing a mode,
 * playing a round with scripted hits, and reading the result screen and the server's ranking. Each
 * test nests a ServerProcess and a logged-on GameProcess in using blocks, so both are disposed
 * when the test ends. OpenStyles is the shared way in, and the two play tests reach the style list
 * only through it. Assertions match the screen dump as text, newlines and indentation included, so
 * a nested child is told apart from a sibling by its leading spaces.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// H1-H3: the hit-nail game, its two modes, a round and its result with the style ranking.
    /// </summary>
    public class HitNailTests
    {
        [Fact]
        public void ChooseEarTrainingOrSightReading()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                string styles = OpenStyles(game, "BtnSightread", "TxtName: \"Funk 1\"");
                Assert.Contains("TxtTitle: \"节奏征服者-视奏模式\"", styles);
                // The sight-read list holds a Funk style but no Rock style.
                Assert.DoesNotContain("Rock 1", styles);
                game.Send("click BtnClose");
                game.Send("click BtnEartrain");
                // Waiting for "Rock 2" followed by a more deeply indented ImgLock means Rock 2 is
                // shown with a lock image as its child.
                styles = game.WaitForScreen("TxtName: \"Rock 2\"\n        ImgLock");
                Assert.Contains("TxtTitle: \"节奏征服者-练耳模式\"", styles);
                Assert.Contains("TxtName: \"Rock 1\"\n      UIHitNailMusicNameItem", styles);
                // The type=1 request is searched for from the line where the type=2 request was
                // found, so the modes' list requests must be logged in the order the modes were
                // opened.
                server.WaitForLine("GET /yg/game/v2/StyleCurriculumList?type=1", server.WaitForLine("GET /yg/game/v2/StyleCurriculumList?type=2"));
            }
        }

        [Fact]
        public void PlayAStyleByEar()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                OpenStyles(game, "BtnEartrain", "TxtName: \"Rock 2\"\n        ImgLock");
                game.Send("click UIHitNailMusicNameItem 2");
                // The locked second item gives a tip and does not start a round, so the first item
                // can be clicked next.
                game.Tip("This song is not unlocked yet");
                game.Send("click UIHitNailMusicNameItem 1");
                game.HitAt(4.0, 4.5, 5.0, 5.5);
                game.WaitForScreen("BtnBack [button]");
                game.Send("wait 0.3");
                // Just into the song: the chart sets its first nail at 2.0 s.
                Assert.DoesNotContain("Nailed", game.Show());
                string knocked = game.WaitForScreen("TxtCombo: \"X4\"");
                // Counts Knocked entries at eight-space indentation; the four scripted hits should
                // each knock one nail by the time the combo reads X4.
                Assert.Equal(4, Regex.Matches(knocked, "\n        Knocked").Count);
                Assert.Contains("SkeletonTips", knocked);
                string result = game.WaitForScreen("[UIHitNailResultForm]", 20);
                foreach (string count in new[] { "TxtPerfect", "TxtGood" })
                {
                    // Compares the whole matched text, name and number, so the result's Perfect
                    // and Good counts must equal those shown during play.
                    Assert.Equal(Regex.Match(result, count + ": \"\\d+\"").Value, Regex.Match(knocked, count + ": \"\\d+\"").Value);
                }
            }
        }

        [Fact]
        public void SeeTheResultAndTheStyleRanking()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                // Seeds another user's record on style 501 with fraction 5 and pass rate 62, so
                // the ranking on the result screen has a second entry; 62 is 5/8 as the form
                // computes it below.
                server.Api("/yg/game/v2/addRecordStyleCurriculum", "uid", "3", "StyleCurriculumId", "501", "Fraction", "5", "PassRate", "62", "Type", "2");
                OpenStyles(game, "BtnSightread", "TxtName: \"Funk 1\"");
                game.Send("click UIHitNailMusicNameItem 1");
                game.HitAt(3.0, 3.5, 3.75, 4.5);
                // The seeded user's name appears only once the ranking is shown on the result
                // screen.
                string result = game.WaitForScreen("TxtName: \"Mailer\"", 40);
                // The score is one digit over 8; with 6 the expected pass rate is 6 * 100 / 8 =
                // 75, and with 5 integer division gives 62.
                int score = int.Parse(Regex.Match(result, "Score: \"(\\d)/8\"").Groups[1].Value);
                Assert.True(score >= 4);
                Assert.Contains("Passrate: \"" + score * 100 / 8 + "%\"", result);
                // Only a full 8 of 8 counts as success; any lower score must show the failed
                // title.
                Assert.Contains(score == 8 ? "Title: \"Success\"" : "Title: \"Failed\"", result);
                Assert.Contains("ListStar0 [image ImgStarLight]", result);
                Assert.Contains("TxtMaxCombo: \"X4\"", result);
                Assert.Contains("TxtMiss: \"0+0\"", result);
                string ranking = server.Api("/yg/game/v2/StyleCurriculumRank", "userId", "1", "musicId", "501", "type", "2");
                // The [^}]* keeps the match inside one JSON object, so the fraction must belong to
                // the entry with this player's name.
                Assert.Matches("\"name\":\"Drummer\"[^}]*\"fraction\":" + score + ",", ranking);
                game.Send("click BtnClose");
                game.WaitForScreen("[UIHitNailListForm]");
                // The second type=2 request is searched for from the line after the first, so
                // closing the result must load the style list again.
                server.WaitForLine("StyleCurriculumList?type=2", server.WaitForLine("StyleCurriculumList?type=2") + 1);
            }
        }

        /// <summary>
        /// From the main form to the style list of a mode, once the list shows the text.
        /// </summary>
        internal static string OpenStyles(GameProcess game, string mode, string text)
        {
            game.WaitForScreen("[UIMainForm]");
            // Plug goes before the menu so the style items are open to the round; Tip then waits
            // for the unlock tip before any click is sent.
            game.Send("plug");
            game.Tip("VIP unlocked");
            game.Send("click BtnHitNail");
            game.WaitForScreen("[UIHitNailCourseSelect]");
            game.Send("click " + mode);
            string styles = game.WaitForScreen(text);
            // Items take clicks from their first frame on.
            game.Send("wait 0.1");
            return styles;
        }
    }
}
