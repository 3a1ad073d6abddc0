// Stand-in for the Android USB MIDI plug-in (MidiManager, IMidiEventHandler): a virtual drum. The
// console's `plug` and `unplug` attach and detach it; `note NUMBER [VELOCITY] [at SECONDS]` strikes
// it now or once the song's playhead reaches SECONDS.
using System;
using System.Collections.Generic;
using System.Globalization;
using PridaVia;
using UnityEngine;

public interface IMidiEventHandler
{
    void deviceAttached(string deviceName);

    void deviceDetached(string deviceName);

    void noteOn(int channel, int note, int velocity, long timestamp);

    void noteOff(int channel, int note, long timestamp);
}

public class MidiManager
{
    private const string DeviceName = "Virtual MIDI Drum";
    /// <summary>General MIDI percussion channel</summary>
    private const int DrumChannel = 9;

    private static MidiManager mInstance;

    public static MidiManager Instance
    {
        get { return mInstance ?? (mInstance = new MidiManager()); }
    }

    private readonly List<IMidiEventHandler> mHandlers = new List<IMidiEventHandler>();
    private readonly List<float[]> mScheduledNotes = new List<float[]>();
    private bool mAttached;

    private MidiManager()
    {
        EngineHost.RegisterCommand("plug", (args) => SetAttached(true));
        EngineHost.RegisterCommand("unplug", (args) => SetAttached(false));
        EngineHost.RegisterCommand("note", OnNoteCommand);
        EngineHost.AddFrameCallback(PlayScheduledNotes);
    }

    public void RegisterEventHandler(IMidiEventHandler handler)
    {
        mHandlers.Add(handler);
    }

    public int getDeviceCount()
    {
        return mAttached ? 1 : 0;
    }

    private void SetAttached(bool attached)
    {
        if (mAttached == attached)
        {
            return;
        }
        mAttached = attached;
        foreach (IMidiEventHandler handler in LiveHandlers())
        {
            if (attached)
            {
                handler.deviceAttached(DeviceName);
            }
            else
            {
                handler.deviceDetached(DeviceName);
            }
        }
    }

    /// <summary>
    /// note NUMBER [VELOCITY] [at SECONDS]
    /// </summary>
    private void OnNoteCommand(string[] args)
    {
        if (!mAttached)
        {
            Debug.Log("console: the drum is not plugged in");
            return;
        }
        int note = int.Parse(args[0], CultureInfo.InvariantCulture);
        int velocity = args.Length > 1 && args[1] != "at" ? int.Parse(args[1], CultureInfo.InvariantCulture) : 100;
        int at = Array.IndexOf(args, "at");
        if (at >= 0)
        {
            mScheduledNotes.Add(new float[] { float.Parse(args[at + 1], CultureInfo.InvariantCulture), note, velocity });
        }
        else
        {
            Strike(note, velocity);
        }
    }

    /// <summary>
    /// Strikes the notes whose time the song's playhead has reached.
    /// </summary>
    private void PlayScheduledNotes()
    {
        if (mScheduledNotes.Count == 0 || GameEntry.Audio == null || !GameEntry.Audio.IsBgPlaying)
        {
            return;
        }
        foreach (float[] scheduled in mScheduledNotes.ToArray())
        {
            if (GameEntry.Audio.BgTime >= scheduled[0])
            {
                mScheduledNotes.Remove(scheduled);
                Strike((int)scheduled[1], (int)scheduled[2]);
            }
        }
    }

    private void Strike(int note, int velocity)
    {
        long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        foreach (IMidiEventHandler handler in LiveHandlers())
        {
            handler.noteOn(DrumChannel, note, velocity, timestamp);
            handler.noteOff(DrumChannel, note, timestamp);
        }
    }

    private List<IMidiEventHandler> LiveHandlers()
    {
        mHandlers.RemoveAll((handler) => handler is UnityEngine.Object obj && !obj);
        return new List<IMidiEventHandler>(mHandlers);
    }
}
