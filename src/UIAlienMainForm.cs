/*
 * Runs the in-game screen of a rhythm session. It builds the notation from cached note data and
 * starts playback after a voice cue or a count-in animation. It mirrors score, hit counts and song
 * progress from AlienGameManager through event listeners added in OnOpen and removed in OnClose.
 * Hit events set short display timers that Update counts down to show and hide the Perfect, Good
 * and Combo badges. Update also passes queued MIDI note-ons to the player and, once progress has
 * passed 98, returns to the result screen. Side panels change playback speed and a MIDI delay that
 * is saved to the cache and sent to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PridaVia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIAlienMainForm : UIFormBase
{
    [SerializeField]
    private Text TxtSong;

    [SerializeField]
    private Text TxtBpm;

    [SerializeField]
    private Text TxtPerfect;

    [SerializeField]
    private Text TxtGood;

    [SerializeField]
    private Text TxtMiss;

    [SerializeField]
    private Text TxtCurrScore;

    [SerializeField]
    private Text TxtTotalScore;

    [SerializeField]
    private NotationPlayer Player;

    [SerializeField]
    private Image ImgProgress;

    [SerializeField]
    private GameObject Perfect;

    [SerializeField]
    private GameObject Good;

    [SerializeField]
    private GameObject Combo;

    [SerializeField]
    private Text TxtCombo;

    [SerializeField]
    private GameObject Setting;

    [SerializeField]
    private UISlider SignalConditionSlider;

    [SerializeField]
    private Text TxtValue;

    [SerializeField]
    private GameObject BtnPause;

    [SerializeField]
    private GameObject BtnPlay;

    [SerializeField]
    private GameObject BtnVoiceSetting;
    
    [SerializeField]
    private Spine.Unity.SkeletonGraphic skeleton;
    
    [SerializeField]
    private GameObject BtnBack;

    [SerializeField]
    private Text TxtSpeed;
    
    [SerializeField]
    private Text TxtSpeedLocal;
    
    [SerializeField]
    private Button BtnDelay;

    /// <summary>
    /// Set by the first CompleteEvent of a session and cleared on return. It tells CompleteEvent
    /// whether to reset score data, and it gates note-on events.
    /// </summary>
    private bool isStart;

    /// <summary>
    /// False until OnUpdateAlienMain has built the notation once. OnClose and OnBtnReturnClick
    /// clear it so that the next open rebuilds the notation.
    /// </summary>
    private bool isInit;

    /// <summary>
    /// Becomes true once progress reaches 98. From then on, Update watches for the music progress
    /// to drop back to zero, which ends the session.
    /// </summary>
    private bool pass98;

    /// <summary>
    /// Seconds left to show each badge. Hit events set these to showTime, and Update counts them
    /// down.
    /// </summary>
    private float PerfectShowTime;

    private float ComboShowTime;

    private float GoodShowTime;

    private const float showTime = 1.5f;

    /// <summary>
    /// The MIDI delay being edited. The slider handler keeps it a whole number, the step buttons
    /// clamp it to -2000..2000, and Save writes it to the cache and the server.
    /// </summary>
    private float delayValue;
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        Player.Pause();
        TxtSong = null;
        TxtBpm = null;
        TxtPerfect = null;
        TxtGood = null;
        TxtMiss = null;
        TxtCurrScore = null;
        TxtTotalScore = null;
    }

    private void OnUpdateTotalScore(object userData)
    {
        TxtTotalScore.SetText(AlienGameManager.Instance.TotalScore);
    }

    /// <summary>
    /// The combo badge and text appear only from a combo of 2 upward. With voice on, a laugh clip
    /// plays at each multiple of 50, such as 50 or 100.
    /// </summary>
    private void UpdateComboCount()
    {
        if (AlienGameManager.Instance.ComboCount > 1)
        {
            ComboShowTime = showTime;
            TxtCombo.SetText("X" + AlienGameManager.Instance.ComboCount);
            if (GameEntry.Data.Cache.VoiceOn && AlienGameManager.Instance.ComboCount%50 == 0)
            {
                GameEntry.Audio.PlayEFM("Voice_Laughs");
            }
        }
    }

    private void OnUpdatePerfectCount(object userData)
    {
        TxtPerfect.SetText(AlienGameManager.Instance.PerfectCount);
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        // Perfect and Good are exclusive: each handler starts its own timer and zeroes the
        // other's, so the latest hit result is the one shown.
        PerfectShowTime = showTime;
        GoodShowTime = 0;
        UpdateComboCount();
    }

    private void OnUpdateGoodCount(object userData)
    {
        TxtGood.SetText(AlienGameManager.Instance.GoodCount);
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        PerfectShowTime = 0;
        GoodShowTime = showTime;
        UpdateComboCount();
    }

    /// <summary>
    /// Miss count when the last miss voice played. OnUpdateMissCount also answers error events, so
    /// this lets the voice play only when the miss count itself changed.
    /// </summary>
    private int lastMissCount = 0;

    private void OnUpdateMissCount(object userData)
    {
        // Shows misses and errors as misses+errors; for example, 3 misses and 1 error give "3+1".
        TxtMiss.SetText(string.Format("{0}+{1}", AlienGameManager.Instance.MissCount, AlienGameManager.Instance.ErrorCount));
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        PerfectShowTime = 0;
        GoodShowTime = 0;
        if (AlienGameManager.Instance.MissCount > 0 && lastMissCount != AlienGameManager.Instance.MissCount)
        {
            if (GameEntry.Data.Cache.VoiceOn)
            {
                // Random.Range with int arguments excludes the upper bound, so one of the clips
                // numbered 1 to 5 is chosen.
                GameEntry.Audio.PlayEFM("Voice_Opps" + UnityEngine.Random.Range(1, 6));
            }
            lastMissCount = AlienGameManager.Instance.MissCount;
        }
    }

    private void OnUpdateNormalCount(object userData)
    {
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        UpdateComboCount();
    }

    private void Update()
    {
        if (PerfectShowTime > 0)
        {
            if (!Perfect.activeSelf)
            {
                Perfect.SetActive(true);
            }

            PerfectShowTime -= Time.deltaTime;
        }
        else
        {
            if (Perfect.activeSelf)
            {
                Perfect.SetActive(false);
            }
        }

        if (GoodShowTime > 0)
        {
            if (!Good.activeSelf)
            {
                Good.SetActive(true);
            }

            GoodShowTime -= Time.deltaTime;
        }
        else
        {
            if (Good.activeSelf)
            {
                Good.SetActive(false);
            }
        }

        if (ComboShowTime > 0)
        {
            if (!Combo.activeSelf)
            {
                Combo.SetActive(true);
            }

            ComboShowTime -= Time.deltaTime;
        }
        else
        {
            if (Combo.activeSelf)
            {
                Combo.SetActive(false);
            }
        }

        // At most one queued note-on goes to the player per frame, so a burst of events is spread
        // over the following frames.
        if (messageQueue != null && messageQueue.Count > 0)
        {
            messageQueue.Dequeue();
            Player.MidiEventOn();
        }

        // If the music clock runs more than a second ahead of the game time, the game time jumps
        // to it. Smaller drift, or a game time ahead of the music, is left alone.
        if (GameEntry.Audio.BgTime - AlienGameManager.Instance.Time > 1)
        {
            AlienGameManager.Instance.Time = GameEntry.Audio.BgTime;
        }

        // The int cast makes any progress in [0,1) count as zero, so after passing 98 the session
        // ends as soon as the music progress falls back to the start.
        if (pass98)
        {
            //一直在对比
            if ((int) GameEntry.Audio.BgProgress == 0)
            {
                OnBtnReturnClick();
            }
        }
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        ComboShowTime = 0;
        GoodShowTime = 0;
        PerfectShowTime = 0;
        Perfect.SetActive(false);
        Good.SetActive(false);
        Combo.SetActive(false);

        // The back and voice-setting buttons stay hidden until CompleteEvent starts play.
        BtnBack.SetActive(false);
        BtnVoiceSetting.SetActive(false);
        // Only the first open after a close builds the notation and starts the clip. Later
        // Eve_UpdataeMainData events only refresh the labels.
        if (!isInit)
        {
            OnUpdateAlienMain(null);
        }
        
        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(delayValue);
        TxtValue.text = delayValue.ToString();

        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
        // Dragging only updates delayValue; the save request goes out once, when the drag ends.
        SignalConditionSlider.onValueChangedEnd = () => Save();
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateTotalScore);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateAlienMain);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);

        // Note-ons left over from an earlier session are dropped so they are not replayed to the
        // player.
        messageQueue.Clear();

        // Stays paused until CompleteEvent, so OnMidiEventNoteOn ignores notes during the intro.
        isPause = true;
        skeleton.AnimationState.Complete += CompleteEvent;

        // Each open starts at normal speed. UpdateSpeed applies it to the audio pitch and the BPM
        // label.
        GameEntry.Data.Cache.Pitch = 1;
        lastMissCount = 0;
        UpdateSpeed();
        pass98 = false;
        // With voice on, the start cue plays and play begins six seconds later through
        // ExecutePlay. Otherwise the count-in animation runs, and its Complete event calls
        // CompleteEvent.
        if (GameEntry.Data.Cache.VoiceOn)
        {
            GameEntry.Audio.PlayEFM("Voice_Begin");
            StartCoroutine(ExecutePlay());
        }
        else
        {
            OnBtnPlay();
        }
    }

    /// <summary>
    /// Waits out the start voice cue, then starts play the same way the animation's Complete event
    /// would.
    /// </summary>
    private IEnumerator ExecutePlay()
    {
        yield return new WaitForSeconds(6);
        CompleteEvent(null);
    }

    private bool isPause = true;
    /// <summary>
    /// Holds one placeholder item per accepted note-on; Update only uses the count.
    /// </summary>
    private Queue messageQueue = new Queue();
    private void OnMidiEventNoteOn(object userData)
    {
        if (isStart && !isPause)
        {
            messageQueue.Enqueue(1);
        }
    }

    private void UpdateSpeed()
    {
        TxtSpeed.text = $"{GameEntry.Data.Cache.Pitch:F1}";
        GameEntry.Audio.SetPitch(GameEntry.Data.Cache.Pitch);
        // The BPM label shows the song BPM scaled by speed and truncated; for example, 120 at
        // speed 1.5 gives 180.
        TxtBpm.SetText(((int)(GameEntry.Data.Cache.CurrNoteData.bpm * GameEntry.Data.Cache.Pitch)).ToString());
    }

    /// <summary>
    /// Also reached from ExecutePlay with a null entry; score totals are reset only at the first
    /// start, so resuming after a pause keeps them.
    /// </summary>
    private void CompleteEvent(Spine.TrackEntry trackEntry)
    {
        isPause = false;
        BtnPlay.SetActive(false);
        BtnPause.SetActive(true);
        BtnVoiceSetting.SetActive(true);

        BtnBack.SetActive(true);
        GameEntry.Audio.PlayBGM();
        skeleton.gameObject.SetActive(false);
        // Captured before isStart is set, so it is true only when this call resumes a session that
        // has already started.
        bool resumed = isStart;
        isStart = true;
        Player.Play();
        if (AlienGameManager.Instance && !resumed)
        {
            AlienGameManager.Instance.ResetGameData();
            AlienGameManager.Instance.TotalNodes = Player.TotalHits;
            // The total score counts two points per hit; for example, 300 hits give a total of
            // 600.
            AlienGameManager.Instance.TotalScore = AlienGameManager.Instance.TotalNodes * 2;
        }
    }

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
        TxtSpeedLocal.SetText(GameEntry.Localization.GetString("AlienMain.SpeedLocal"));
        // The delay button label is localized only if the button has a Text child.
        Text text = BtnDelay.GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = GameEntry.Localization.GetString("AlienMain.Delay");
        }
        
    }

    private void OnUpdateAlienMain(object userData)
    {
        TxtSong.SetText(GameEntry.Data.Cache.MusicName);
        TxtBpm.SetText("" + GameEntry.Data.Cache.CurrNoteData.bpm);
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        TxtTotalScore.SetText(AlienGameManager.Instance.TotalScore);
        TxtPerfect.SetText(AlienGameManager.Instance.PerfectCount);
        TxtGood.SetText(AlienGameManager.Instance.GoodCount);
        TxtMiss.SetText(AlienGameManager.Instance.MissCount);
        OnUpdateSongTime(null);

        // Labels refresh on every call, but the notation setup below runs only once per open.
        if (isInit)
        {
            return;
        }

        if (!isInit)
        {
            isInit = true;
        }

        GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip, 1f, false);
        // Old notation is cleared before the current note data is laid out again.
        Player.ClearNotation();
        Player.CreateNotation(GameEntry.Data.Cache.CurrNoteData);
    }

    private void OnDelay()
    {
        if (Setting.activeSelf)
        {
            Setting.SetActive(false);
        }
        else
        {
            Setting.SetActive(true);
        }
    }

    private void OnSignalConditionSlider(float value)
    {
        // The slider value is truncated toward zero, so 12.7 becomes 12.
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }

    private void Save()
    {
        // The cache is updated before the request, so the local delay does not wait for the
        // server's answer.
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto
        {
            UserId = GameEntry.Data.User.AccountId,
            DelayValue = GameEntry.Data.Cache.MidiDelay,
        }, args =>
        {
            // The success tip is shown from the innermost callback, after the reply has gone
            // through RetValue.Pass and RetMidiSettingSetProto.GetEntity.
            RetValue.Pass(args, value =>
            {
                RetMidiSettingSetProto.GetEntity(value, proto =>
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"));
                });
            });
        });
    }

    /// <summary>
    /// Each press moves the delay by 5 and saves at once. For example, 1998 plus 5 clamps to 2000.
    /// </summary>
    private void OnBtnAdd()
    {
        delayValue += 5;
        if (delayValue > 2000)
        {
            delayValue = 2000;
        }
        SignalConditionSlider.value = delayValue;
        Save();
    }

    private void OnBtnMinus()
    {
        delayValue -= 5;
        if (delayValue < -2000)
        {
            delayValue = -2000;
        }

        SignalConditionSlider.value = delayValue;
        Save();
    }

    private void OnUpdateSongTime(object userData)
    {
        // Progress is a percentage, so a value of 50 fills half the bar.
        ImgProgress.fillAmount = AlienGameManager.Instance.Progress / 100f;
        if (!pass98 && AlienGameManager.Instance.Progress >= 98)
        {
            pass98 = true;
        }
    }

    /// <summary>
    /// Starts the count-in animation on track 0 without looping. Its Complete event, hooked in
    /// OnOpen, then calls CompleteEvent to start or resume play.
    /// </summary>
    private void OnBtnPlay()
    {
        skeleton.gameObject.SetActive(true);
        skeleton.AnimationState.SetAnimation(0, "animation", false);
        GameEntry.Audio.PlayEFM("Dida");
    }

    /// <summary>
    /// Pausing only sets flags and stops the player and the music. Resuming goes back through
    /// OnBtnPlay and the count-in.
    /// </summary>
    private void OnBtnPause()
    {
        isPause = true;
        BtnPlay.SetActive(true);
        BtnPause.SetActive(false);
        Player.Pause();
        GameEntry.Audio.PauseBGM();
    }

    /// <summary>
    /// Each listener added in OnOpen is removed here, including the second Eve_ErrorCount mapping,
    /// so reopening does not register the handlers twice.
    /// </summary>
    protected override void OnClose()
    {
        isInit = false;
        skeleton.AnimationState.Complete -= CompleteEvent;
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateScore, OnUpdateTotalScore);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_UpdataeMainData, OnUpdateAlienMain);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
    }

    /// <summary>
    /// Ends the session. isStart is cleared so the next start resets score data, and isInit is
    /// cleared so the next open rebuilds the notation, before the result form opens.
    /// </summary>
    private void OnBtnReturnClick()
    {
        isStart = false;
        GameEntry.Audio.SetNull();
        isInit = false;
        GameEntry.UI.OpenUIForm(UIFormId.UIGameResult);
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Buttons are matched by GameObject name, so renaming one in the scene disconnects its
        // case.
        switch (go.name)
        {
            case "BtnBack":
            {
                OnBtnReturnClick();
                break;
            }
            case "BtnPause":
            {
                OnBtnPause();
                break;
            }
            case "BtnPlay":
            {
                OnBtnPlay();
                break;
            }
            case "BtnDelay":
            {
                OnDelay();
                break;
            }
            case "BtnAdd":
            {
                OnBtnAdd();
                break;
            }
            case "BtnMinus":
            {
                OnBtnMinus();
                break;
            }
            case "BtnAddSpeed":
            {
                OnBtnAddSpeedClick();
                break;
            }
            case "BtnMinusSpeed":
            {
                OnBtnMinusSpeedClick();
                break;
            }
            case "BtnSoundSetting":
            {
                // Opening the sound settings pauses play; the action passed to that form resumes
                // play through the count-in.
                OnBtnPause();
                GameEntry.UI.OpenUIForm(UIFormId.UI_SoundSetting, GameEntry.Pool
                    .DequeueClassObject<BaseParams>()
                    .Reset().SetAction(
                        action: () =>
                        {
                            OnBtnPlay();
                        }));
                break;
            }
        }
    }

    /// <summary>
    /// Speed moves in steps of 0.1 and only while below 2.9, so the top is the first step at or
    /// above 2.9. The minus button works the same way down to 0.6.
    /// </summary>
    private void OnBtnAddSpeedClick()
    {
        if (GameEntry.Data.Cache.Pitch < 2.9f)
        {
            GameEntry.Data.Cache.Pitch += 0.1f;
            UpdateSpeed();
        }
    }

    private void OnBtnMinusSpeedClick()
    {
        if (GameEntry.Data.Cache.Pitch > 0.6f)
        {
            GameEntry.Data.Cache.Pitch -= 0.1f;
            UpdateSpeed();
        }
    }
}
