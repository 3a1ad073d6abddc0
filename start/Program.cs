using System;
using System.IO;
using PridaVia;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The start: parses the options, builds the start scene and runs the player loop on the
    /// console. Options: --server URL (the game's web server), --save DIR (persistentDataPath and
    /// PlayerPrefs).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string server = "http://127.0.0.1:5080";
            string save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program-save");
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--server")
                {
                    server = args[i + 1];
                }
                else if (args[i] == "--save")
                {
                    save = args[i + 1];
                }
            }
            Directory.CreateDirectory(save);
            EngineHost.SaveFolder = save;
            EngineHost.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "data", "Resources");
            StartScene.Build(server.TrimEnd('/'));
            EngineHost.Run(Console.In);
        }
    }
}
