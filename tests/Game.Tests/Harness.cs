using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// A child process whose output lines are collected as they come.
    /// </summary>
    public abstract class ChildProcess : IDisposable
    {
        private readonly List<string> mLines = new List<string>();
        protected Process Process;

        public static string RepoRoot
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Program.sln")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        protected void Start(string dll, string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(dll)
            };
            Process = Process.Start(info);
            Process.OutputDataReceived += (s, e) => { if (e.Data != null) { lock (mLines) { mLines.Add(e.Data); } } };
            Process.ErrorDataReceived += (s, e) => { if (e.Data != null) { lock (mLines) { mLines.Add(e.Data); } } };
            Process.BeginOutputReadLine();
            Process.BeginErrorReadLine();
        }

        public string[] Lines
        {
            get { lock (mLines) { return mLines.ToArray(); } }
        }

        /// <summary>
        /// Waits until a line from index on contains the text; returns that line's index.
        /// </summary>
        public int WaitForLine(string text, int from = 0, double seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                string[] lines = Lines;
                for (int i = from; i < lines.Length; i++)
                {
                    if (lines[i].Contains(text))
                    {
                        return i;
                    }
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("no line with \"" + text + "\" in:\n" + string.Join("\n", Lines.Skip(from)));
        }

        public void Dispose()
        {
            try
            {
                if (!Process.HasExited)
                {
                    Process.Kill(true);
                }
            }
            catch (InvalidOperationException)
            {
            }
            Process.Dispose();
        }
    }

    /// <summary>
    /// The server stand-in on a loopback port.
    /// </summary>
    public sealed class ServerProcess : ChildProcess
    {
        public string Url { get; private set; }

        public ServerProcess(int port = 0, string extraArgs = "")
        {
            Url = "http://127.0.0.1:" + (port == 0 ? FreePort() : port);
            Start(Path.Combine(RepoRoot, "stubs", "GameServer", "bin", "Debug", "net10.0", "GameServer.dll"), "--urls " + Url + " " + extraArgs);
            WaitForLine("Now listening");
        }

        /// <summary>
        /// Posts the form to an API path as a client would; returns the payload the envelope carries.
        /// </summary>
        public string Api(string path, params string[] keysAndValues)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                form[keysAndValues[i]] = keysAndValues[i + 1];
            }
            using (HttpClient client = new HttpClient())
            {
                string reply = client.PostAsync(Url + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
                return JsonDocument.Parse(reply).RootElement.GetProperty("Value").GetString();
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The game as the README starts it, driven through its console.
    /// </summary>
    public sealed class GameProcess : ChildProcess
    {
        public string SaveDir { get; private set; }

        public GameProcess(string serverUrl, string saveDir = null, string extraArgs = "")
        {
            SaveDir = saveDir ?? Directory.CreateTempSubdirectory("game-save").FullName;
            Environment.SetEnvironmentVariable("LANG", "C");
            Start(Path.Combine(RepoRoot, "start", "bin", "Debug", "net10.0", "Start.dll"), "--server " + serverUrl + " --save \"" + SaveDir + "\" " + extraArgs);
        }

        /// <summary>
        /// A new save folder whose PlayerPrefs hold the given keys, as an earlier run left them.
        /// </summary>
        public static string SaveWith(params string[] keysAndValues)
        {
            string dir = Directory.CreateTempSubdirectory("game-save").FullName;
            List<string> pairs = new List<string>();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                pairs.Add("\"" + keysAndValues[i] + "\": \"" + keysAndValues[i + 1] + "\"");
            }
            File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{" + string.Join(",", pairs) + "}");
            return dir;
        }

        /// <summary>
        /// A save folder of the account that logs on by itself, in English.
        /// </summary>
        public static string LoggedOn(string mobile = "13800000001", string pwd = "123456")
        {
            return SaveWith("ShowDealForm", "true", "Language", "English", "Mobile", mobile, "Pwd", Md5(pwd), "VoiceOn", "False");
        }

        /// <summary>
        /// The password as a log-on saves it: its MD5 in lower-case hex.
        /// </summary>
        public static string Md5(string pwd)
        {
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(pwd))).ToLower();
        }

        /// <summary>
        /// Strikes the drum on each chart time of the song that is about to play.
        /// </summary>
        public void HitAt(params double[] seconds)
        {
            foreach (double second in seconds)
            {
                Send("note 38 at " + second.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// From the main form to the songs of the first lesson of a course level.
        /// </summary>
        public string OpenCourseLevel(string level = "BtnInitiation")
        {
            WaitForScreen("[UIMainForm]");
            Send("click BtnCourse");
            WaitForScreen("[UICourseSelect]");
            Send("click " + level);
            return WaitForScreen("      0 [button]");
        }

        public string Prefs
        {
            get { return File.ReadAllText(Path.Combine(SaveDir, "PlayerPrefs.json")); }
        }

        public bool Exited(double seconds = 10)
        {
            return Process.WaitForExit((int)(seconds * 1000));
        }

        public void Send(string command)
        {
            Process.StandardInput.WriteLine(command);
            Process.StandardInput.Flush();
        }

        /// <summary>
        /// What the console's show prints, between its first and last line.
        /// </summary>
        public string Show()
        {
            int from = Lines.Length;
            Send("show");
            int start = WaitForLine("== show ==", from);
            int end = WaitForLine("== end ==", start);
            return string.Join("\n", Lines.Skip(start + 1).Take(end - start - 1));
        }

        /// <summary>
        /// Shows until the screen holds the text; returns that screen.
        /// </summary>
        public string WaitForScreen(string text, double seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            string screen = string.Empty;
            while (DateTime.Now < end)
            {
                screen = Show();
                if (screen.Contains(text))
                {
                    return screen;
                }
                Thread.Sleep(200);
            }
            throw new TimeoutException("no \"" + text + "\" on the screen:\n" + screen);
        }

        private int mNextTipLine;

        /// <summary>
        /// Waits for the tip form to show the text (it logs each tip, which stays a second only).
        /// </summary>
        public void TipShown(string text)
        {
            mNextTipLine = WaitForLine("tip: " + text, mNextTipLine) + 1;
        }

        /// <summary>
        /// Waits for the tip form to show the text, then for it to close.
        /// </summary>
        public void Tip(string text)
        {
            TipShown(text);
            Send("wait 1.2");
        }

        public void Quit()
        {
            Send("quit");
            Process.WaitForExit(10000);
        }
    }
}
