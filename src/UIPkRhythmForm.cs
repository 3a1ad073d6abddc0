/*
 * Runs a rhythm play screen: a Spine countdown plays, then background music and the notation
 * player start, and each tap, Space press or note-on event becomes a soldier attack and a hurt
 * reaction on the target. Update sends local input out as a note-on event. OnMidiEventNoteOn
 * queues it only while the round is started and not paused, and Update takes one queued entry per
 * frame to drive Player.MidiEventOn and the attack animation. Score and count events read the
 * shared cache, refresh the labels and start short timers for the Perfect, Good and Combo badges.
 * Once progress has passed 98 and the music progress then reads 0, the form closes and opens the
 * result form.
 */
using PridaVia;
using DG.Tweening;
using Parabox.XML.MusicXml;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class UIPkRhythmForm : UIFormBase
{
    [SerializeField] private Text TxtSong;

    [SerializeField] private Text TxtBpm;

    [SerializeField] private Text TxtPerfect;

    [SerializeField] private Text TxtGood;

    [SerializeField] private Text TxtMiss;

    [SerializeField] private Text TxtCurrScore;

    [SerializeField] private Text TxtTotalScore;

    [SerializeField] private NotationPlayerRhythm Player;

    [SerializeField] private Image ImgProgress;

    [SerializeField] private GameObject Perfect;

    [SerializeField] private GameObject Good;


    [SerializeField] private GameObject Combo;

    [SerializeField] private Text TxtCombo;

    [SerializeField] private GameObject Setting;

    [SerializeField] private UISlider SignalConditionSlider;

    [SerializeField] private Text TxtValue;

    [SerializeField] private GameObject BtnPause;

    [SerializeField] private GameObject BtnPlay;

    [SerializeField] private SkeletonGraphic Skeleton;

    [SerializeField] private SkeletonGraphic SkeletonTarget;

    [SerializeField] private SkeletonGraphic SkeletonSoilder;

    [SerializeField] private GameObject BtnBack;

    [SerializeField] private Button BtnDelay;


    /// <summary>
    /// One entry per accepted note-on. The value is always 1, so only the count matters: Update
    /// removes one entry per frame, and the soldier and target return to idle only when the queue
    /// is empty.
    /// </summary>
    private Queue messageQueue = new Queue();


    /// <summary>
    /// Set when the countdown animation completes and cleared on return. It gates keyboard and
    /// mouse input, note-on queuing and progress tracking in Update.
    /// </summary>
    private bool isStart = false;


    /// <summary>
    /// Lets OnUpdateMainData run its one-time start (play clip, countdown, build notation) once per
    /// opening. OnClose resets it.
    /// </summary>
    private bool isInit = false;

    private List<GameObject> listArrows = new List<GameObject>();

    /// <summary>
    /// Starts true, so note-ons are ignored until the countdown completes. The pause button sets it
    /// again; only CompleteEvent clears it.
    /// </summary>
    private bool isPause=true;

    /// <summary>
    /// Latch for progress reaching 98, so that a music progress of 0 ends the round only near the
    /// end of the song and not at its start.
    /// </summary>
    private bool pass98 = false;


    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        TxtSong = null;
        TxtCurrScore = null;
        TxtTotalScore = null;
        // Stops the notation player when the form is destroyed.
        this.Player.Pause();
    }

    void OnMidiEventNoteOn(object userData)
    {
        // userData is ignored. Note-ons that arrive before the countdown ends, or while paused,
        // are dropped and never reach the player.
        if (isStart&&!isPause)
        {
            messageQueue.Enqueue(1);
        }
    }

    protected override void OnClose()
    {
        // Clearing this makes the next OnOpen run the one-time start again.
        isInit = false;
        Skeleton.AnimationState.Complete -= CompleteEvent;

        SkeletonSoilder.AnimationState.Start -= SoilderStartEvent;
        SkeletonSoilder.AnimationState.Complete -= SoilderCompleteEvent;

        SkeletonTarget.AnimationState.Complete -= TargetCompleteEvent;
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);

        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);

        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);

        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);

        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);

        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);

        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);

        // The error-count event shares the miss handler because the miss label shows both counts.
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);

        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);

        SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
    }
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);

        BtnDelay.GetComponentInChildren<Text>().text= GameEntry.Localization.GetString("Main.Delay");

        // On the first open of a session this plays the clip, starts the countdown and builds the
        // notation. Later calls only refresh labels.
        if (!isInit)
        {
            OnUpdateMainData(null);
        }
        BtnBack.SetActive(false);
        // The cached delay is pushed to the slider and label before the change listener is
        // attached.
        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(this.delayValue);
        TxtValue.text = delayValue.ToString();
        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);

        // Dragging only updates the label through onValueChanged. The value is saved to the cache
        // and server once, when the drag ends.
        SignalConditionSlider.onValueChangedEnd = () =>
        {
            Save();
        };

        SkeletonSoilder.AnimationState.Start += SoilderStartEvent;

        Skeleton.AnimationState.Complete += CompleteEvent;

        SkeletonSoilder.AnimationState.Complete += SoilderCompleteEvent;

        SkeletonTarget.AnimationState.Complete += TargetCompleteEvent;

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);

        // Drops note-ons left from an earlier session so they do not trigger attacks when this one
        // starts.
        messageQueue.Clear();
        TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentPkData.TotalScore);
        TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
        ImgProgress.fillAmount = 0;
        // Reset so the end-of-song check cannot fire from the previous round's progress.
        pass98 = false;
    }

    /// <summary>
    /// The combo badge appears only from a count of 2. For example, ComboCount 3 shows "X3" for 1.5
    /// seconds. A count of 0 or 1 leaves any running timer to expire on its own.
    /// </summary>
    private void UpdateComboCount()
    {
        if (GameEntry.Data.Cache.CurrentPkData.ComboCount > 1)
        {
            ComboShowTime = showTime;
            TxtCombo.SetText("X" + GameEntry.Data.Cache.CurrentPkData.ComboCount.ToString());
        }
    }

    void OnUpdatePerfectCount(object userData)
    {
        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentPkData.PerfectCount);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);

        // Perfect and Good exclude each other: one timer is set and the other is zeroed, so only
        // the latest judgment is shown.
        PerfectShowTime = showTime;
        GoodShowTime = 0;

        UpdateComboCount();
    }

    void OnUpdateGoodCount(object userData)
    {
        TxtGood.SetText(GameEntry.Data.Cache.CurrentPkData.GoodCount);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        PerfectShowTime = 0;
        GoodShowTime = showTime;
        UpdateComboCount();
    }

    void OnUpdateMissCount(object userData)
    {
        // Shows misses and errors together. For example, 4 misses and 2 errors read "4+2". Both
        // judgment badges are hidden, and the combo timer is left alone.
        TxtMiss.SetText(string.Format("{0}+{1}",GameEntry.Data.Cache.CurrentPkData.MissCount,GameEntry.Data.Cache.CurrentPkData.ErrorCount));
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);

        PerfectShowTime = 0;
        GoodShowTime = 0;
    }

    void OnUpdateNormalCount(object userData)
    {
        // Refreshes score and combo without showing a judgment badge.
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        UpdateComboCount();
    }

    void SoilderStartEvent(TrackEntry trackEntry)
    {
        // Whenever the soldier starts "attack", the target plays "hurt" at double speed on track
        // 0, replacing its current animation.
        if(trackEntry.Animation.Name == "attack")
        {
            SkeletonTarget.AnimationState.TimeScale = 2;
            SkeletonTarget.AnimationState.SetAnimation(0, "hurt", false);
        }
    }

    void SoilderCompleteEvent(TrackEntry trackEntry)
    {
        // While note-ons are still queued, the soldier stays out of idle so the next queued attack
        // follows directly.
        if (messageQueue != null && messageQueue.Count == 0)
        {
            if (trackEntry.Animation.Name == "attack")
            {
                SkeletonSoilder.AnimationState.TimeScale = 1;
                SkeletonSoilder.AnimationState.SetAnimation(0, "idle", true);
            }
        }
    }

    void TargetCompleteEvent(TrackEntry trackEntry)
    {
        // Same rule for the target: it goes back to looping idle after "hurt" only when no
        // note-ons are waiting.
        if (messageQueue != null && messageQueue.Count == 0)
        {
            if (trackEntry.Animation.Name == "hurt")
            {
                SkeletonTarget.AnimationState.TimeScale = 1;
                SkeletonTarget.AnimationState.SetAnimation(0, "idle", true);
            }
        }
    }

    /// <summary>
    /// Fires when the countdown set by OnBtnPlay completes, both on first start and when resuming
    /// after a pause. It unpauses, shows the pause and back buttons, and starts music and the
    /// player.
    /// </summary>
    void CompleteEvent(TrackEntry trackEntry)
    {
        isPause = false;
        BtnPlay.SetActive(false);
        BtnPause.SetActive(true);
        BtnBack.SetActive(true);
        GameEntry.Audio.PlayBGM();
        isStart = true;
        Player.Play();
        GameEntry.Data.Cache.CurrentPkData.TotalNodes = Player.TotalHits;
        // The total score allows 2 points per hit. For example, 40 hits give a total of 80.
        GameEntry.Data.Cache.CurrentPkData.TotalScore = GameEntry.Data.Cache.CurrentPkData.TotalNodes * 2;
        TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentPkData.TotalScore);
        TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
    }

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);

    }

    private void OnUpdateScore(object userData)
    {
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score.ToString());
    }

    #region 界面基本事件
    /// <summary>
    /// 更新主数据
    /// </summary>
    private void OnUpdateMainData(object userData)
    {
        TxtSong.SetText(GameEntry.Data.Cache.MusicName);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentPkData.TotalScore);
        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentPkData.PerfectCount);
        TxtGood.SetText(GameEntry.Data.Cache.CurrentPkData.GoodCount);
        TxtMiss.SetText(string.Format("{0}+{1}",GameEntry.Data.Cache.CurrentPkData.MissCount,GameEntry.Data.Cache.CurrentPkData.ErrorCount));

        // Refreshes the progress bar from the cached progress as well.
        OnUpdateSongTime(null);

        // Once initialised, later main-data events stop here, after the label refresh.
        if (isInit)
        {
            return;
        }
        if (!isInit)
        {
            isInit = true;
        }
        GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip,1,false);
        // Starts the countdown. Playback itself begins in CompleteEvent.
        OnBtnPlay();

        // Any previous notation is cleared before the current note data is built.
        Player.ClearNotation();
        Player.CreateNotation(GameEntry.Data.Cache.CurrNoteData);
    }
    /// <summary>
    /// 打开延时设置
    /// </summary>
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
    /// 改变延时
    /// </summary>
    /// <param name="value"></param>
    private void OnSignalConditionSlider(float value)
    {
        // Truncates the slider value, so 12.7 becomes 12. Nothing is saved here; saving waits for
        // the end of the drag.
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }
    /// <summary>
    /// 保存
    /// </summary>
    private void Save()
    {
        // The cache is updated before the request is sent, so the new delay is kept locally even
        // if the request fails. The success tip appears only after the reply passes RetValue.Pass
        // and is parsed.
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto()
        {
            UserId = GameEntry.Data.User.AccountId,
            DelayValue = GameEntry.Data.Cache.MidiDelay
        }, (HttpCallBackArgs args) =>
         {
             RetValue.Pass(args, (string value) =>
             {
                 RetMidiSettingSetProto.GetEntity(value, (RetMidiSettingSetProto proto) =>
                 {
                     GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"));
                 });
             });
         });
    }
    /// <summary>
    /// 点击增加延迟
    /// </summary>
    private void OnBtnAdd()
    {
        // Steps by 5 and clamps at 2000. For example, 1998 becomes 2003, which is clamped to 2000.
        // Each press saves at once.
        delayValue += 5;
        if (delayValue > 2000)
        {
            delayValue = 2000;
        }
        SignalConditionSlider.value = delayValue;
        Save();
    }
    /// <summary>
    /// 点击减少延迟
    /// </summary>
    private void OnBtnMinus()
    {
        // Steps down by 5 and clamps at -2000. For example, -1997 becomes -2002, which is clamped
        // to -2000.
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
        // Progress is a 0–100 value mapped to a 0–1 fill, so 45 gives 0.45.
        ImgProgress.fillAmount = GameEntry.Data.Cache.CurrentPkData.Progress / 100f;

        if (!pass98)
        {
            if (GameEntry.Data.Cache.CurrentPkData.Progress >= 98)
            {
                pass98 = true;
            }
        }

    }
    /// <summary>
    /// 点击播放
    /// </summary>
    private void OnBtnPlay()
    {
        // Replays the countdown animation. Its completion resumes playback through CompleteEvent,
        // so resuming after a pause also waits for the countdown.
        Skeleton.gameObject.SetActive(true);
        Skeleton.AnimationState.SetAnimation(0, "animation", false);
        GameEntry.Audio.PlayEFM("Dida");
    }
    /// <summary>
    /// 点击暂停
    /// </summary>
    private void OnBtnPause()
    {
        // isStart stays true, so input is still dispatched. The resulting note-ons are dropped by
        // OnMidiEventNoteOn because isPause is set.
        isPause = true;
        BtnPlay.SetActive(true);
        BtnPause.SetActive(false);
        GameEntry.Audio.PauseBGM();
        Player.Pause();
    }
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Buttons are matched by GameObject name, so renaming a button in the scene disconnects
        // its action.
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
        }
    }
    /// <summary>
    /// 点击返回
    /// </summary>
    private void OnBtnReturnClick()
    {
        // Cleared before closing so Update stops reading input and progress straight away.
        isStart = false;
        GameEntry.Audio.SetNull();
        GameEntry.UI.CloseUIForm(UIFormId.UI_PkRhythm);
        GameEntry.UI.OpenUIForm(UIFormId.UI_PkResult);
    }
    #endregion
    #region Combo逻辑
    /// <summary>
    /// 更新Combo
    /// </summary>
    private void UpdateCombo()
    {
        // Each badge timer counts down by frame time while positive. The badge is shown while its
        // timer is above 0 and hidden otherwise, and SetActive is called only when the state
        // changes.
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

        if(ComboShowTime > 0)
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
    }
    float PerfectShowTime = 0;

    float ComboShowTime = 0;

    float GoodShowTime = 0;

    /// <summary>
    /// Seconds each badge stays visible after its event.
    /// </summary>
    const float showTime = 1.5f;
    #endregion

    /// <summary>
    /// Holds a whole-number delay in a float. The buttons keep it within -2000..2000.
    /// </summary>
    float delayValue = 0;
    private void Update()
    {
        if (isStart)
        {
            // Space always counts as a tap. A mouse click counts only if none of the UI objects
            // under it has one of the listed names.
            if (Input.GetKeyDown(KeyCode.Space)|| Input.GetMouseButtonDown(0))
            {
                bool isUI = false;
                if (Input.GetMouseButtonDown(0))
                {
                    PointerEventData eventData = new PointerEventData(EventSystem.current);
                    eventData.position = Input.mousePosition;
                    List<RaycastResult> results = new List<RaycastResult>();
                    // Raycasts every UI element under the pointer, so a click on any listed
                    // control, the slider area or the background is treated as UI and not as a
                    // tap.
                    EventSystem.current.RaycastAll(eventData, results);
                    if (results.Count > 0)
                    {
                        for (int i = 0; i < results.Count; i++)
                        {
                            if (results[i].gameObject.name == "BtnAddSpeed" ||
                           results[i].gameObject.name == "BtnMinusSpeed" ||
                           results[i].gameObject.name == "BtnBack" ||
                            results[i].gameObject.name == "BtnPause" ||
                             results[i].gameObject.name == "BtnPlay" ||
                             results[i].gameObject.name == "BtnAdd" ||
                            results[i].gameObject.name == "BtnMinus" ||
                            results[i].gameObject.name == "BtnDelay" ||
                            results[i].gameObject.name == "BackGround"||
                            results[i].gameObject.name == "HandleSlideArea"||
                            results[i].gameObject.name == "BgScroilBar")
                            {
                                isUI = true;
                                break;
                            }
                        }
                    }

                }
                if (!isUI)
                {
                    // Taps are sent through the event system instead of being queued directly, so
                    // they take the same path as real note-ons and obey the pause check.
                    GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1,1,1,0,0));
                }

            }
        }

        if (messageQueue != null && messageQueue.Count > 0)
        {
            // Only one message is handled per frame, so a burst of taps is spread over the
            // following frames.
            messageQueue.Dequeue();
            SkeletonSoilder.AnimationState.TimeScale = 4.5f;
            // The attack runs at 4.5× speed and is queued after the current animation. Its start
            // makes the target react through SoilderStartEvent.
            SkeletonSoilder.AnimationState.AddAnimation(0, "attack",false,0);
            Player.MidiEventOn();
        }

        if (isStart)
        {
            int fillSongProgress = (int)GameEntry.Audio.BgProgress;
            // Progress only ever increases. The time is recorded only once the music time is above
            // 1, so early readings do not overwrite it.
            if (fillSongProgress > GameEntry.Data.Cache.CurrentPkData.Progress)
            {
                GameEntry.Data.Cache.CurrentPkData.Progress = fillSongProgress;
                if (GameEntry.Audio.BgTime > 1)
                {
                    GameEntry.Data.Cache.CurrentPkData.Time = GameEntry.Audio.BgTime;
                }
            }

            if (pass98)
            {
                // After the 98 latch, a progress reading of 0 is taken as the end of the song and
                // closes the round.
                if ((int)GameEntry.Audio.BgProgress == 0)
                {
                    OnBtnReturnClick();
                }
            }
        }

        // Runs every frame, even before the start, so badges still expire while paused.
        UpdateCombo();
    }
}
