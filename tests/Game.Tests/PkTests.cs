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
        private static void OpenPkSong(GameProcess game, string mode, bool hasLevels = true)
        {
            game.WaitForScreen("[UIMainForm]");
            game.Send("plug");
            game.Send("click BtnPKCourse");
            game.WaitForScreen("[UIPkCourseSelectForm]");
            game.Send("click " + mode);
            if (hasLevels)
            {
                game.WaitForScreen("UIPkCourseSelectItem");
                game.Send("click UIPkCourseSelectItem 1");
            }
            game.WaitForScreen("UIPkCourseItem");
            game.Send("click UIPkCourseItem");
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
