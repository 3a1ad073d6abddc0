/*
 * Opens the metronome form from the main form, sets tempo, beats and rhythm, and checks how the
 * tabs and the slider follow the device's report, that Start keeps a setting and that closing
 * without starting brings the kept one back. Selected builds the dump text of a tab button with
 * its ImgSelected child indented under it, so a wait on it ends only once that tab is marked.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// C3: the metronome setting, written to the virtual "小嗨" device and shown from its report.
    /// </summary>
    public class MetronomeTests
    {
        /// <summary>
        /// For "BtnBeatsOne" gives the button line, a newline and six-space ImgSelected, matching
        /// only a selected tab.
        /// </summary>
        private static string Selected(string tab)
        {
            return tab + " [button]\n      ImgSelected";
        }

        [Fact]
        public void DeviceReportsTheSettingStartKeepsItCloseRestoresIt()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url, GameProcess.LoggedOn()))
            {
                game.WaitForScreen("[UIMainForm]");
                game.Send("click BtnMetronome");
                game.WaitForScreen("[UIMetronomeSettingForm]");
                // Slider position 12 is shown as 120 BPM, as checked at the end; 6 gives 60.
                game.Send("slide SlBpm 12");
                game.Send("click BtnBeatsThree");
                game.Send("click BtnRhythmsTwo");
                // Only the device's report moves the tabs.
                Assert.Contains(Selected("BtnBeatsThree"), game.WaitForScreen(Selected("BtnRhythmsTwo")));
                // Start keeps 120 BPM, three beats and the second rhythm as the running setting.
                game.Send("click BtnStart");
                game.Send("click BtnMetronome");
                game.Send("slide SlBpm 6");
                game.Send("click BtnBeatsOne");
                Assert.Contains("TxtBpm: \"60\"", game.WaitForScreen(Selected("BtnBeatsOne")));
                // Closing without Start drops the 60 BPM, one-beat change, so reopening must show
                // the started setting again.
                game.Send("click BtnClose");
                game.Send("click BtnMetronome");
                string screen = game.WaitForScreen(Selected("BtnBeatsThree"));
                Assert.Contains("SlBpm [slider 12]", screen);
                Assert.Contains("TxtBpm: \"120\"", screen);
                Assert.Contains(Selected("BtnRhythmsTwo"), screen);
            }
        }
    }
}
