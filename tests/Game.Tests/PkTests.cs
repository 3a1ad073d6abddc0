using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// E1-E3: the speed, rhythm and endurance PK modes, with their results and ranking.
    /// </summary>
    public class PkTests
    {
        /// <summary>Opens a PK mode's song: speed and rhythm through their level form.</summary>
        private static void OpenPkSong(GameProcess game, string mode, bool hasLevels = true, int level = 1, int song = 1)
        {
            game.WaitForScreen("[UIMainForm]");
            game.Send("plug");
            game.Send("click BtnPKCourse");
            game.WaitForScreen("[UIPkCourseSelectForm]");
            game.Send("click " + mode);
            if (hasLevels)
            {
                game.WaitForScreen("UIPkCourseSelectItem");
                game.Send("click UIPkCourseSelectItem " + level);
            }
            game.WaitForScreen("UIPkCourseItem");
            game.Send("click UIPkCourseItem " + song);
        }

        [Fact]
        public void SpeedCountsEveryHitAgainstTheTarget()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                OpenPkSong(game, "BtnSpeed");
                game.HitAt(0.5, 0.8, 1.1, 1.4, 1.7, 2.0, 2.3, 2.6, 2.9);
                game.WaitForScreen("TxtTotalScore: \"8\"");
                Assert.Contains("ImageArrow", game.WaitForScreen("TxtCurrScore: \"9\""));
                string result = game.WaitForScreen("MusicName: \"Speed 30s\"", 20);
                Assert.Contains("Title: \"Success\"", result);
                Assert.Contains("Score: \"9/8\"", result);
                server.WaitForLine("POST /yg/game/v2/addGameRecord");
                Assert.Contains("TxtScore: \"9\"", game.WaitForScreen("UIResultRankingItem"));
                Assert.Single(game.Lines, (line) => line.Contains("game over"));
            }
        }

        [Fact]
        public void RhythmJudgesTheNotes()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                OpenPkSong(game, "BtnRhythm");
                game.HitAt(1.0, 1.5, 2.0, 2.5, 3.0, 3.5, 4.0);
                game.WaitForScreen("[UIPkRhythmForm]");
                string result = game.WaitForScreen("MusicName: \"Rhythm Primary\"", 20);
                Assert.Contains("ScoreRhythm: \"1", result);
                Assert.Contains("TxtMiss: \"1+0\"", result);
                Assert.Contains("Title: \"Failed\"", result);
                server.WaitForLine("POST /yg/game/v2/addGameRecord");
                Assert.Contains("\"passRate\":" + Regex.Match(result, "Passrate: \"(\\d+)%\"").Groups[1].Value + ",", server.Api("/yg/game/myStatistics"));
            }
        }

        [Fact]
        public void RhythmPlaysACutTimeChart()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                // 2/2 at 60 BPM, a bar each 2 s: two triplet eighths, then a note tied from the third to an eighth.
                OpenPkSong(game, "BtnRhythm", true, 3, 2);
                game.HitAt(0.5, 0.6666667, 0.8333333, 1.25, 1.5);
                // A quarter roll in the second bar, then a half note and the whole note of the third bar.
                game.HitAt(2.45, 2.5, 2.55, 2.6, 2.65, 2.7, 2.75, 2.8, 3.5, 4.5);
                // From the second hit on, the two sections hold bars 1 and 2, not yet the whole note of bar 3.
                Assert.DoesNotContain("prefab_1\n        Head", game.WaitForScreen("TxtCombo: \"X"));
                // Taps that count toward the roll leave no fail mark; each triplet eighth counts toward the total.
                string rolled = game.WaitForScreen("TxtCombo: \"X6\"");
                Assert.DoesNotContain("      failedPrefab", rolled);
                Assert.Contains("TxtTotalScore: \"16\"", rolled);
                Assert.Contains("TxtMiss: \"0+0\"", game.WaitForScreen("MusicName: \"Rhythm Cut Time\"", 20));
            }
        }

        [Fact]
        public void EnduranceLoopsUntilTheLastHeart()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                OpenPkSong(game, "BtnEndurance", false);
                game.HitAt(1.0, 1.5, 2.0, 2.5, 3.0, 3.5, 4.0, 4.5);
                game.WaitForLine("next loop");
                string screen = game.Show();
                Assert.Contains("[UIPkEnduranceForm]", screen);
                Assert.Contains("ImgHearts0 [image ImgHeart]\n  ImgHearts1 [image ImgHeart]\n  ImgHearts2 [image ImgHeart]", screen);
                string result = game.WaitForScreen("MusicName: \"Endurance 80\"", 20);
                Assert.Contains("[UIPkResultForm]", result);
                server.WaitForLine("POST /yg/game/v2/addGameRecord");
            }
        }
    }
}
