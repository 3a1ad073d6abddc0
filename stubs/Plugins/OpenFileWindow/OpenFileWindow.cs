// Stand-in for the desktop file and folder picker (OpenFileWindow): no dialog opens; each pick returns at once what
// the console's `file PATH` command last named (nothing before it, or after `file` alone: cancelled).
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class OpenFileWindow
{
    private static string sPath;

    /// <summary>
    /// The console's `file` command is there from the start, before any picker is asked for.
    /// </summary>
#pragma warning disable CA2255 // the plug-in stand-in lives in the game's assembly
    [ModuleInitializer]
    internal static void RegisterFileCommand()
    {
        EngineHost.RegisterCommand("file", (args) => sPath = args.Length > 0 ? args[0] : null);
    }
#pragma warning restore CA2255

    public static void SelectFile(Action<string> onSelect)
    {
        onSelect(sPath);
    }

    public static void SelectDir(Action<string> onSelect)
    {
        onSelect(sPath);
    }
}
