using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// D1-D3 and C4-C7: the textbook course, its play modes and the delay, sound and speed settings.
    /// </summary>
    public class CourseTests
    {
        /// <summary>Chart times of song 1001, First Beats</summary>
        private static readonly double[] FirstBeats = { 1.0, 1.5, 2.0, 2.5, 3.0, 3.5, 4.0, 4.5 };

        /// <summary>
        /// Walks from the course levels into the beginner lessons and songs. The beginner level has
        /// no lock and the middle one has one, and lesson 3 is marked locked. The two locked songs
        /// answer with different tips, picked by button 1 in the basic list and button 0 in lesson
        /// 3.
        /// </summary>
        [Fact]
        public void BrowseLevelsLessonsAndSongs()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("click BtnCourse");
                // Waits for the level list request in the server log, so the lock icons are read
                // only after the list was asked for.
                server.WaitForLine("GET /yg/game/course/level/list");
                game.Send("wait 0.3");
                string levels = game.WaitForScreen("TxtHighLock");
                Assert.DoesNotContain("ImgLockPrimary", levels);
                Assert.Contains("ImgLockMiddle", levels);
                game.Send("click BtnInitiation");
                string list = game.WaitForScreen("TxtName: \"Eighth Steps\"");
                Assert.Contains("TxtTitle: \"Textbook Tracks - Beginner\"", list);
                // The lesson 3 row must be followed directly by its lock icon in the printed tree.
                Assert.Contains("TxtName: \"Lesson 3: VIP grooves\"\n      ImgLock", list);
                game.Send("click BtnPractice");
                game.WaitForScreen("TxtName: \"Steady Practice\"");
                game.Send("click UICourseItem 2");
                game.Send("click BtnBasic");
                game.WaitForScreen("TxtName: \"Locked Groove\"");
                game.Send("click 1");
                game.Tip("This song is not unlocked yet");
                game.Send("click UICourseItem 3");
                // Button 0 of lesson 3 must be Locked Groove, showing its lock.
                game.WaitForScreen("0 [button]\n        TxtName: \"Locked Groove\"\n        ImgLock");
                game.Send("wait 0.3");
                game.Send("click 0");
                game.Tip("Not unlocked yet");
            }
        }

        /// <summary>
        /// Plays song 1001 once in game, king and spectrum mode. Each pair holds the button that
        /// starts the mode and the form it must open.
        /// </summary>
        [Fact]
        public void PlayASongInEachModeToAScore()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("plug");
                game.OpenCourseLevel();
                foreach (string[] mode in new[] { new[] { "BtnGameMode", "UIAlienMainForm" }, new[] { "BtnKingMode", "UIKingModeForm" }, new[] { "BtnSpectrumMode", "UISpectrumModeForm" } })
                {
                    game.Send("click " + mode[0]);
                    game.Send("click 0");
                    // All eight hits, at the First Beats chart times, are queued before the mode's
                    // form is checked.
                    game.HitAt(FirstBeats);
                    game.WaitForScreen("[" + mode[1] + "]");
                    // The result may take up to 20 seconds, and matching only the start of
                    // TxtMaxCombo waits for the result whatever the combo.
                    string result = game.WaitForScreen("TxtMaxCombo: \"X", 20);
                    string score = result.Split('\n').First((line) => line.Contains("Score: \""));
                    // Eight hits on eight notes must give no misses and a combo of 8, with a score
                    // of 12 to 16 out of 16.
                    Assert.Contains("TxtMiss: \"0+0\"", result);
                    Assert.Contains("TxtMaxCombo: \"X8\"", result);
                    Assert.Matches("Score: \"1[2-6]/16\"", score);
                    if (mode[0] == "BtnGameMode")
                    {
                        // The ranking is checked only after game mode, where the default account
                        // appears as Drummer.
                        Assert.Contains("TxtName: \"Drummer\"", game.WaitForScreen("UIResultRankingItem"));
                    }
                    game.Send("click BtnClose");
                    // Closing the result returns to the song list, and its first song button marks
                    // the list as ready for the next mode.
                    game.WaitForScreen("      0 [button]");
                }
                // There is one record post per mode, while the chart is downloaded just once for
                // all three modes.
                Assert.Equal(3, server.Lines.Count((line) => line.Contains("POST /yg/game/v2/addRecord")));
                Assert.Equal(1, server.Lines.Count((line) => line.Contains("GET /files/charts/course1001.json")));
            }
        }

        /// <summary>
        /// Opens lesson item 2, Across the Line, in game mode and reads the playing screen without
        /// any hits.
        /// </summary>
        [Fact]
        public void TheScoreShowsItsMarksWhileASongPlays()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("plug");
                game.OpenCourseLevel();
                game.Send("click UICourseItem 2");
                game.WaitForScreen("TxtName: \"Across the Line\"");
                game.Send("click BtnGameMode");
                game.Send("click 0");
                // The last quarter of the first bar is tied across the bar line; its bullet shows ahead of its hit.
                string playing = game.WaitForScreen("      prefab_4\n        Head\n        Tie\n        Bullet\n      setionLine\n");
                // Exactly one Tie node may be on screen, and no Rest node at all.
                Assert.Single(playing.Split('\n'), (line) => line.Trim() == "Tie");
                Assert.DoesNotContain("Rest", playing);
            }
        }

        /// <summary>
        /// A chart in the save's music folder that is not base64 must be fetched again rather than
        /// end the round.
        /// </summary>
        [Fact]
        public void AChartThatFailsToDecodeIsFetchedAgain()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                // The broken chart and an empty mp3 are written into the running game's save
                // folder before the song is opened.
                Directory.CreateDirectory(Path.Combine(game.SaveDir, "music"));
                File.WriteAllText(Path.Combine(game.SaveDir, "music", "course1001.json"), "not base64 {");
                File.WriteAllText(Path.Combine(game.SaveDir, "music", "course1001.mp3"), "");
                game.OpenCourseLevel();
                game.Send("click BtnKingMode");
                game.Send("click 0");
                game.WaitForScreen("Failed to decode the score, downloading again");
                // The king mode form must open within 20 seconds once the chart has been
                // downloaded again.
                game.WaitForScreen("[UIKingModeForm]", 20);
                server.WaitForLine("GET /files/charts/course1001.json");
            }
        }

        /// <summary>
        /// The server gets a data folder with only the catalog and empty chart and audio folders,
        /// so first the chart and then the song is missing. Nothing the game fails to get may be
        /// written to its music folder, and adding each file lets loading go on.
        /// </summary>
        [Fact]
        public void AChartOrSongTheServerLacksIsNotKept()
        {
            string data = Directory.CreateTempSubdirectory("server-data").FullName;
            string given = Path.Combine(ChildProcess.RepoRoot, "stubs", "GameServer", "data");
            File.Copy(Path.Combine(given, "catalog.json"), Path.Combine(data, "catalog.json"));
            Directory.CreateDirectory(Path.Combine(data, "files", "charts"));
            Directory.CreateDirectory(Path.Combine(data, "files", "audio"));
            // Port 0 makes the server use a free port, and --data points it at the trimmed folder.
            using (ServerProcess server = new ServerProcess(0, "--data " + data))
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.OpenCourseLevel();
                game.Send("click BtnKingMode");
                game.Send("click 0");
                // The first retry text shows while the chart is missing, and no chart file may
                // have been kept.
                game.WaitForScreen("正在重试第1次");
                Assert.False(File.Exists(Path.Combine(game.SaveDir, "music", "course1001.json")));
                File.Copy(Path.Combine(given, "files", "charts", "course1001.json"), Path.Combine(data, "files", "charts", "course1001.json"));
                // Once the chart is in place, the game moves on to the audio request, which fails
                // the same way until the mp3 is copied in.
                server.WaitForLine("GET /files/audio/course1001.mp3");
                game.WaitForScreen("正在重试第");
                Assert.False(File.Exists(Path.Combine(game.SaveDir, "music", "course1001.mp3")));
                File.Copy(Path.Combine(given, "files", "audio", "course1001.mp3"), Path.Combine(data, "files", "audio", "course1001.mp3"));
                game.WaitForScreen("[UIKingModeForm]", 20);
            }
        }

        /// <summary>
        /// A pause and resume in game and king mode must keep the hits so far: the combo has
        /// reached 2 before the pause, and the final maximum combo is still 8.
        /// </summary>
        [Fact]
        public void APauseKeepsTheScoreSoFar()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("plug");
                game.OpenCourseLevel();
                foreach (string mode in new[] { "BtnGameMode", "BtnKingMode" })
                {
                    game.Send("click " + mode);
                    game.Send("click 0");
                    game.HitAt(FirstBeats);
                    game.WaitForScreen("TxtCombo: \"X2\"");
                    game.Send("click BtnPause");
                    game.Send("click BtnPlay");
                    Assert.Contains("TxtMaxCombo: \"X8\"", game.WaitForScreen("TxtMaxCombo: \"X", 20));
                    game.Send("click BtnClose");
                    game.WaitForScreen("      0 [button]");
                }
            }
        }

        /// <summary>
        /// The corrupt chart keeps the loading form up with its decode message, so the order of
        /// forms can be read.
        /// </summary>
        [Fact]
        public void TheLoadingFormOpensAboveTheSongList()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                Directory.CreateDirectory(Path.Combine(game.SaveDir, "music"));
                File.WriteAllText(Path.Combine(game.SaveDir, "music", "course1001.json"), "not base64 {");
                File.WriteAllText(Path.Combine(game.SaveDir, "music", "course1001.mp3"), "");
                // A hit-nail round makes the loading form before the song list exists.
                HitNailTests.OpenStyles(game, "BtnEartrain", "UIHitNailMusicNameItem");
                // Plays the first hit-nail song and leaves it by BtnBack through its result and
                // list forms. The last two closes go back so that OpenCourseLevel finds the main
                // form.
                game.Send("click UIHitNailMusicNameItem 1");
                game.WaitForScreen("BtnBack [button]");
                game.Send("click BtnBack");
                game.WaitForScreen("[UIHitNailResultForm]");
                game.Send("click BtnClose");
                game.WaitForScreen("[UIHitNailListForm]");
                game.Send("click BtnClose");
                game.Send("click BtnClose");
                // The song list hides the course choice beneath it, then opens the loading form on top.
                game.OpenCourseLevel();
                game.Send("click BtnKingMode");
                game.Send("click 0");
                string loading = game.WaitForScreen("Failed to decode the score, downloading again");
                // In the printed screen, the song list must come before the loading form, and the
                // screen text is the assertion message.
                Assert.True(loading.IndexOf("[UIGameListForm]") < loading.IndexOf("[UIGameLoading]"), loading);
            }
        }

        /// <summary>
        /// Keeps one save folder across two game runs. Out-of-range typed values are refused with
        /// tips, and the slider value is saved to the server and comes back after a restart.
        /// </summary>
        [Fact]
        public void CalibrateTheMidiDelay()
        {
            using (ServerProcess server = new ServerProcess())
            {
                string save = GameProcess.LoggedOn();
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    game.WaitForScreen("[UIMainForm]");
                    game.Send("click BtnDelaySetting");
                    game.WaitForScreen("[UISignalConditioningForm]");
                    game.Send("type TxtValue 2500");
                    // TipShown does not wait for the tip to close, so the slider is read at 2000
                    // while the tip may still be up. The 1.2 second wait then lets the tip go
                    // before the next value.
                    game.TipShown("Value too large (max 2000 ms)");
                    Assert.Contains("SignalConditionSlider [slider 2000]", game.Show());
                    game.Send("wait 1.2");
                    game.Send("type TxtValue -2500");
                    game.Tip("Value too small (min -2000 ms)");
                    game.Send("slide SignalConditionSlider 120");
                    Assert.Contains("TxtValue [input] \"120\"", game.Show());
                    game.Send("click BtnSave");
                    game.Tip("Saved successfully");
                    server.WaitForLine("POST /yg/game/midi/config");
                    // Quit waits up to 10 seconds for the game to exit before the second run uses
                    // the same save.
                    game.Quit();
                }
                using (GameProcess game = new GameProcess(server.Url, save))
                {
                    game.WaitForScreen("[UIMainForm]");
                    // Searching from three lines before the end skips the older lines from the
                    // first run, while a request logged just before this call can still match.
                    server.WaitForLine("GET /yg/game/midi/config", server.Lines.Length - 3);
                    game.Send("wait 0.5");
                    game.Send("click BtnDelaySetting");
                    // The value 120 saved in the first run must show again in the new game.
                    game.WaitForScreen("TxtValue [input] \"120\"");
                }
            }
        }

        /// <summary>
        /// Opens the delay panel during king mode play and checks that both BtnAdd presses and a
        /// slider drag save.
        /// </summary>
        [Fact]
        public void AdjustTheDelayDuringPlay()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.OpenCourseLevel();
                game.Send("click BtnKingMode");
                game.Send("click 0");
                game.WaitForScreen("BtnDelay: \"Delay\"");
                game.Send("click BtnDelay");
                game.WaitForScreen("SignalConditionSlider [slider 0]");
                // Starting at 0, two presses of BtnAdd give 10, so each press adds 5.
                game.Send("click BtnAdd");
                game.Send("click BtnAdd");
                game.Tip("Saved successfully");
                Assert.Contains("TxtValue: \"10\"", game.Show());
                // Sliding to -40 and then dragging saves again, and at least two config posts must
                // reach the server.
                game.Send("slide SignalConditionSlider -40");
                game.Send("drag SignalConditionSlider");
                game.Tip("Saved successfully");
                Assert.Contains("TxtValue: \"-40\"", game.Show());
                Assert.True(server.Lines.Count((line) => line.Contains("POST /yg/game/midi/config")) >= 2);
            }
        }

        /// <summary>
        /// LoggedOn writes VoiceOn False, so after the switch and confirm the saved PlayerPrefs
        /// must read True, and the sound form must be gone.
        /// </summary>
        [Fact]
        public void VoiceSettingIsKept()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.OpenCourseLevel();
                game.Send("click BtnKingMode");
                game.Send("click 0");
                game.WaitForScreen("BtnSoundSetting [button]");
                game.Send("click BtnSoundSetting");
                game.WaitForScreen("[UISoundSettingForm]");
                game.Send("click BtnSwitch");
                game.Send("click BtnConfirm");
                game.WaitForScreen("[UIKingModeForm]");
                Assert.DoesNotContain("[UISoundSettingForm]", game.Show());
                Assert.Contains("\"VoiceOn\": \"True\"", game.Prefs);
            }
        }

        /// <summary>
        /// The spectrum mode speed starts at 1.0 and moves in steps of 0.1: one add gives 1.1 with
        /// a BPM of 132, and two minus presses then give 0.9.
        /// </summary>
        [Fact]
        public void ChangeThePlaybackSpeed()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.OpenCourseLevel();
                game.Send("click BtnSpectrumMode");
                game.Send("click 0");
                game.WaitForScreen("TxtSpeed: \"1.0\"");
                game.Send("click BtnAddSpeed");
                string screen = game.WaitForScreen("TxtSpeed: \"1.1\"");
                Assert.Contains("TxtBpm: \"132\"", screen);
                game.Send("click BtnMinusSpeed");
                game.Send("click BtnMinusSpeed");
                game.WaitForScreen("TxtSpeed: \"0.9\"");
            }
        }
    }
}
