/*
 * Runs the Speed PK match screen. A countdown animation starts the song, each note-on or key/mouse
 * press fires one arrow and adds one point, and the run ends when the song wraps after passing 98
 * percent. OnOpen subscribes the common events and Spine Complete handlers that OnClose removes,
 * and resets the progress flags and the hit queue. Note-on events only fill messageQueue; Update
 * drains one entry per frame into score, archer animation and a DoShoot coroutine, and also copies
 * audio progress into CurrentPkData. MusicEnd compares Score with TotalScore and either plays the
 * break animation before returning to UI_Challenge or returns at once.
 */
using PridaVia;
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Events = UnityEngine.Events.UnityEvent;

public class UIChallengePkSpeedForm : UIFormBase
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
    private GameObject BtnBack;
    
    [SerializeField] 
    private GameObject ImageArrow;

    [SerializeField] 
    private SkeletonGraphic SkeletonTarget;

    [SerializeField]
    private GameObject Target;
    
    /// <summary>
    /// True from the end of the countdown until OnBtnReturnClick; it gates key input, note-on
    /// handling and progress tracking.
    /// </summary>
    private bool isStart = false;

    /// <summary>
    /// Five one-shot flags for the 20, 40, 50, 80 and 100 percent cues in DoShoot, reset on every
    /// open.
    /// </summary>
    private List<bool> listProgress = new List<bool>();

    /// <summary>
    /// Pending hits; only the count matters, and each entry fires one arrow.
    /// </summary>
    private Queue messageQueue = new Queue();

    /// <summary>
    /// 当前的射箭
    /// </summary>
    private List<GameObject> listArrows = new List<GameObject>();
    
    /// <summary>
    /// False until OnUpdateMainData first runs after an open; OnClose clears it so the next open
    /// starts the song again.
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// Set once progress reaches 98, so the later drop of BgProgress to 0 is read as the song
    /// ending.
    /// </summary>
    private bool pass98 = false;
    
    /// <summary>
    /// Starts true, so no hit counts before the countdown's Complete event clears it.
    /// </summary>
    private bool isPause = true;
    /// <summary>
    /// MIDI delay being edited; it reaches Cache.MidiDelay only through Save.
    /// </summary>
    private float delayValue;

    private void Awake()
    {
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        TxtSong = null;
        TxtCurrScore = null;
        TxtTotalScore = null;
    }

    private void OnMidiEventNoteOn(object userData)
    {
        // Hits before the countdown ends or while paused are dropped; the others are queued for
        // Update.
        if (isStart == false || isPause)
        {
            return;
        }
        messageQueue.Enqueue(1);
    }

    /// <summary>
    /// Mirrors OnOpen: every handler added there is removed here, and all spawned arrows are
    /// destroyed.
    /// </summary>
    protected override void OnClose()
    {
        isInit = false;
        Skeleton.AnimationState.Complete -= CompleteEvent;
        SkeletonArcher.AnimationState.Complete -= CompleteArcherEvent;
        SkeletonTarget.AnimationState.Complete -= TargetCompleteEvent;
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.SongStart, OnSongStart);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
        for (int i = 0; i < listArrows.Count; i++)
        {
            Destroy(listArrows[i]);
        }

        listArrows.Clear();
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // isInit is false after OnClose, so each open calls OnUpdateMainData once to start the
        // song and the countdown.
        if (isInit == false)
        {
            OnUpdateMainData(null);
        }

        // Back stays hidden until the countdown completes.
        BtnBack.SetActive(false);
        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(delayValue);
        TxtValue.text = delayValue.ToString();
        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
        // Dragging only updates the label; the value is saved once the slider reports the end of
        // the change.
        SignalConditionSlider.onValueChangedEnd = () =>
        {
            Save();
        };
        Skeleton.AnimationState.Complete += CompleteEvent;
        SkeletonArcher.AnimationState.Complete += CompleteArcherEvent;
        SkeletonTarget.AnimationState.Complete += TargetCompleteEvent;

        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.SongStart, OnSongStart);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);

        messageQueue.Clear();

        // One flag per cue in DoShoot, in threshold order.
        listProgress.Clear();
        listProgress.Add(false);
        listProgress.Add(false);
        listProgress.Add(false);
        listProgress.Add(false);
        listProgress.Add(false);
        // Clears the target's track so the break animation from a previous run does not stay on
        // screen.
        SkeletonTarget.AnimationState.SetEmptyAnimation(0, 0);
        ImgProgress.fillAmount = 0f;
        pass98 = false;
    }

    /// <summary>
    /// Returns the archer to its looping idle clip at normal speed only when a shejian ends with no
    /// hits still queued; otherwise queued shots keep the faster pace.
    /// </summary>
    private void CompleteArcherEvent(TrackEntry trackEntry)
    {
        if (messageQueue != null && messageQueue.Count == 0 && trackEntry.Animation.Name == "shejian")
        {
            SkeletonArcher.AnimationState.TimeScale = 1f;
            SkeletonArcher.AnimationState.SetAnimation(0, "animation", true);
        }
    }

    private void TargetCompleteEvent(TrackEntry trackEntry)
    {
        // The sanji clip, queued by MusicEnd, finishing is what leaves the screen after a win.
        if (trackEntry.Animation.Name == "sanji")
        {
            OnBtnReturnClick();
        }
    }

    /// <summary>
    /// Fires when the countdown skeleton finishes its clip: resumes play, swaps the pause and play
    /// buttons, shows Back, hides the skeleton and sets isStart.
    /// </summary>
    private void CompleteEvent(TrackEntry trackEntry)
    {
        isPause = false;
        BtnPlay.SetActive(false);
        BtnPause.SetActive(true);
        BtnBack.SetActive(true);
        GameEntry.Audio.PlayBGM();
        Skeleton.gameObject.SetActive(false);
        isStart = true;
    }

    /// <summary>
    /// Win check, e.g. Score 100 and TotalScore 100: every visible arrow flies into the target and
    /// sanji is queued, whose completion returns. Score 99 returns at once.
    /// </summary>
    private void MusicEnd()
    {
        GameEntry.Log(LogCategory.NORMAL, "game over");
        if (GameEntry.Data.Cache.CurrentPkData.Score >= GameEntry.Data.Cache.CurrentPkData.TotalScore)
        {
            foreach (var arrow in listArrows)
            {
                if (arrow.activeSelf)
                {
                    arrow.transform.DOMoveY(SkeletonTarget.transform.position.y + UnityEngine.Random.Range(0f, 80f), 0.2f);
                }
            }

            SkeletonTarget.AnimationState.AddAnimation(0, "sanji", false, 0);
            GameEntry.Audio.PlayEFM("Broken");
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

    private void OnUpdateScore(object userData)
    {
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score.ToString());
    }

    private void OnUpdateMainData(object userData)
    {
        // Refreshes the song title, both score labels and the progress bar from the cache.
        TxtSong.SetText(GameEntry.Data.Cache.MusicName);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentPkData.TotalScore);
        OnUpdateSongTime(null);
        // Only the first call after opening starts the music and the countdown. Later
        // Eve_UpdataeMainData events only refresh the text.
        if (isInit)
        {
            return;
        }

        if (isInit == false)
        {
            isInit = true;
        }
        GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip);
        OnBtnPlay();
    }


    private void OnSongStart(object userData)
    {

    }

    /// <summary>
    /// Toggles the delay settings panel.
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
        // The cast truncates the slider value, e.g. 12.7 becomes 12.
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }

    /// <summary>
    /// Stores delayValue in the cache as an int and sends it with the account id; the success tip
    /// shows only when the reply parses.
    /// </summary>
    private void Save()
    {
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto
        {
            UserId = GameEntry.Data.User.AccountId,
            DelayValue = GameEntry.Data.Cache.MidiDelay
        }, args =>
        {
            args.Pass(value =>
            {
                RetMidiSettingSetProto.GetEntity(value, proto =>
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"), 1f);
                });
            }, null);
        });
    }

    private void OnBtnAdd()
    {
        // Steps by 5 and clamps to 2000, e.g. 1998 becomes 2003 and then 2000; the new value is
        // saved at once.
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
        // Same step downward, clamped to -2000.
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
        if (isStart == false)
        {
            return;
        }

        // Progress is a percentage, so 45 gives a fillAmount of 0.45.
        ImgProgress.fillAmount = GameEntry.Data.Cache.CurrentPkData.Progress / 100f;
        if (pass98 == false && GameEntry.Data.Cache.CurrentPkData.Progress >= 98)
        {
            pass98 = true;
        }
    }

    /// <summary>
    /// Restarts the countdown clip; its Complete event, not this method, resumes play.
    /// </summary>
    private void OnBtnPlay()
    {
        Skeleton.gameObject.SetActive(true);
        Skeleton.AnimationState.SetAnimation(0, "animation", false);
        GameEntry.Audio.PlayEFM("Dida");
    }

    /// <summary>
    /// Pausing keeps isStart, so progress tracking and key presses continue, but OnMidiEventNoteOn
    /// drops the hits.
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
        switch (go.name)
        {
            case "BtnBack":
            {
                OnBtnReturnClick();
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
        }
    }

    private void OnBtnReturnClick()
    {
        // isStart is cleared first so Update stops tracking before the audio is cleared and the
        // list form reopens.
        isStart = false;
        GameEntry.Audio.SetNull();
        GameEntry.UI.CloseUIForm(UIFormId.UI_ChallengePkSpeed);
        GameEntry.UI.OpenUIForm(UIFormId.UI_Challenge);
    }

    /// <summary>
    /// Animates one arrow: waits 0.3 s, spawns it 200 units left of the target at a random height,
    /// slides it toward the target in 0.2 s, plays at most one progress cue, then hides it after 4
    /// s.
    /// </summary>
    private IEnumerator DoShoot()
    {
        yield return new WaitForSeconds(0.3f);

        GameObject goArrow = Instantiate(ImageArrow);
        goArrow.transform.SetParent(SkeletonTarget.transform.parent);
        Vector3 pos = Target.transform.position;
        goArrow.transform.position = new Vector3(pos.x - 200, pos.y + UnityEngine.Random.Range(-55f, 55f), pos.z);
        goArrow.SetActive(true);
        listArrows.Add(goArrow);
        var tweener = goArrow.transform.DOMoveX(pos.x - 130f - UnityEngine.Random.Range(-25f, 25f), 0.2f);
        yield return tweener.WaitForCompletion();

        // Integer percent of the target, e.g. Score 45 of 100 gives 45. The else-if chain plays
        // only the lowest unplayed cue, so at 45 with no cues played, Great plays now and Closer
        // on the next arrow.
        int percent = (GameEntry.Data.Cache.CurrentPkData.Score) * 100 / GameEntry.Data.Cache.CurrentPkData.TotalScore;
        if (percent >= 20 && listProgress[0] == false)
        {
            listProgress[0] = true;
            GameEntry.Audio.PlayEFM("Great");
        }
        else if (percent >= 40 && listProgress[1] == false)
        {
            listProgress[1] = true;
            GameEntry.Audio.PlayEFM("Closer");
        }
        else if (percent >= 50 && listProgress[2] == false)
        {
            listProgress[2] = true;
            GameEntry.Audio.PlayEFM("Half");
        }
        else if (percent >= 80 && listProgress[3] == false)
        {
            listProgress[3] = true;
            GameEntry.Audio.PlayEFM("HoldOn");
        }
        else if (percent >= 100 && listProgress[4] == false)
        {
            // At 100 percent the target also gets the liekai clip.
            SkeletonTarget.AnimationState.AddAnimation(0, "liekai", false, 0);
            listProgress[4] = true;
            GameEntry.Audio.PlayEFM("TempSuccess");
        }
        yield return new WaitForSeconds(4f);
        // Arrows are hidden, not destroyed; MusicEnd moves only the active ones and OnClose
        // destroys them all.
        goArrow.SetActive(false);
        yield return null;
    }

    void Update()
    {
        if (isStart)
        {
            // Space or left click goes through the same note-on event as MIDI input, so it is
            // filtered in the same way.
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1));
            }
        }
        // One queued hit is handled per frame: score, a faster shejian and a DoShoot coroutine.
        if (messageQueue != null && messageQueue.Count > 0)
        {
            messageQueue.Dequeue();
            SkeletonArcher.AnimationState.AddAnimation(0, "shejian", false, 0);
            SkeletonArcher.AnimationState.TimeScale = 3f;
            GameEntry.Data.Cache.CurrentPkData.Score++;
            StartCoroutine(DoShoot());
            GameEntry.Audio.PlayEFM("ShootArrow");
        }

        if (isStart)
        {
            // Progress only rises, and Time is copied only while BgTime exceeds 1.
            if ((int)GameEntry.Audio.BgProgress > GameEntry.Data.Cache.CurrentPkData.Progress)
            {
                GameEntry.Data.Cache.CurrentPkData.Progress = (int)GameEntry.Audio.BgProgress;
                if (GameEntry.Audio.BgTime > 1)
                {
                    GameEntry.Data.Cache.CurrentPkData.Time = GameEntry.Audio.BgTime;
                }
            }

            // After 98 percent, BgProgress reading 0 marks the end; pass98 is cleared first so
            // MusicEnd runs once.
            if (pass98)
            {
                if ((int)GameEntry.Audio.BgProgress == 0)
                {
                    pass98 = false;
                    MusicEnd();
                }
            }
        }
    }
}
