/*
 * Runs the play screen for a song. It shows the song's name, tempo, score and hit counts, drives a
 * NotationPlayer, and sets playback speed and a MIDI delay. Score changes arrive as events and are
 * read back from the AlienGameManager singleton. Update turns short timers into the Perfect, Good
 * and Combo pop-ups, passes queued note-ons to the player one per frame, and keeps the manager's
 * clock near the music. Opening subscribes the handlers and runs a countdown whose end calls
 * CompleteEvent to start play; closing unsubscribes them.
 */
using DG.Tweening;
using PridaVia;
using Minis;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Spine.Unity;
using Spine;

/// <summary>
/// 游戏主界面逻辑处理模块
/// 负责游戏主要逻辑的实现，包括事件处理，显示的更新，交互的实现等等
/// </summary>
public class UIKingModeForm : UIFormBase
{
    #region Fields

    [SerializeField] private Text TxtSong;              //当前歌曲名  
    [SerializeField] private Text TxtBpm;               //当前歌曲bpm
    [SerializeField] private Text TxtPerfect;           //perfect数量
    [SerializeField] private Text TxtGood;              //good数量
    [SerializeField] private Text TxtMiss;              //miss数量
    [SerializeField] private Text TxtCurrScore;         //当前分数
    [SerializeField] private Text TxtTotalScore;        //总分
    /// <summary>
    /// Builds and plays the note chart; it is paused on pause and on destroy, and gets one
    /// MidiEventOn call per queued note-on.
    /// </summary>
    [SerializeField] private NotationPlayer Player;
    [SerializeField] private Image ImgProgress;
    /// <summary>
    /// Perfect, Good and Combo are pop-ups that Update keeps active only while their own timer is
    /// above zero.
    /// </summary>
    [SerializeField] private GameObject Perfect;
    [SerializeField] private GameObject Good;
    [SerializeField] private GameObject Combo;
    [SerializeField] private Text TxtCombo;             //combo数量
    [SerializeField] private GameObject Setting;
    /// <summary>
    /// Shows and edits the MIDI delay; its value is truncated to an int by OnSignalConditionSlider.
    /// </summary>
    [SerializeField] private UISlider SignalConditionSlider;
    [SerializeField] private Text TxtValue;
    [SerializeField] private GameObject BtnPause;
    [SerializeField] private GameObject BtnPlay;
    [SerializeField] private GameObject BtnVoiceSetting;
    /// <summary>
    /// Countdown animation; when it completes, CompleteEvent runs and play starts or resumes.
    /// </summary>
    [SerializeField] private SkeletonGraphic skeleton;
    [SerializeField] private GameObject BtnBack;
    [SerializeField] private Text TxtSpeed;
    [SerializeField] private Text TxtSpeedLocal;
    [SerializeField] private Button BtnDelay;

    /// <summary>
    /// 延迟触发队列
    /// </summary>
    private Queue messageQueue = new Queue();

    /// <summary>
    /// 是否开始播放游戏
    /// </summary>
    private bool isStart;

    /// <summary>
    /// 是否已经初始化
    /// </summary>
    private bool isInit;

    /// <summary>
    /// 更新PerfectCount时用于显示PerfectCount的计时器
    /// </summary>
    private float PerfectShowTime = 0;

    /// <summary>
    /// 更新combo时用于显示combo的计时器
    /// </summary>
    private float ComboShowTime = 0;

    /// <summary>
    /// 更新GoodCount时用于显示GoodCount的计时器
    /// </summary>
    private float GoodShowTime = 0;

    /// <summary>
    /// 打击动画显示的时间
    /// </summary>
    private const float showTime = 1.5f;
    /// <summary>
    /// Miss count at the last voice cue, so a voice plays once per new miss rather than on every
    /// error-count event; reset to 0 on open.
    /// </summary>
    private int lastMissCount = 0;

    /// <summary>
    /// 游戏是否暂停
    /// </summary>
    private bool isPause = true;
    /// <summary>
    /// MIDI delay, loaded from the cache on open, moved by 5 with the buttons and clamped to the
    /// range -2000 to 2000, then written back by Save as an int.
    /// </summary>
    private float delayValue;

    /// <summary>
    /// Latches true once progress reaches 98; from then on Update returns to the result form when
    /// the music progress falls below 1. Cleared on open.
    /// </summary>
    private bool pass98;

    #endregion All Fields

    #region Update

    /// <summary>
    /// Stops the player before the form goes away, then drops the score text references.
    /// </summary>
    protected override void OnBeforeDestroy ()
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
    /// Shows the combo pop-up only for a streak of two or more and restarts its 1.5 second timer;
    /// with voice on, a laugh plays at each multiple of 50, such as 50 or 100.
    /// </summary>
    private void UpdateComboCount()
    {
        if (AlienGameManager.Instance.ComboCount > 1)
        {
            ComboShowTime = showTime;
            TxtCombo.SetText("X" + AlienGameManager.Instance.ComboCount);
            if(GameEntry.Data.Cache.VoiceOn && AlienGameManager.Instance.ComboCount % 50 == 0)
            {
                GameEntry.Audio.PlayEFM("Voice_Laughs");
            }
        }
    }
    /// <summary>
    /// A perfect restarts its own timer and zeroes the good timer, and OnUpdateGoodCount does the
    /// reverse, so the two pop-ups never show together.
    /// </summary>
    private void OnUpdatePerfectCount(object userData)
    {
        TxtPerfect.SetText(AlienGameManager.Instance.PerfectCount);
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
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

    private void OnUpdateMissCount(object userData)
    {
        // Shows misses and errors together, e.g. 3 misses and 2 errors read "3+2"; this handler
        // serves both the miss event and the error-count event.
        TxtMiss.SetText($"{AlienGameManager.Instance.MissCount}+{AlienGameManager.Instance.ErrorCount}");
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        PerfectShowTime = 0;
        GoodShowTime = 0;
        // Only a change in MissCount plays the voice. Random.Range with ints excludes the top
        // value, so one of Voice_Opps1 to Voice_Opps5 is picked.
        if (AlienGameManager.Instance.MissCount > 0 && lastMissCount != AlienGameManager.Instance.MissCount)
        {
            if (GameEntry.Data.Cache.VoiceOn)
            {
                GameEntry.Audio.PlayEFM("Voice_Opps" + Random.Range(1, 6));
            }
            lastMissCount = AlienGameManager.Instance.MissCount;
        }
        
    }

    /// <summary>
    /// Updates the score and combo but starts no Perfect or Good pop-up.
    /// </summary>
    private void OnUpdateNormalCount(object userData)
    {
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        UpdateComboCount();
    }
    
    /// <summary>
    /// Each timer keeps its pop-up active while it is positive and counts down by frame time;
    /// SetActive is called only when the state has to change.
    /// </summary>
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


        // Takes at most one queued note-on per frame, so a burst of events is spread over the next
        // frames rather than lost.
        if (messageQueue != null && messageQueue.Count > 0)
        {
            messageQueue.Dequeue();

            Player.MidiEventOn();
        }

        // Pulls the manager's clock forward when it lags the music by more than a second. For
        // example, music at 12.5 and manager at 11.2 give a gap of 1.3, so the clock is reset to
        // 12.5. A manager clock that is ahead of the music is left as it is.
        if(GameEntry.Audio.BgTime - AlienGameManager.Instance.Time > 1.0f)
        {
            AlienGameManager.Instance.Time = GameEntry.Audio.BgTime;
        }

        // The int cast truncates, so any progress value below 1 counts as zero; once pass98 is
        // set, this ends the song when progress drops back under 1.
        if(pass98 && (int)GameEntry.Audio.BgProgress == 0)
        {
            OnBtnReturnClick();
        }
    }

    /// <summary>
    /// Resets the pop-ups and hides the back and voice buttons until play starts; it also resets
    /// the speed to 1.0 before the countdown.
    /// </summary>
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        ComboShowTime = 0;
        GoodShowTime = 0;
        PerfectShowTime = 0;
        Perfect.SetActive(false);
        Good.SetActive(false);
        Combo.SetActive(false);
        BtnBack.SetActive(false);
        BtnVoiceSetting.SetActive(false);

        // Song texts, the clip and the notation load only on the first open after a close or
        // return, since both of those clear isInit.
        if (!isInit)
        {
            
            OnUpdateAlienMain(null);
        }


        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(delayValue);
        TxtValue.text = delayValue.ToString();
        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
        // The callback is assigned, not added, so each open replaces it; the delay is saved on
        // onValueChangedEnd rather than on every value change.
        SignalConditionSlider.onValueChangedEnd = () => {
            Save();
        };

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateTotalScore);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateAlienMain);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);

        // Drops note-ons left from an earlier session. isPause stays true until CompleteEvent, so
        // note-ons during the countdown are not queued.
        messageQueue.Clear();
        isPause = true;
        // The countdown animation's completion starts play; OnClose removes this handler again.
        skeleton.AnimationState.Complete += CompleteEvent;
        GameEntry.Data.Cache.Pitch = 1.0f;
        lastMissCount = 0;
        UpdateSpeed();
        pass98 = false;

        // With voice on, the skeleton animation is not run here; a fixed six-second wait after the
        // voice line calls CompleteEvent instead.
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

    IEnumerator ExecutePlay()
    {
        yield return new WaitForSeconds(6.0f);
        CompleteEvent(null);
    }

    /// <summary>
    /// Queues a note-on only while play has started and is not paused; Update consumes the queue.
    /// </summary>
    private void OnMidiEventNoteOn(object userData)
    {
        if (isStart && !isPause)
        {
            messageQueue.Enqueue(1);
        }
    }

    /// <summary>
    /// Applies the cached pitch to the audio and shows the tempo scaled by it and truncated, e.g.
    /// bpm 120 at pitch 1.5 shows 180.
    /// </summary>
    private void UpdateSpeed()
    {
        TxtSpeed.text = string.Format("{0:F1}", GameEntry.Data.Cache.Pitch);
        GameEntry.Audio.SetPitch(GameEntry.Data.Cache.Pitch);
        TxtBpm.SetText(((int)(GameEntry.Data.Cache.CurrNoteData.bpm * GameEntry.Data.Cache.Pitch)).ToString());
    }

    /// <summary>
    /// Starts or resumes play: it unpauses, swaps Play for Pause, shows the back and voice buttons,
    /// starts the music and hides the countdown animation. The coroutine calls it with null.
    /// </summary>
    private void CompleteEvent(TrackEntry trackEntry)
    {
        isPause = false;
        BtnPlay.SetActive(false);
        BtnPause.SetActive(true);
        BtnBack.SetActive(true);
        GameEntry.Audio.PlayBGM();
        skeleton.gameObject.SetActive(false);

        BtnVoiceSetting.SetActive(true);

        // Score totals are reset only at the first start, so resuming after a pause keeps them.
        bool resumed = isStart;
        isStart = true;
        Player.Play();
        if(AlienGameManager.Instance && !resumed)
        {
            AlienGameManager.Instance.ResetGameData();
            // The total score is twice the chart's hit count, e.g. 300 hits give 600.
            AlienGameManager.Instance.TotalNodes = Player.TotalHits;
            AlienGameManager.Instance.TotalScore = AlienGameManager.Instance.TotalNodes * 2;
        }
        
    }

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);

        //显示的文字赋值
        TxtSpeedLocal.SetText(GameEntry.Localization.GetString("AlienMain.SpeedLocal"));
        // The delay button's label is set only if a Text exists among its children.
        Text btnDelayTxt = BtnDelay.GetComponentInChildren<Text>();
        if(btnDelayTxt != null)
        {
            btnDelayTxt.text = GameEntry.Localization.GetString("AlienMain.Delay");
        }
    }

    /// <summary>
    /// 更新主界面的显示内容
    /// </summary>
    private void OnUpdateAlienMain(object userData)
    {
        // Refreshes every text on each call, including calls from the main-data event; the steps
        // after the isInit check run once per session.
        TxtSong.SetText(GameEntry.Data.Cache.MusicName);
        TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
        TxtCurrScore.SetText(AlienGameManager.Instance.Score);
        TxtTotalScore.SetText(AlienGameManager.Instance.TotalScore);
        TxtPerfect.SetText(AlienGameManager.Instance.PerfectCount);
        TxtGood.SetText(AlienGameManager.Instance.GoodCount);
        TxtMiss.SetText(AlienGameManager.Instance.MissCount);
        OnUpdateSongTime(null);

        if (isInit)
        {
            return;
        }

        if (!isInit)
        {
            isInit = true;
        }

        // Starts the song clip, then rebuilds the chart, clearing notes left from a previous
        // session first.
        GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip, 1.0f, false);

        Player.ClearNotation();
        Player.CreateNotation(GameEntry.Data.Cache.CurrNoteData);
    }





    #endregion End Update






    //---------------------------------按键回调-----------------------------

    #region All CallBack

    private void OnDelay()
    {
        // Toggles the delay settings panel.
        if (Setting.activeSelf)
        {
            Setting.SetActive(false);
        }
        else
        {
            Setting.SetActive(true);
        }
    }

    /// <summary>
    /// 延迟滑动条监听
    /// </summary>
    private void OnSignalConditionSlider(float value)
    {
        // The cast truncates toward zero, e.g. 12.7 becomes 12; saving is left to
        // onValueChangedEnd.
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }
    private void Save()
    {
        // Stores the delay in the cache, then sends it to the server; the success tip appears only
        // when the reply passes RetValue and parses.
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto()
        {
            UserId = GameEntry.Data.User.AccountId,
            DelayValue = GameEntry.Data.Cache.MidiDelay
        }, args =>
        {
            RetValue.Pass(args, value =>
            {
                RetMidiSettingSetProto.GetEntity(value, proto =>
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"), 1.0f);
                });
            });
        });
    }

    private void OnBtnAdd()
    {
        // Steps by 5 and caps at 2000 before updating the slider; each click saves at once.
        delayValue += 5.0f;
        if(delayValue > 2000)
        {
            delayValue = 2000;
        }
        SignalConditionSlider.value = delayValue;
        Save();
    }

    private void OnBtnMinus()
    {
        // Steps down by 5 with a floor of -2000, then saves at once.
        delayValue -= 5.0f;
        if (delayValue < -2000)
        {
            delayValue = -2000;
        }
        SignalConditionSlider.value = delayValue;
        Save();
    }

    private void OnUpdateSongTime(object userData)
    {
        // Progress runs from 0 to 100, e.g. 45 fills the bar to 0.45.
        ImgProgress.fillAmount = AlienGameManager.Instance.Progress / 100.0f;
        if(pass98 == false && AlienGameManager.Instance.Progress >= 98)
        {
            pass98 = true;
        }
    }

    /// <summary>
    /// 播放按钮触发回调
    /// </summary>
    private void OnBtnPlay()
    {
        // Plays the countdown once; its completion calls CompleteEvent, which also serves to
        // resume after a pause.
        skeleton.gameObject.SetActive(true);
        skeleton.AnimationState.SetAnimation(0, "animation", false);
        GameEntry.Audio.PlayEFM("Dida");
    }

    private void OnBtnPause()
    {
        // Setting isPause stops new note-ons from being queued, but Update still consumes any
        // already in the queue.
        isPause = true;
        BtnPlay.SetActive(true);
        BtnPause.SetActive(false);
        Player.Pause();
        GameEntry.Audio.PauseBGM();
    }

    protected override void OnClose()
    {
        // Clearing isInit makes the next open reload the song and chart; each listener removed
        // here matches one that OnOpen added.
        isInit = false;
        skeleton.AnimationState.Complete -= CompleteEvent;
        //当前页面关闭时，移除事件监听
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

    private void OnBtnReturnClick()
    {
        // Clearing isStart makes the next CompleteEvent reset the score data; audio is cleared
        // through SetNull before the result form opens.
        isStart = false;
        GameEntry.Audio.SetNull();
        isInit = false;
        GameEntry.UI.OpenUIForm(UIFormId.UIGameResult, null);
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Dispatches on the GameObject's name, so these strings must match the button objects'
        // names exactly.
        switch (go.name)
        {
            case "BtnBack":
                OnBtnReturnClick();
                break;
            case "BtnDelay":
                OnDelay();
                break;
            case "BtnAdd":
                OnBtnAdd();
                break;
            case "BtnMinus":
                OnBtnMinus();
                break;
            case "BtnPause":
                OnBtnPause();
                break;
            case "BtnPlay":
                OnBtnPlay();
                break;
            case "BtnAddSpeed":
                OnBtnAddSpeedClick();
                break;
            case "BtnMinusSpeed":
                OnBtnMinusSpeedClick();
                break;
            case "BtnSoundSetting":
                {
                    // Pauses first, then gives the settings form a pooled parameter object whose
                    // action runs OnBtnPlay; when the action runs, it replays the countdown and
                    // resumes.
                    OnBtnPause();
                    BaseParams baseParams = GameEntry.Pool.DequeueClassObject<BaseParams>();
                    baseParams.Reset();
                    baseParams.SetAction(new BaseAction(() =>
                    {
                        OnBtnPlay();
                    }));
                    GameEntry.UI.OpenUIForm(UIFormId.UI_SoundSetting, baseParams);
                }
                break;
        }
    }

    private void OnBtnAddSpeedClick()
    {
        // The check comes before the step, so from 1.0 the pitch rises in tenths to about 3.0;
        // float addition may land slightly off a tenth, and the one-decimal display hides that.
        if(GameEntry.Data.Cache.Pitch < 2.9f)
        {
            GameEntry.Data.Cache.Pitch += 0.1f;
            UpdateSpeed();
        }
    }

    private void OnBtnMinusSpeedClick()
    {
        // Falls in tenths to about 0.5, since 0.6 still passes the check.
        if (GameEntry.Data.Cache.Pitch > 0.6f)
        {
            GameEntry.Data.Cache.Pitch -= 0.1f;
            UpdateSpeed();
        }
    }
    #endregion End Callback

}
