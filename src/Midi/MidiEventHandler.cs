/*
 * Receives MIDI device and note callbacks, logs each, and forwards attach, detach and note-on
 * events to delegates. Note-on goes through one static delegate shared by every instance, while
 * note-off is only logged.
 */
using System;
using UnityEngine;

namespace Midi {
public class MidiEventHandler : MonoBehaviour, IMidiEventHandler {
    
    public delegate void noteOnAction(int channel, int note, int velocity);

    /// <summary>
    /// Being static, all instances share this handler, and assigning with = replaces any earlier
    /// subscriber.
    /// </summary>
    public static noteOnAction noteOnActionMethod { get; set; }
    
    public Action deviceAttachedAction;
    public Action deviceDetachedAction;
    
    public void deviceAttached(string deviceName) {
      Debug.Log ("Device Attached " + deviceName);
      // With no subscriber set, only the log line runs.
      this.deviceAttachedAction?.Invoke();
    }
    public void deviceDetached(string deviceName) {
      Debug.Log ("Device Detached " + deviceName);
      this.deviceDetachedAction?.Invoke(); 
    }
    public void noteOn(int channel, int note, int velocity, long timestamp) {
      Debug.Log ("Channel = " + channel + ", NoteOn = " + note + ", velocity = " + velocity + ", timestamp = " + timestamp);
      // The timestamp is logged but not forwarded.
      noteOnActionMethod?.Invoke(channel, note, velocity);
    }

    public void noteOff(int channel, int note, long timestamp) {
      Debug.Log ("Channel = " + channel + ", NoteOff = " + note + ", timestamp = " + timestamp);
    }

}
}
