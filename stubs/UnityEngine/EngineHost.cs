// Stand-in for the Unity engine (part: the host API): the player loop that the start program and the tests drive.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Not Unity API: what the start program, the tests and the plug-in stand-ins use to run the engine.</summary>
    public static class EngineHost
    {
        private static string s_saveFolder;
        private static string s_resourcesFolder;
        private static readonly List<Action> s_frameCallbacks = new List<Action>();
        private static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
        private static double s_lastFrame = -1;
        internal static bool s_inRun;
        internal static double s_waitUntil;
        internal static int s_shutdowns;
        internal const double FrameSeconds = 1.0 / 60.0;

        internal static double Now { get { return s_clock.Elapsed.TotalSeconds; } }

        /// <summary>Application.persistentDataPath and the PlayerPrefs file.</summary>
        public static string SaveFolder
        {
            get
            {
                return s_saveFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityPlayer");
            }
            set
            {
                s_saveFolder = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>Where Resources looks for view files (path + ".json").</summary>
        public static string ResourcesFolder
        {
            get { return s_resourcesFolder ?? Path.Combine(Directory.GetCurrentDirectory(), "data", "Resources"); }
            set { s_resourcesFolder = value; }
        }

        /// <summary>One frame: Starts, Update, frame callbacks, coroutines, LateUpdate, end-of-frame coroutines, Destroys.</summary>
        public static void RunFrame()
        {
            double now = Now;
            float dt = s_lastFrame < 0 ? (float)FrameSeconds : (float)Math.Min(now - s_lastFrame, 1.0 / 3.0);
            s_lastFrame = now;
            Time.s_deltaTime = dt;
            Time.s_time += dt;
            Runtime.Frame++;
            Runtime.InFrame = true;
            Runtime.PastEndOfFrame = false;
            Input.BeginFrame();
            Audio.Advance(dt);
            Runtime.RunStarts();
            Runtime.RunMessage("Update");
            EventSystems.EventSystem.UpdateSelected();
            foreach (Action callback in s_frameCallbacks.ToArray())
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            Runtime.TickCoroutines(false);
            Runtime.RunMessage("LateUpdate");
            Runtime.TickCoroutines(true);
            Runtime.PastEndOfFrame = true;
            Runtime.ProcessDestroys();
            Input.EndFrame();
            Runtime.InFrame = false;
            if (Application.s_quitRequested)
            {
                Runtime.Shutdown();
                s_shutdowns++;
            }
        }

        /// <summary>Real-time loop at about 60 frames a second. Input lines are console commands, applied one
        /// between two frames; `wait` holds back the next command, not the frames. At the end of the input the
        /// queued commands are applied, then the program quits. Application.Quit ends the loop.</summary>
        public static void Run(TextReader input)
        {
            var queue = new ConcurrentQueue<string>();
            int eof = 0;
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = input.ReadLine()) != null) queue.Enqueue(line);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                Volatile.Write(ref eof, 1);
            });
            reader.IsBackground = true;
            reader.Start();
            int shutdowns = s_shutdowns;
            s_inRun = true;
            s_waitUntil = 0;
            try
            {
                while (s_shutdowns == shutdowns)
                {
                    double start = Now;
                    if (start >= s_waitUntil)
                    {
                        bool ended = Volatile.Read(ref eof) == 1;
                        if (queue.TryDequeue(out string line)) Execute(line);
                        else if (ended) Application.Quit();
                    }
                    RunFrame();
                    double rest = FrameSeconds - (Now - start);
                    if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
                }
            }
            finally
            {
                s_inRun = false;
            }
        }

        /// <summary>Applies one console command (see README.md).</summary>
        public static void Execute(string line) { ConsoleCommands.Execute(line); }

        /// <summary>Adds a console command, dispatched by its first word; the handler gets the words after it.</summary>
        public static void RegisterCommand(string name, Action<string[]> handler) { ConsoleCommands.Custom[name] = handler; }

        /// <summary>Called once a frame, after Update.</summary>
        public static void AddFrameCallback(Action callback) { s_frameCallbacks.Add(callback); }

        /// <summary>`wait` outside Run: frames run in real time for that long.</summary>
        internal static void RunFramesFor(double seconds)
        {
            double end = Now + seconds;
            int shutdowns = s_shutdowns;
            while (Now < end && s_shutdowns == shutdowns)
            {
                double start = Now;
                RunFrame();
                double rest = FrameSeconds - (Now - start);
                if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
        }
    }
}
