/*
 * Lets the user pick a metronome meter, note pattern and tempo, and pushes every change straight
 * to the Bluetooth device through MetronomeSet with the full set of current values. OnOpen copies
 * the cached settings into working fields and into a saved snapshot. BtnClose sends the snapshot
 * back to undo the session. BtnStart or a MetronomeCtrl event closes the form and leaves the last
 * sent values in place. Device reports arriving through MetronomeSetting overwrite the cache, the
 * working values and the controls. The two Bluetooth listeners are registered only between OnOpen
 * and OnClose.
 */
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

public class UIMetronomeSettingForm : UIFormBase
{
    [SerializeField] private Slider SlBpm;
    [SerializeField] private Text TxtBpm;
    [SerializeField] private TabControl TCMeter;
    [SerializeField] private TabControl TCNote;

    Meter mMeter;            //节奏器拍子
    Note mNote;              //音符
    int mBpm;                //速度
    /// <summary>
    /// Snapshot taken in OnOpen and not changed afterwards, not even by device reports; BtnClose
    /// restores the device to it.
    /// </summary>
    Meter savedMeter;
    Note savedNote;
    int savedBpm;

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);

        // Added once in OnInit, so it persists across openings. The slider value is truncated and
        // then multiplied by 10, so 12.7 becomes 120 BPM; tempos chosen here are always multiples
        // of 10.
        SlBpm.onValueChanged.AddListener((value) =>
        {
            mBpm = (int)(value) * 10;
            TxtBpm.SetText(mBpm.ToString());
            GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
        });  
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        mMeter = GameEntry.Data.Cache.Meter;
        mNote = GameEntry.Data.Cache.Note;
        mBpm = GameEntry.Data.Cache.Bpm;

        savedMeter = GameEntry.Data.Cache.Meter;
        savedNote = GameEntry.Data.Cache.Note;
        savedBpm = GameEntry.Data.Cache.Bpm;

        // Integer division: a cached 125 sets the slider to 12, while the label still shows the
        // exact 125.
        SlBpm.SetSliderValue(GameEntry.Data.Cache.Bpm / 10);
        TxtBpm.SetText(GameEntry.Data.Cache.Bpm.ToString());
        TCMeter.UpdateTab((int)GameEntry.Data.Cache.Meter);
        TCNote.UpdateTab((int)GameEntry.Data.Cache.Note);

        // Added on every open and removed in OnClose, so each open needs a matching close to avoid
        // duplicate handlers.
        GameEntry.Event.BluetoothEvent.AddEventListener(BluetoothEventId.MetronomeSetting, MetronomeSetting);
        GameEntry.Event.BluetoothEvent.AddEventListener(BluetoothEventId.MetronomeCtrl, MetronomeCtrl);
    }

    protected override void OnClose()
    {
        base.OnClose();

        GameEntry.Event.BluetoothEvent.RemoveEventListener(BluetoothEventId.MetronomeSetting, MetronomeSetting);
        GameEntry.Event.BluetoothEvent.RemoveEventListener(BluetoothEventId.MetronomeCtrl, MetronomeCtrl);
    }

    /// <summary>
    /// Closes without sending the saved values, so the device keeps whatever was last set; the
    /// buffer is not read.
    /// </summary>
    private void MetronomeCtrl(byte[] buffer)
    {
        GameEntry.UI.CloseUIForm(this);
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnBeatsOne":
                mMeter = Meter.OneFour;
                // Each case changes one working value, then sends all three so the device always
                // receives a complete setting.
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnBeatsTwo":
                mMeter = Meter.TwoFour;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnBeatsThree":
                mMeter = Meter.ThreeFour;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnBeatsFour":
                mMeter = Meter.FourQuarter;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsOne":
                mNote = Note.Crotchet;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsTwo":
                mNote = Note.Quaver;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsThree":
                mNote = Note.EightSixteen;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsFour":
                mNote = Note.SixteenEight;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsFive":
                mNote = Note.Tercet;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsSix":
                mNote = Note.Semiquaver;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsSeven":
                mNote = Note.FrontDotted;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnRhythmsEight":
                mNote = Note.BehindDotted;
                GameEntry.Bluetooth.MetronomeSet(mMeter, mNote, mBpm, null, true);
                break;
            case "BtnClose":
                // Reverts the device to the values held at open, then closes. The form writes its
                // cache only in MetronomeSetting, never here.
                GameEntry.Bluetooth.MetronomeSet(savedMeter, savedNote, savedBpm, null, true);
                GameEntry.UI.CloseUIForm(this);
                break;
            case "BtnStart":
                // Keeps the last sent settings on the device.
                GameEntry.UI.CloseUIForm(this);
                break;
        }
    }

    /// <summary>
    /// Device report: byte 1 is the meter, byte 2 the note, byte 3 the BPM. The BPM fits in one
    /// byte, so it ranges from 0 to 255. The cache, the values the next change sends and the
    /// controls are updated.
    /// </summary>
    private void MetronomeSetting(byte[] buffer)
    {
        // The buffer must hold at least four bytes. Byte 0 is not read here, and the enum casts
        // accept any byte value. The saved values are not touched, so BtnClose still reverts to
        // the values from OnOpen.
        mMeter = GameEntry.Data.Cache.Meter = (Meter)buffer[1];
        mNote = GameEntry.Data.Cache.Note = (Note)buffer[2];
        mBpm = GameEntry.Data.Cache.Bpm = buffer[3];

        SlBpm.SetSliderValue(GameEntry.Data.Cache.Bpm / 10);
        TxtBpm.SetText(GameEntry.Data.Cache.Bpm.ToString());
        TCMeter.UpdateTab((int)GameEntry.Data.Cache.Meter);
        TCNote.UpdateTab((int)GameEntry.Data.Cache.Note);
    }
}
