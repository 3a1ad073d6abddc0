/*
 * Runs one round of a tap-along music game over the shared CurrentHitNailData cache. OnOpen loads
 * the song and notation once, wires the event listeners and the delay slider, and then starts play
 * through CompleteEvent, reached either after a seven-second wait or when the countdown skeleton
 * animation completes. Taps from the space key, the mouse or MIDI all arrive as
 * Eve_OnMidiEventNoteOn. They are queued only while the round is running and unpaused, and Update
 * hands at most one per frame to the notation player. Score events raised elsewhere refresh the
 * labels and briefly show Perfect, Good and combo badges. Audio progress drives the progress bar,
 * a clear animation at 95% and the switch to the result form.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PridaVia;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIHitNailGameForm : UIFormBase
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
    private NotationPlayerHitNail Player;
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
    private SkeletonGraphic Skeleton;
    [SerializeField]
    private GameObject BtnPlay;
    [SerializeField]
    private GameObject BtnBack;
    [SerializeField]
    private Button BtnDelay;
    [SerializeField]
    private Image ImgBg;
    [SerializeField]
    private SkeletonGraphic SkeletonTips;

    /// <summary>
    /// Set by CompleteEvent and cleared by OnBtnReturnClick. It gates both tap detection and
    /// progress tracking in Update.
    /// </summary>
    bool isStart=false;
    /// <summary>
    /// Holds one entry per accepted tap. The stored value is never read, only the count matters.
    /// Update drains at most one entry per frame, so a burst of taps is handed to the player over
    /// the following frames.
    /// </summary>
    Queue messageQueue = new Queue();
    List<GameObject> listArrows = new List<GameObject>();

    /// <summary>
    /// True once OnUpdateMainData has played the clip and built the notation. OnClose clears it, so
    /// the next open loads the song again.
    /// </summary>
    bool isInit = false;
    /// <summary>
    /// Starts true, so no tap can be queued before play begins. CompleteEvent clears it and
    /// OnBtnPause sets it again.
    /// </summary>
    bool isPause = true;

    private void Awake()
    {

    }
    /// <summary>
    /// Seconds left for each badge to stay visible. The score handlers reset these to showTime, and
    /// UpdateCombo counts them down by frame time.
    /// </summary>
    private float PerfectShowTime;
    private float ComboShowTime;
    private float GoodShowTime;
    const float showTime = 1.5f;



    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        TxtSong = null;
        TxtCurrScore= null;
        TxtTotalScore = null;
        Player.Pause();
    }

    /// <summary>
    /// Listens for Eve_OnMidiEventNoteOn, which Update also raises for keyboard and mouse taps, so
    /// both input paths end here.
    /// </summary>
    private void OnMidiEventNoteOn(object userData)
    {
        // Taps that arrive before start or while paused are dropped. They are not kept for later.
        if (isStart && !isPause)
        {
            messageQueue.Enqueue(1);
        }
    }

    protected override void OnClose()
    {
        isInit = false;
        Skeleton.AnimationState.Complete -= CompleteEvent;
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        // Eve_OnUpdateMissCount and Eve_ErrorCount both update the miss text, which shows misses and
        // errors as "miss+error".
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
        SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
    }

    /// <summary>
    /// Working copy of the cache's MidiDelay. The slider writes whole numbers into it, and the add
    /// and minus buttons move it in steps of 5 within -2000 to 2000. Save copies it back to the
    /// cache and to the server.
    /// </summary>
    float delayValue = 0;
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        BtnDelay.GetComponentInChildren<Text>().text = GameEntry.Localization.GetString("Main.Delay");
        // The song and notation are loaded only on the first open after OnClose has reset isInit.
        if (!isInit)
        {
            OnUpdateMainData(null);
        }
        // Back stays hidden until CompleteEvent starts play.
        BtnBack.SetActive(false);
        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(delayValue);
        TxtValue.text = delayValue.ToString();
        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
        // Saving happens when a drag ends, not on every value change, so one drag sends a single
        // request.
        SignalConditionSlider.onValueChangedEnd = () =>
        {
            Save();
        };

        // A time scale of 0 freezes the countdown animation until OnBtnPlay sets it to 1.
        Skeleton.AnimationState.TimeScale = 0;
        // Because of this subscription, finishing any animation on Skeleton calls CompleteEvent
        // and starts or resumes play.
        Skeleton.AnimationState.Complete += CompleteEvent;
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);

        // The queue is cleared so taps left from an earlier round are not replayed.
        messageQueue.Clear();
        TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.TotalScore);
        TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
        ImgProgress.fillAmount = 0;
        // pass95 is reset here so the clear animation and the end check in Update can fire again
        // this round.
        pass95 = false;
        SkeletonTips.gameObject.SetActive(false);
        // Eartrain mode hides the notation and the background, while the other mode shows them.
        // Both branches play an effect sound and start the same seven-second lead-in.
        if (GameEntry.Data.Cache.CurrentHitNailData.HitNailCourseType == HitNailCourse.Eartrain)
        {
            Player.setShowNotation(false);
            ImgBg.gameObject.SetActive(false);
            GameEntry.Audio.PlayEFM("ZiXi");
            StartCoroutine(ExecutePlay());
        }
        else
        {
            Player.setShowNotation(true);
            ImgBg.gameObject.SetActive(true);
            GameEntry.Audio.PlayEFM("ZhunBei");
            StartCoroutine(ExecutePlay());
        }
        GameEntry.UI.HideUIForm(UIFormId.UI_HitNailList);
    }
    /// <summary>
    /// The pause button is hidden during the seven-second lead-in. After the wait, CompleteEvent is
    /// called with null, which it does not use.
    /// </summary>
    IEnumerator ExecutePlay()
    {
        BtnPause.SetActive(false);
        yield return new WaitForSeconds(7);
        CompleteEvent(null);
    }


    /// <summary>
    /// A combo above 1 shows "X" plus the count for showTime seconds. A combo above 3 also plays a
    /// random hit animation on track 0 of SkeletonTips. For example, a combo of 2 shows "X2" with
    /// no animation, and a combo of 4 shows "X4" and may start a hit animation.
    /// </summary>
    private void UpdateComboCount()
    {
        if (GameEntry.Data.Cache.CurrentHitNailData.ComboCount > 1)
        {
            ComboShowTime = showTime;
            TxtCombo.SetText("X"+ GameEntry.Data.Cache.CurrentHitNailData.ComboCount.ToString());
        }
        if (GameEntry.Data.Cache.CurrentHitNailData.ComboCount > 3)
        {
            TrackEntry trackEntry = SkeletonTips.AnimationState.GetCurrent(0);
            string[] hitAnimations = { "hit1", "hit2", "hit3", "hit4"};
            // A hit or clear animation that is still running is left alone. Any other running
            // animation, such as a miss, is replaced.
            if (trackEntry != null && !trackEntry.IsComplete)
            {
                var name = trackEntry.Animation.Name;
                string[] clearAnimations = { "clear1", "clear2", "clear3", "clear4" };
                if (!hitAnimations.Contains(name) && !clearAnimations.Contains(name))
                {
                    if (!SkeletonTips.gameObject.activeSelf)
                    {
                        SkeletonTips.gameObject.SetActive(true);
                    }
                    SkeletonTips.AnimationState.SetAnimation(0, hitAnimations[UnityEngine.Random.Range(0,hitAnimations.Length)], false);
                }
            }
            else
            {
                if (!SkeletonTips.gameObject.activeSelf)
                {
                    SkeletonTips.gameObject.SetActive(true);
                }
                SkeletonTips.AnimationState.SetAnimation(0, hitAnimations[UnityEngine.Random.Range(0, hitAnimations.Length)], false);
            }

        }
    }

    /// <summary>
    /// A perfect clears the Good timer, so only the latest judgment badge is visible.
    /// </summary>
    private void OnUpdatePerfectCount(object userData)
    {
        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentHitNailData.PerfectCount);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.Score);
        PerfectShowTime = showTime;
        GoodShowTime = 0;
        UpdateComboCount();
    }

    private void OnUpdateGoodCount(object userData)
    {
        TxtGood.SetText(GameEntry.Data.Cache.CurrentHitNailData.GoodCount);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.Score);
        PerfectShowTime = 0;
        GoodShowTime = showTime;
        UpdateComboCount();
    }

    private void OnUpdateMissCount(object userData)
    {
        // Misses and errors are shown as one label. For example, 3 misses and 2 errors display as
        // "3+2".
        TxtMiss.SetText(string.Format("{0}+{1}", GameEntry.Data.Cache.CurrentHitNailData.MissCount, GameEntry.Data.Cache.CurrentHitNailData.ErrorCount));
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.Score);
        PerfectShowTime = 0;
        GoodShowTime = 0;
        var trackEntry = SkeletonTips.AnimationState.GetCurrent(0);
        string[] missAnimations = { "Miss1", "Miss2", "Miss3", "Miss4", "Miss5", "Miss6", "Miss7" };
        // A running miss or clear animation is kept. Any other running animation, such as a hit,
        // is replaced by a random miss animation.
        if (trackEntry != null && !trackEntry.IsComplete)
        {
            var name = trackEntry.Animation.Name;
            string[] clearAnimations = { "clear1", "clear2", "clear3", "clear4" };
            if (!missAnimations.Contains(name) && !clearAnimations.Contains(name))
            {
                if (!SkeletonTips.gameObject.activeSelf)
                {
                    SkeletonTips.gameObject.SetActive(true);
                }
                SkeletonTips.AnimationState.SetAnimation(0, missAnimations[UnityEngine.Random.Range(0, missAnimations.Length)], false);
            }
        }
        else
        {
            if (!SkeletonTips.gameObject.activeSelf)
            {
                SkeletonTips.gameObject.SetActive(true);
            }
            SkeletonTips.AnimationState.SetAnimation(0, missAnimations[UnityEngine.Random.Range(0, missAnimations.Length)], false);
        }


    }

    /// <summary>
    /// Refreshes only the score and the combo, without changing the Perfect or Good badges.
    /// </summary>
    private void OnUpdateNormalCount(object userData)
    {
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.Score);
        UpdateComboCount();
    }

    /// <summary>
    /// Reached from the countdown animation's Complete event and from the seven-second timer. It
    /// unpauses, swaps the play and pause buttons, resumes the background music, starts the player
    /// and recomputes the totals from the player's hit count.
    /// </summary>
    private void CompleteEvent(TrackEntry trackEntry)
    {
        isPause = false;
        BtnPlay.SetActive(false);
        BtnPause.SetActive(true);
        BtnBack.SetActive(true);
        GameEntry.Audio.PlayBGM();
        isStart = true;
        Player.Play();
        GameEntry.Data.Cache.CurrentHitNailData.TotalNodes = Player.TotalHits;
        // Each hit is worth two points. For example, 40 hits give a total score of 80.
        GameEntry.Data.Cache.CurrentHitNailData.TotalScore = GameEntry.Data.Cache.CurrentHitNailData.TotalNodes * 2;
        TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.TotalScore);
        TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
    }

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
    }

    private void OnUpdateScore(object userData)
    {
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.Score.ToString());
    }

    /// <summary>
    /// Every call refreshes the labels and the progress bar. Only the first call after an open also
    /// plays the clip and rebuilds the notation, because isInit returns early on later calls.
    /// </summary>
    private void OnUpdateMainData(object userData)
    {
        TxtSong.SetText(GameEntry.Data.Cache.MusicName);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.Score);
        TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentHitNailData.TotalScore);

        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentHitNailData.PerfectCount);
        TxtGood.SetText(GameEntry.Data.Cache.CurrentHitNailData.GoodCount);
        // This shows MissCount alone until OnUpdateMissCount rewrites the label in the
        // "miss+error" form.
        TxtMiss.SetText(GameEntry.Data.Cache.CurrentHitNailData.MissCount);

        OnUpdateSongTime(null);

        if (isInit)
        {
            return;
        }
        if (!isInit)
        {
            isInit = true;
        }
        GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip, 1, false);
        // The notation is cleared before it is created, so notes from the previous song do not
        // remain.
        Player.ClearNotation();
        Player.CreateNotation(GameEntry.Data.Cache.CurrNoteData);


    }

    /// <summary>
    /// Toggles the delay settings panel each time BtnDelay is clicked.
    /// </summary>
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
        // The value is truncated to a whole number. For example, 12.7 becomes 12.
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }
    /// <summary>
    /// Stores the delay as an int in the cache and sends it with the account id. A success tip is
    /// shown only when the reply parses.
    /// </summary>
    private void Save()
    {
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto()
        {
            UserId = GameEntry.Data.User.AccountId,
            DelayValue = GameEntry.Data.Cache.MidiDelay,
        }, (args =>
        {
            RetValue.Pass(args, value =>
            {
                RetMidiSettingSetProto.GetEntity(value, proto =>
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"));
                });
            },null);
        }));
    }
    private void OnBtnAdd()
    {
        // The value moves in steps of 5 and is clamped at 2000. For example, 1998 becomes 2003 and
        // is then clamped to 2000. The new value is saved at once.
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
        // Progress runs from 0 to 100 and is scaled to a fill of 0 to 1. For example, 37 gives
        // 0.37.
        ImgProgress.fillAmount = GameEntry.Data.Cache.CurrentHitNailData.Progress / 100.0f;
        // This fires once per round, the first time progress reaches 95. A random clear animation
        // then plays, which the hit and miss handlers will not interrupt.
        if (!pass95 && GameEntry.Data.Cache.CurrentHitNailData.Progress >= 95)
        {
            pass95 = true;
            string[] clearAnimations = { "clear1", "clear2", "clear3", "clear4" };
            if (!SkeletonTips.gameObject.activeSelf)
            {
                SkeletonTips.gameObject.SetActive(true);
            }
            SkeletonTips.AnimationState.SetAnimation(0, clearAnimations[UnityEngine.Random.Range(0, clearAnimations.Length)], false);
        }
    }

   

    /// <summary>
    /// Restarts the countdown animation from its beginning and unfreezes it. When the animation
    /// completes, CompleteEvent resumes play.
    /// </summary>
    private void OnBtnPlay()
    {
        Skeleton.gameObject.SetActive(true);
        Skeleton.AnimationState.SetAnimation(0, "animation", false);
        Skeleton.AnimationState.TimeScale = 1;
        GameEntry.Audio.PlayEFM("Dida");
    }

    /// <summary>
    /// Blocks new taps and pauses the background music. Resuming goes through OnBtnPlay's
    /// countdown.
    /// </summary>
    private void OnBtnPause()
    {
        isPause = true;
        BtnPlay.SetActive(true);
        BtnPause.SetActive(false);
        GameEntry.Audio.PauseBGM();

    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        var name = go.name;

        // Buttons are matched by GameObject name. BtnAdd, BtnMinus, BtnPause and BtnPlay are
        // matched as string literals.
        switch (name)
        {
            case  nameof(BtnBack):
                OnBtnReturnClick();
                break;
            case nameof(BtnDelay):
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
            default:
                break;
        }
    }

    /// <summary>
    /// Stops input and playback, clears audio, closes this form and opens the hit-nail result form.
    /// </summary>
    private void OnBtnReturnClick()
    {
        // isStart is cleared first, so Update stops raising taps and checking progress once this
        // form is on its way out.
        isStart = false;
        Player.Pause();
        GameEntry.Audio.SetNull();
        GameEntry.UI.CloseUIForm(UIFormId.UI_HitNailGame);
        GameEntry.UI.OpenUIForm(UIFormId.UI_HitNailResult);
    }
    /// <summary>
    /// Called every frame, including before play starts. Each badge is shown while its timer is
    /// positive and hidden once the timer runs out. For example, 1.5 seconds at 60 frames per
    /// second keeps a badge up for about 90 frames.
    /// </summary>
    void UpdateCombo()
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
    }

    bool pass95 = false;

    void Update()
    {

        if (isStart)
        {
            // The space key always counts as a tap. A mouse click counts only when it is not over
            // one of the controls listed below.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                bool isOnButton = false;
                if (Input.GetMouseButtonDown(0))
                {
                    //如果是鼠标点击 射线检测
                    PointerEventData eventData = new PointerEventData(EventSystem.current);
                    eventData.position = Input.mousePosition;
                    List<RaycastResult> results = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(eventData, results);
                    if (results.Count > 0)
                    {
                        // If any raycast hit has one of these names, the click is not a note. This
                        // covers the buttons, the slider parts and the panel background.
                        for (int i = 0; i < results.Count; i++)
                        {
                            if (results[i].gameObject.name == "BtnAddSpeed")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BtnMinusSpeed")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BtnBack")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BtnPause")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BtnPlay")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BtnAdd")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BtnMinus")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BtnDelay")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BackGround")
                            {
                                isOnButton = true;
                                break;
                            }

                            if (results[i].gameObject.name == "HandleSlideArea")
                            {
                                isOnButton = true;
                                break;
                            }
                            if (results[i].gameObject.name == "BgScroilBar")
                            {
                                isOnButton = true;
                                break;
                            }
                        }
                    }
                }
                if (!isOnButton)
                {
                    // Raised as the same Eve_OnMidiEventNoteOn event that MIDI input uses, so every
                    // tap goes through one path.
                    GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn,
                   GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1, 1, 1));
                }
            }
        }

        // At most one queued tap is passed to the player per frame.
        if (messageQueue != null)
        {
            if (messageQueue.Count > 0)
            {
                messageQueue.Dequeue();
                Player.MidiEventOn();
            }
        }
        if (isStart)
        {
            // Progress is only ever raised here, so lower BgProgress readings are ignored. Time is
            // copied only while BgTime is above 1.
            if ((int)GameEntry.Audio.BgProgress > GameEntry.Data.Cache.CurrentHitNailData.Progress)
            {
                GameEntry.Data.Cache.CurrentHitNailData.Progress = (int)GameEntry.Audio.BgProgress;
                if (GameEntry.Audio.BgTime > 1)
                {
                    GameEntry.Data.Cache.CurrentHitNailData.Time = GameEntry.Audio.BgTime;
                }
            }
            // A BgProgress that truncates to 0 after the 95% mark ends the round through
            // OnBtnReturnClick. Before that mark, a reading of 0 does nothing.
            if (pass95 && ((int)GameEntry.Audio.BgProgress) == 0)
            {
                OnBtnReturnClick();
            }
        }
        UpdateCombo();
    }
}
