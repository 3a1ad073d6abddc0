using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A1: the launch form shows the preload progress and the log-on procedure is entered; with
    /// the server down it shows the retry text and connects once the server is up.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void LaunchPreloadsThenEntersLogOn()
        {
            using (ServerProcess server = new ServerProcess())
            using (GameProcess game = new GameProcess(server.Url))
            {
                string screen = game.WaitForScreen("%\"");
                Assert.Contains("[UILaunchForm]", screen);
                game.WaitForLine("预加载完毕");
                game.WaitForLine("进入流程 ProcedureLogOn");
                Assert.DoesNotContain("[UILaunchForm]", game.Show());
            }
        }

        [Fact]
        public void LaunchRetriesUntilServerIsUp()
        {
            int port = ServerProcess.FreePort();
            using (GameProcess game = new GameProcess("http://127.0.0.1:" + port))
            {
                string screen = game.WaitForScreen("正在重试第 1 次");
                Assert.Contains("BtnExit [button]", screen);
                using (ServerProcess server = new ServerProcess(port))
                {
                    game.WaitForLine("进入流程 ProcedurePreload");
                    game.WaitForLine("进入流程 ProcedureLogOn");
                }
            }
        }
    }
}
