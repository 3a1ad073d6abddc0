/*
 * Plays First Beats once to give the player a record, then checks the ranking boards and one
 * song's ranking, the practice records before and after a round, and the help centre.
 * PlayFirstBeats does the round and waits for the server to log the posted record before it closes
 * the forms, so the boards and records read afterwards include it. It ends on the main form, where
 * each test goes on.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// I1-I3: the rankings, the practice records and the help centre.
    /// </summary>
    public class RankingTests
    {
        /// <summary>Plays First Beats (lesson 1 of the beginner level) once, then closes the forms back to the main form.</summary>
        private static void PlayFirstBeats(ServerProcess server, GameProcess game)
        {
            game.WaitForScreen("[UIMainForm]");
            game.Send("plug");
            game.OpenCourseLevel();
            game.Send("click BtnGameMode");
            // The level's songs are items named by index, and 0 is the first.
            game.Send("click 0");
            game.HitAt(1.0, 1.5, 2.0, 2.5, 3.0, 3.5, 4.0, 4.5);
            game.WaitForScreen("TxtMaxCombo: \"X", 20);
            // Waits for the record's post before closing, so later boards hold this round.
            server.WaitForLine("POST /yg/game/v2/addRecord");
            game.Send("click BtnClose");
            // The song list must be back before the next two closes, which return to the main
            // form.
            game.WaitForScreen("      0 [button]");
            game.Send("click BtnClose");
            game.Send("click BtnClose");
        }

        [Fact]
        public void BrowseTheBoardsAndASongsRanking()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                PlayFirstBeats(server, game);
                game.Send("click BtnRanking");
                string board = game.WaitForScreen("UIRankingItem");
                Assert.Contains("ImgRanking [image Sprites1]", board);
                Assert.Contains("TxtNick: \"Drummer\"\n  TxtCourseLevel: \"Beginner\"\n  TxtCourseName: \"Lesson 1: Quarters\"", board);
                // The board offers 12 selection items, one line each in the dump.
                Assert.Equal(12, board.Split('\n').Count((line) => line.Contains("UIRankSelectItem")));
                game.Send("click UIRankTabItem 2");
                game.WaitForScreen("TxtMusic: \"First Beats\"");
                game.Send("click UIRankingSingleItem");
                string song = game.WaitForScreen("TxtScore: \"");
                Assert.Contains("ImgRanking [image Sprites1]", song);
                Assert.Contains("btnReturn [button]", song);
                game.Send("click btnReturn");
                game.WaitForScreen("TxtMusic: \"First Beats\"");
                // The twelfth selection has no entry for this player, so it shows the not-ranked
                // text.
                game.Send("click UIRankSelectItem 12");
                game.WaitForScreen("TxtNotOnRank: \"Not ranked\"");
                // With the twelfth selection the tab named in the string is marked, and its list
                // is requested as type=1.
                game.WaitForScreen("TxtName: \"练耳模式\"\n      ImgSelected");
                server.WaitForLine("GET /yg/game/v2/curriculum/rank/list?type=1");
            }
        }

        [Fact]
        public void PracticeRecordsAfterARound()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("click BtnRecord");
                game.WaitForScreen("TxtContent: \"No practice records yet\"");
                // With no records yet a dialog shows; confirming it leaves the record form closed.
                game.Send("click BtnConfitm");
                game.Send("wait 1");
                Assert.DoesNotContain("[UIRecordForm]", game.Show());
                PlayFirstBeats(server, game);
                game.Send("click BtnRecord");
                string records = game.WaitForScreen("UIStatisticsItem");
                // Takes the hit count, 1 to 8, from the summary row, whose time must be 5 to 9
                // seconds.
                string hits = Regex.Match(records, "TxtCount: \"([1-8])\"\n  TxtTime: \"00:00:0[5-9]\"").Groups[1].Value;
                // The First Beats row must repeat that hit count and time and show a play count of
                // 1.
                Assert.Matches("TxtMode: \"First Beats\"\n      TxtHits: \"" + hits + "\"\n      TxtTime: \"00:00:0[5-9]\"\n      TxtCount: \"1\"", records);
            }
        }

        [Fact]
        public void ReadTheHelpCentre()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("click BtnHelp");
                string help = game.WaitForScreen("UIHelpItem");
                Assert.Contains("helpTitle: \"How do I play a song?\"", help);
                // Three help items are listed and none is marked until one is clicked.
                Assert.Equal(3, help.Split('\n').Count((line) => line.Contains("UIHelpItem")));
                Assert.DoesNotContain("ImgSelected", help);
                game.Send("click UIHelpItem 2");
                help = game.WaitForScreen("helpTitle: \"Why are my hits late?\"");
                Assert.Contains("helpText: \"Set the delay under Delay until the test hits land on the beat.\"", help);
                // Clicking the second item shows its answer and marks that question as selected.
                Assert.Contains("TxtQuestion: \"Why are my hits late?\"\n      ImgSelected", help);
            }
        }
    }
}
