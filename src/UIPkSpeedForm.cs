/*
 * Runs a timed tapping round over a song. While the round runs and is unpaused, each key press,
 * mouse click or note-on event queues a shot, which Update turns into an archer animation, a score
 * point and an arrow coroutine. Opening the form plays a countdown whose completion starts music
 * and input. Score milestones drive drum and target animations, and audio progress is copied into
 * the shared PK data each frame. When playback wraps to zero after passing 98 percent, the round
 * ends and the result form opens. A slider and step buttons edit and save a MIDI delay.
 */
using PridaVia;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// pk赛
/// </summary>
public class UIPkSpeedForm : UIFormBase
{
    [SerializeField]
    private Text TxtSong;
    [SerializeField]
    private Text TxtCurrScore;
    [SerializeField]
    private Text TxtTotalScore;
    [SerializeField]
    private Image ImgProgress;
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
    private SkeletonGraphic Skeleton;
    [SerializeField]
    private SkeletonGraphic SkeletonArcher;
    [SerializeField]
    private SkeletonGraphic SkeletonPlayDrum;
    [SerializeField]
    private GameObject BtnBack;
    [SerializeField]
    private GameObject ImageArrow;
    [SerializeField]
    private SkeletonGraphic SkeletonTarget;
    [SerializeField]
    private GameObject Target;

    /// <summary>
    /// 是否开始
    /// </summary>
    bool isStart = false;
    /// <summary>
    /// 是否初始化
    /// </summary>
    bool isInit = false;

    /// <summary>
    /// 达到98进度
    /// </summary>
    bool pass98 = false;
    private void Awake()
    {

    }

    /// <summary>
    /// Drops the references to the three score texts when the form is destroyed; the other
    /// serialized fields are left as they are.
    /// </summary>
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        TxtSong = null;
        TxtCurrScore = null;
        TxtTotalScore = null;
    }
    /// <summary>
    /// 进度
    /// </summary>
    List<bool> listProgress = new List<bool>();
    /// <summary>
    /// 接到按下消息队列
    /// </summary>
    Queue messageQueue = new Queue();
    /// <summary>
    /// 箭队列
    /// </summary>
    List<GameObject> listArrows = new List<GameObject>();

    /// <summary>
    /// The argument is ignored. A press counts only after the countdown has set isStart and cleared
    /// isPause, so taps during the countdown or while paused are dropped, not queued.
    /// </summary>
    private void OnMidiEventNoteOn(object userData)
    {
        if (isStart)
        {
            if (!isPause)
                messageQueue.Enqueue(1);
        }
        
    }
    /// <summary>
    /// 关闭时
    /// </summary>
    protected override void OnClose()
    {
        // Clearing isInit makes the next OnOpen run the full start sequence again (song clip and
        // countdown), instead of only refreshing the texts.
        isInit = false;

        // Each subscription added in OnOpen is removed here, so reopening the form does not attach
        // the handlers twice.
        Skeleton.AnimationState.Complete -= CompleteEvent;
        SkeletonArcher.AnimationState.Complete -= CompleteArcherEvent;
        SkeletonPlayDrum.AnimationState.Complete -= PlayDrumCompleteEvent;
        SkeletonTarget.AnimationState.Complete -= TargetCompleteEvent;
        PridaVia.GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        PridaVia.GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.SongStart, OnSongStart);
        PridaVia.GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
        PridaVia.GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        PridaVia.GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);

        // DoShoot only hides its arrows and keeps them in listArrows, so they are destroyed here.
        for (int i = 0; i < listArrows.Count; i++)
        {
            Destroy(listArrows[i]);
        }
        listArrows.Clear();
    }
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // On a first open this sets the texts, starts the song clip and plays the countdown
        // animation. The round itself begins only when that animation completes in CompleteEvent.
        if (!isInit)
        {
            OnUpdateMainData(null);
        }
        BtnBack.SetActive(false);
        // The slider and label start from the cached delay. Dragging only updates delayValue, and
        // the value is saved when the drag ends.
        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(delayValue);
        TxtValue.text = delayValue.ToString();
        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
        SignalConditionSlider.onValueChangedEnd = () => { Save(); };
        Skeleton.AnimationState.Complete += CompleteEvent;
        SkeletonArcher.AnimationState.Complete += CompleteArcherEvent;
        SkeletonPlayDrum.AnimationState.Complete += PlayDrumCompleteEvent;
        SkeletonTarget.AnimationState.Complete += TargetCompleteEvent;
        PridaVia.GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        PridaVia.GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.SongStart, OnSongStart);
        PridaVia.GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
        PridaVia.GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        PridaVia.GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        // Drops shots left over from an earlier round and resets the five milestone flags that
        // DoShoot checks at 20, 40, 50, 80 and 100 percent.
        messageQueue.Clear();
        listProgress.Clear();

        listProgress.Add(false);
        listProgress.Add(false);
        listProgress.Add(false);
        listProgress.Add(false);
        listProgress.Add(false);
        // Clears the target's track and leaves the drummer idling until the countdown finishes.
        SkeletonTarget.AnimationState.SetEmptyAnimation(0, 0);
        SkeletonPlayDrum.AnimationState.SetAnimation(0, "idle", true);
        ImgProgress.fillAmount = 0;
        pass98 = false;
    }

    /// <summary>
    /// Returns the archer to its loop at normal speed only when a shot animation ends with no
    /// further shots waiting. While the queue is non-empty, Update keeps appending shots at triple
    /// speed.
    /// </summary>
    private void CompleteArcherEvent(Spine.TrackEntry trackEntry)
    {
        if (messageQueue != null && messageQueue.Count == 0)
        {
            if (trackEntry.Animation.Name == "shejian")
            {
                SkeletonArcher.AnimationState.TimeScale = 1;
                SkeletonArcher.AnimationState.SetAnimation(0, "animation", true);
            }
        }
    }


    /// <summary>
    /// Only MusicEnd queues the target's break animation, so its end is the path out of a won
    /// round.
    /// </summary>
    private void TargetCompleteEvent(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == "sanji")
        {
            OnBtnReturnClick();
        }
    }
    /// <summary>
    /// Any completed drum animation other than dagu, such as a milestone clip queued by DoShoot, is
    /// followed by the dagu loop.
    /// </summary>
    private void PlayDrumCompleteEvent(Spine.TrackEntry trackEntry)
    {
        if(trackEntry.Animation.Name != "dagu")
        { 
            SkeletonPlayDrum.AnimationState.SetAnimation(0, "dagu", true);
        }
    }
    /// <summary>
    /// Fires when the countdown started by OnBtnPlay ends. It unpauses, shows the pause and back
    /// buttons, resumes the song and sets isStart, which enables input, progress tracking and the
    /// end check in Update.
    /// </summary>
    private void CompleteEvent(Spine.TrackEntry trackEntry)
    {
        isPause = false;
        BtnPlay.SetActive(false);
        BtnPause.SetActive(true);
        BtnBack.SetActive(true);
        PridaVia.GameEntry.Audio.PlayBGM();
        Skeleton.gameObject.SetActive(false);
        isStart = true;
        SkeletonPlayDrum.AnimationState.SetAnimation(0, "dagu", true);
    }

    /// <summary>
    /// 播放完成
    /// </summary>
    private void MusicEnd()
    {
        PridaVia.GameEntry.Log(PridaVia.LogCategory.NORMAL, "game over");
        // In a won round, every visible arrow is moved up into the target and the break animation
        // is queued; TargetCompleteEvent then opens the result form. Otherwise the result form
        // opens at once.
        if(PridaVia.GameEntry.Data.Cache.CurrentPkData.Score >= PridaVia.GameEntry.Data.Cache.CurrentPkData.TotalScore)
        {
            for (int i = 0; i < listArrows.Count; i++)
            {
                if (listArrows[i].activeSelf)
                {
                    listArrows[i].transform.DOMoveY( SkeletonTarget.transform.position.y + UnityEngine.Random.Range(0.0f, 80.0f), 0.2f);
                }
            }
            SkeletonTarget.AnimationState.AddAnimation(0, "sanji", false, 0);
            PridaVia.GameEntry.Audio.PlayEFM("Broken");
        }
        else
        {
            OnBtnReturnClick();
        }
    }

    protected override void OnInit(object userData)
    {
        base.OnInit(userData);
    }

    /// <summary>
    /// 更新分数
    /// </summary>
    private void OnUpdateScore(object userData)
    {
        TxtCurrScore.SetText(PridaVia.GameEntry.Data.Cache.CurrentPkData.Score.ToString());
    }
    /// <summary>
    /// 更新数据
    /// </summary>
    /// <param name="userData"></param>
    private void OnUpdateMainData(object userData)
    {
        TxtSong.SetText(PridaVia.GameEntry.Data.Cache.MusicName);
        TxtCurrScore.SetText((float)PridaVia.GameEntry.Data.Cache.CurrentPkData.Score);
        TxtTotalScore.SetText((float)PridaVia.GameEntry.Data.Cache.CurrentPkData.TotalScore);
        OnUpdateSongTime(null);
        // Later Eve_UpdataeMainData events only refresh the texts; the song and the countdown
        // start once per open.
        if (isInit)
        {
            return;
        }
        if (!isInit)
        {
            isInit = true;
        }
        PridaVia.GameEntry.Audio.PlayBGM(PridaVia.GameEntry.Data.Cache.CurrClip);
        OnBtnPlay();
    }

    /// <summary>
    /// 歌曲开始
    /// </summary>
    /// <param name="userData"></param>
    private void OnSongStart(object userData)
    {

    }

    /// <summary>
    /// 设置延迟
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
    float delayValue;
    /// <summary>
    /// 信号调节
    /// </summary>
    /// <param name="value"></param>
    private void OnSignalConditionSlider(float value)
    {
        // Truncates toward zero, e.g. 12.7 becomes 12 and -12.7 becomes -12. Nothing is saved
        // until the drag ends.
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }
    /// <summary>
    /// 保存
    /// </summary>
    private void Save()
    {
        // The cache is set before the request, so the new delay holds locally whatever the reply.
        // The tip appears only when the reply passes RetValue.Pass and parses.
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto { UserId = GameEntry.Data.User.AccountId, DelayValue = GameEntry.Data.Cache.MidiDelay }, (args) =>
        {
            RetValue.Pass(args, (value) =>
            {
                RetMidiSettingSetProto.GetEntity(value, (proto) =>
                {
                    GameEntry.UI.OpenTipForm(PridaVia.GameEntry.Localization.GetString("AlienMain.SaveSuccess"));
                });
            });
        });
    }

    private void OnBtnAdd()
    {
        // Steps by 5 and clamps at 2000, e.g. 1998 becomes 2000. Each press saves at once.
        delayValue += 5f;
        if (delayValue > 2000f)
        {
            delayValue = 2000f;
        }
        SignalConditionSlider.value = delayValue;
        Save();
    }

    private void OnBtnMinus()
    {
        // Steps by 5 and clamps at -2000, e.g. -1998 becomes -2000, then saves.
        delayValue -= 5f;
        if (delayValue < -2000)
        {
            delayValue = -2000;
        }
        SignalConditionSlider.value = delayValue;
        Save();
    }

    /// <summary>
    /// 更新时间
    /// </summary>
    private void OnUpdateSongTime(object userData)
    {
        if (isStart == false)
            return;
        // Progress is treated as a percentage, so 75 fills three quarters of the bar.
        ImgProgress.fillAmount =PridaVia. GameEntry.Data.Cache.CurrentPkData.Progress / 100f;
        // pass98 latches once progress reaches 98. Update uses it to tell a finished song from a
        // fresh start when BgProgress drops back to 0.
        if (!pass98)
            if (PridaVia.GameEntry.Data.Cache.CurrentPkData.Progress >= 98)
                pass98 = true;
    }

    /// <summary>
    /// Used both to start and to resume. The countdown replays, and its completion in CompleteEvent
    /// restarts the song.
    /// </summary>
    private void OnBtnPlay()
    {
        Skeleton.gameObject.SetActive(true);
        Skeleton.AnimationState.SetAnimation(0, "animation", false);
        PridaVia.GameEntry.Audio.PlayEFM("Dida");
    }
    /// <summary>
    /// 暂停
    /// </summary>
    private void OnBtnPause()
    {
        // isPause stops new presses from being queued, but shots already queued still fire in
        // Update.
        isPause = true;
        BtnPlay.SetActive(true);
        BtnPause.SetActive(false);
        PridaVia.GameEntry.Audio.PauseBGM();
        SkeletonPlayDrum.AnimationState.SetAnimation(0, "idle", true);
    }
    /// <summary>
    /// Starts true, so nothing is queued until CompleteEvent clears it.
    /// </summary>
    bool isPause = true;
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        // Buttons are told apart by GameObject name, so a button renamed in the scene no longer
        // reaches its handler.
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
            default:
                break;
        }
    }
    /// <summary>
    /// 返回
    /// </summary>
    private void OnBtnReturnClick()
    {
        // Clearing isStart first stops input and the end check in Update before the form closes.
        isStart = false;
        GameEntry.Audio.SetNull();
        GameEntry.UI.CloseUIForm(UIFormId.UI_PkSpeed);
        GameEntry.UI.OpenUIForm(UIFormId.UI_PkResult);
    }

    IEnumerator DoShoot()
    {
        // The arrow appears 0.3 seconds after its shot leaves the queue, 200 units left of the
        // target at a random height within 45 units of it. It then flies 45 to 95 units right in
        // 0.2 seconds.
        yield return new WaitForSeconds(0.3f);
        GameObject goArrow = Instantiate(ImageArrow);
        goArrow.transform.SetParent(SkeletonTarget.transform.parent);
        var pos = Target.transform.position;
        goArrow.transform.position = new Vector3(pos.x - 200, pos.y + UnityEngine.Random.Range(-45.0f, 45.0f ), pos.z);
        goArrow.SetActive(true);
        listArrows.Add(goArrow);
        var tweener = goArrow.transform.DOMoveX(pos.x - 130.0f - UnityEngine.Random.Range(-25.0f, 25.0f), 0.2f);
        yield return tweener.WaitForCompletion();
        // Integer percent of the total, e.g. score 30 of 60 gives 3000 / 60 = 50. In this else-if
        // chain a shot fires at most one milestone, the lowest unfired one reached. At 45 percent
        // with none fired, only the 20 milestone plays; the 40 milestone plays on the next shot.
        int percent = PridaVia.GameEntry.Data.Cache.CurrentPkData.Score * 100 / PridaVia.GameEntry.Data.Cache.CurrentPkData.TotalScore;
        if (percent >= 20 && listProgress[0] == false)
        {
            SkeletonPlayDrum.AnimationState.AddAnimation(0, "1", false, 0);
            listProgress[0] = true;
            GameEntry.Audio.PlayEFM("Great");
        }
        else if (percent >= 40 && listProgress[1] == false)
        {
            SkeletonPlayDrum.AnimationState.AddAnimation(0, "2", false, 0);
            listProgress[1] = true;
            GameEntry.Audio.PlayEFM("Closer");
        }
        else if (percent >= 50 && listProgress[2] == false)
        {
            SkeletonPlayDrum.AnimationState.AddAnimation(0, "3", false, 0);
            listProgress[2] = true;
            GameEntry.Audio.PlayEFM("Half");
        }
        else if (percent >= 80 && listProgress[3] == false)
        {
            SkeletonPlayDrum.AnimationState.AddAnimation(0, "4", false, 0);
            listProgress[3] = true;
            GameEntry.Audio.PlayEFM("HoldOn");
        }
        else if (percent >= 100 && listProgress[4] == false)
        {
            // The 100 percent milestone can play only after the four lower ones have fired,
            // because any reached and unfired branch above it is taken first.
            SkeletonTarget.AnimationState.AddAnimation(0, "liekai", false, 0);
            listProgress[4] = true;
            GameEntry.Audio.PlayEFM("TempSuccess");
        }
        // After 4 seconds the arrow is hidden but stays in listArrows, and MusicEnd moves only
        // active arrows.
        yield return new WaitForSeconds(4);
        goArrow.SetActive(false);
        yield return null;
    }
    private void Update()
    {
        if (isStart)
        {
            // OnMidiEventNoteOn never reads the pooled parameters. Keyboard and mouse presses go
            // through the same event as any other sender.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1, 1, 1));
            }
         }
        if (messageQueue != null)
        {
            // At most one queued shot is handled per frame, so a burst of presses is spread over
            // the following frames, each adding one point and one arrow.
            if(messageQueue.Count > 0)
            { 
            messageQueue.Dequeue();
            SkeletonArcher.AnimationState.AddAnimation(0, "shejian", false, 0);
            // The archer runs at triple speed until CompleteArcherEvent sees an empty queue.
            SkeletonArcher.AnimationState.TimeScale = 3;
            PridaVia.GameEntry.Data.Cache.CurrentPkData.Score += 1;
            StartCoroutine(DoShoot());
                PridaVia.GameEntry.Audio.PlayEFM("ShootArrow");
            }
        }
        if (isStart)
        {
            // Stored progress only rises, so it keeps the highest value reached. Time is copied
            // only once playback is past its first second.
            if ((int)PridaVia.GameEntry.Audio.BgProgress > PridaVia.GameEntry.Data.Cache.CurrentPkData.Progress )
            {
                PridaVia.GameEntry.Data.Cache.CurrentPkData.Progress = (int)PridaVia.GameEntry.Audio.BgProgress;
                if (PridaVia.GameEntry.Audio.BgTime > 1.0f)
                {
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.Time = PridaVia.GameEntry.Audio.BgTime;
                }
            }
            // BgProgress falling to 0 after pass98 marks the song's end. pass98 is cleared first
            // so MusicEnd runs once.
            if (pass98)
                if ((int)PridaVia.GameEntry.Audio.BgProgress == 0)
                {
                    pass98 = false;
                    MusicEnd();
                }
        }

    }
}
