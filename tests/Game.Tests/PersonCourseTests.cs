/*
 * Walks the personal courses from category to level, tier, course and songs, then plays two songs
 * and checks each result and its ranking. OpenGradeOne is the shared navigation; each of its
 * clicks waits for a name that only the next list shows, so no click lands on a list still
 * loading. The play test runs both songs in one loop with their item, note total and hit times,
 * and counts the game records posted to the server.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// G1-G2: the personal courses.
    /// </summary>
    public class PersonCourseTests
    {
        /// <summary>
        /// From the main form to the tiers of the first level of the Grade Exam category.
        /// </summary>
        private static void OpenGradeOne(GameProcess game)
        {
            game.WaitForScreen("[UIMainForm]");
            game.Send("click BtnPersonCourse");
            game.WaitForScreen("TxtName: \"Organization\"");
            // The first category opens its levels; "Grade 2" shows that list has loaded.
            game.Send("click UIPersonCourseItem 1");
            game.WaitForScreen("TxtName: \"Grade 2\"");
            // The first level opens the tiers, down to "Advanced".
            game.Send("click UIPersonCourseItem2 1");
            game.WaitForScreen("TxtName: \"Advanced\"");
        }

        [Fact]
        public void BrowseCategoriesLevelsTiersCoursesAndSongs()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                OpenGradeOne(game);
                Assert.Contains("TxtTitle: \"Select Level - Grade 1\"", game.Show());
                game.Send("click UIPersonCourseLevelItem 1");
                string list = game.WaitForScreen("TxtName: \"Eighth Steps\"");
                Assert.Contains("TxtTitle: \"Beginner- Grade 1\"", list);
                Assert.Contains("TxtName: \"Course B: Rests\"", list);
                game.Send("click BtnPractice");
                game.WaitForScreen("TxtName: \"Steady Practice\"");
                // The second course has no songs: Practice gives a tip and no song list opens.
                game.Send("click UICourseItem 2");
                game.WaitForScreen("TxtName: \"Take a Rest\"");
                game.Send("click BtnPractice");
                game.Tip("Coming soon, stay tuned");
                Assert.DoesNotContain("UISongItem", game.Show());
            }
        }

        [Fact]
        public void PlayAPersonalSongToAScore()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                // Plug is sent on the main form, before the courses are opened.
                game.Send("plug");
                OpenGradeOne(game);
                game.Send("click UIPersonCourseLevelItem 1");
                game.WaitForScreen("TxtName: \"First Beats\"");
                // Each result's ranking is the song's board (First Beats, then Eighth Steps), and holds the round just played.
                var songs = new[] { (1, 16, new[] { 1.0, 1.5, 2.0, 2.5, 3.0, 3.5, 4.0, 4.5 }), (2, 18, new[] { 1.0, 1.5, 2.0, 2.25, 2.5, 3.0, 3.25, 3.5, 4.0 }) };
                foreach ((int item, int total, double[] times) in songs)
                {
                    game.Send("click UISongItem " + item);
                    game.HitAt(times);
                    game.WaitForScreen("[UIPersonGameForm]");
                    string result = game.WaitForScreen("UIResultRankingItem", 20);
                    // Reads the score over this song's note total, 16 for the first and 18 for the
                    // second.
                    int score = int.Parse(Regex.Match(result, "Score: \"(\\d+)/" + total + "\"").Groups[1].Value);
                    // Three quarters of the total by integer division: 12 of 16, and 18 * 3 / 4 =
                    // 13 of 18.
                    Assert.InRange(score, total * 3 / 4, total);
                    // Pass rate is truncated, so 15 of 16 must show 93%.
                    Assert.Contains("Passrate: \"" + score * 100 / total + "%\"", result);
                    Assert.Contains("ListStar1 [image ImgStarLight]", result);
                    Assert.Contains("TxtMiss: \"0+0\"", result);
                    // Max combo equals the number of scripted hits, 8 and then 9, so no hit may
                    // break the combo.
                    Assert.Contains("TxtMaxCombo: \"X" + times.Length + "\"", result);
                    Assert.Contains("TxtRank: \"1\"\n      TxtName: \"Drummer\"\n      TxtScore: \"" + score + "\"", result);
                    game.Send("click BtnClose");
                    game.WaitForScreen("UISongItem");
                }
                // Exactly one game record is posted for each of the two rounds.
                Assert.Equal(2, server.Lines.Count((line) => line.Contains("POST /yg/game/v2/addGameRecord")));
            }
        }
    }
}
