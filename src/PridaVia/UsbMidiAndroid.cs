/*
 * Awake adds a MidiEventHandler to this object and registers it with MidiManager. Start then seeds
 * the connected count and assigns the attach, detach and note-on callbacks. Each callback takes a
 * pooled BaseParams, resets it and dispatches it on the common event channel.
 */
using UnityEngine;

namespace PridaVia
{
    /// <summary>
    /// Connects the Android MIDI plugin to game events: MidiCountChange for plug-in state (first
    /// int 1 plugged, 0 unplugged), Eve_OnMidiEventNoteOn for note-on with channel, note and
    /// velocity.
    /// </summary>
    public class UsbMidiAndroid : MonoBehaviour, System.IDisposable
    {
        Midi.MidiEventHandler midiEventHandler;

        void Awake()
        {
            midiEventHandler = gameObject.AddComponent<Midi.MidiEventHandler>();

            MidiManager.Instance.RegisterEventHandler(midiEventHandler);
        }

        public void Start()
        {
            // Seeds the count from devices already attached when the component starts.
            GameEntry.UsbComponent.count = MidiManager.Instance.getDeviceCount();
            midiEventHandler.deviceAttachedAction = () =>
            {
                // Attach and detach set the count to 1 or 0 rather than adding or subtracting.
                GameEntry.UsbComponent.count = 1;
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.MidiCountChange, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1, 0, 0, 0, 0));
            };
            midiEventHandler.deviceDetachedAction = () =>
            {
                GameEntry.UsbComponent.count = 0;
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.MidiCountChange, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(0, 0, 0, 0, 0));
            };
            // noteOnActionMethod is static, so this assignment replaces any earlier handler for
            // every MidiEventHandler.
            Midi.MidiEventHandler.noteOnActionMethod = (channel, note, velocity) =>
            {
                Debug.Log("channel = " + channel + ", note = " + note + ", velocity = " + velocity);
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(channel, note, velocity, 0, 0));
            };
        }

        public void Dispose()
        {
        }
    }
}
