/*
 * Runs an endurance-mode rhythm screen: it shows the song, BPM, score, hit counts and a row of
 * hearts, and waits for a countdown skeleton animation to finish before starting the notation
 * player and music. A Space press, or a left click that doesn't land on a listed control,
 * dispatches a note-on event. The form listens for that event itself, queues a token while play is
 * running, and hands one token per frame to the player. Score events from elsewhere refresh the
 * labels and the timed Perfect/Good/Combo popups, and misses empty hearts until the form closes
 * and opens the result form. While unpaused, two sets of three tiles scroll at speeds derived from
 * BPM.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PridaVia;
using UnityEngine.EventSystems;
using Spine.Unity;
using Spine;
using Camera = UnityEngine.Camera;

public class UIPkEnduranceForm : UIFormBase
{
    [SerializeField] private Text TxtSong;
    [SerializeField] private Text TxtBpm;
    [SerializeField] private Text TxtPerfect;
    [SerializeField] private Text TxtGood;
    [SerializeField] private Text TxtMiss;
    [SerializeField] private Text TxtCurrScore;
    /// <summary>
    /// Notation player: it is filled from the cached note data, started when the countdown
    /// completes, and fed queued hits from Update.
    /// </summary>
    [SerializeField] private NotationPlayerEndurance Player;
    [SerializeField] private Image ImgProgress;
    [SerializeField] private GameObject Perfect;
    [SerializeField] private GameObject Good;
    [SerializeField] private GameObject Combo;
    [SerializeField] private Text TxtCombo;
    [SerializeField] private GameObject Setting;
    [SerializeField] private UISlider SignalConditionSlider;
    [SerializeField] private Text TxtValue;
    [SerializeField] private Text TxtDelay;
    [SerializeField] private GameObject BtnPause;
    [SerializeField] private GameObject BtnPlay;
    [SerializeField] private SkeletonGraphic Skeleton;
    [SerializeField] private SkeletonGraphic SkeletonSoilder;
    [SerializeField] private GameObject BtnBack;
    [SerializeField] private Sprite ImgEmptyHeart;
    [SerializeField] private Sprite ImgHeart;
    /// <summary>
    /// Hearts are filled from the left; the number of full hearts is the heart count minus
    /// MissCount, and losing all of them ends the run.
    /// </summary>
    [SerializeField] private Image[] ImgHearts;
    [SerializeField] private RectTransform ImgBg0;
    [SerializeField] private RectTransform ImgBg1;
    [SerializeField] private RectTransform ImgBg2;
    [SerializeField] private RectTransform ImgGrass0;
    [SerializeField] private RectTransform ImgGrass1;
    [SerializeField] private RectTransform ImgGrass2;
    /// <summary>
    /// Only the number of queued items matters; each holds the value 1 and stands for one hit
    /// waiting to be passed to the player.
    /// </summary>
    private Queue messageQueue = new Queue();
    private List<GameObject> listArrows = new List<GameObject>();
    /// <summary>
    /// True only between countdown completion and return; while false, Update ignores Space and
    /// clicks.
    /// </summary>
    bool isStart = false;
    bool isInit = false;

    /// <summary>
    /// Starts true so the background stays still and note-on events are dropped until CompleteEvent
    /// clears it.
    /// </summary>
    private bool isPause = true;

    /// <summary>
    /// Pixels per second for the far background; this default is replaced in CompleteEvent with a
    /// value derived from BPM.
    /// </summary>
    public float speed = -200F;

    public float speedGrass = -200F;
    /// <summary>
    /// Horizontal step between neighbouring tiles; a wrapped tile is placed this far to the right
    /// of the tile it follows.
    /// </summary>
    private float backgroundSize = 1344;

    /// <summary>
    /// Each popup timer counts down by frame time in UpdateCombo, and its object stays visible
    /// while the timer is above zero.
    /// </summary>
    private float PerfectShowTime;
    private float ComboShowTime;
    private float GoodShowTime;

    /// <summary>
    /// Popup duration in seconds; UpdateBackground also multiplies it by backgroundSize to get the
    /// wrap threshold of -2016.
    /// </summary>
    private const float showTime = 1.5f; 
    
    /// <summary>
    /// Latency offset in whole steps. The slider truncates it, the buttons move it by 5 within
    /// ±2000, and Save writes it to the cache.
    /// </summary>
    private float delayValue = 0f;

    private Coroutine soundCoroutine;
    
    /// <summary>
    /// Pauses the player so notation playback stops when the form is destroyed.
    /// </summary>
    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        TxtSong = null;
        TxtCurrScore = null;    
        Player.Pause();
    }

    /// <summary>
    /// Hits that arrive during the countdown or while paused are dropped rather than queued, so a
    /// paused session never replays them.
    /// </summary>
    private void OnMidiEventNoteOn(object userData)
    {
        if (isStart && !isPause )
        {
            messageQueue.Enqueue(1);
        }
    }
    /// <summary>
    /// Removes every subscription that OnOpen added, so reopening the form does not register its
    /// handlers twice.
    /// </summary>
    protected override void OnClose()
    {
        // Clearing this makes the next OnOpen reload the song, restart the countdown and rebuild
        // the notation.
        isInit = false;
        Skeleton.AnimationState.Complete -= CompleteEvent;
        SkeletonSoilder.AnimationState.Complete -= SoilderCompleteEvent;
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_UpdataeMainData,OnUpdateMainData);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnMidiEventNoteOn,OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        // Error events share the miss handler, which shows MissCount+ErrorCount; only MissCount
        // drives the hearts.
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
        
        SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
    }

    /// <summary>
    /// Order matters: main data and the countdown start first, then the handlers are attached, then
    /// the queue and pause flags are reset so the session begins idle.
    /// </summary>
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        TxtDelay.SetText(GameEntry.Localization.GetString("Main.Delay"));
        // On the first open after a close, this loads the clip, starts the countdown animation and
        // builds the notation.
        if (!isInit)
        {
            OnUpdateMainData(null);
        }
     
        BtnBack.SetActive(false);
        
        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(delayValue);
        TxtValue.text = delayValue.ToString();
        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
        // The slider drag only updates the label; the value is saved once, when the drag ends.
        SignalConditionSlider.onValueChangedEnd = () =>
        {
          Save();
        };

        Skeleton.AnimationState.Complete += CompleteEvent;
        SkeletonSoilder.AnimationState.Complete += SoilderCompleteEvent;
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
 
        messageQueue.Clear();
        TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
        UpdateHeart();
        // Play stays locked until the countdown animation's Complete callback runs.
        isPause = true;
        isStart = false;
        SkeletonSoilder.AnimationState.TimeScale = 1F;
        SkeletonSoilder.AnimationState.SetAnimation(0, "idle", true);
    }

    /// <summary>
    /// A combo counter appears only from a count of 2 upward. For example, a count of 3 shows "X3"
    /// for 1.5 seconds.
    /// </summary>
    private void UpdateComboCount()
    {
        if (GameEntry.Data.Cache.CurrentPkData.ComboCount > 1)
        {
            ComboShowTime = showTime;
            TxtCombo.SetText("X"+ GameEntry.Data.Cache.CurrentPkData.ComboCount);
        }
    }

    /// <summary>
    /// A Perfect hides any Good popup, so only one judgement shows at a time.
    /// </summary>
    private void OnUpdatePerfectCount(object userData)
    {
        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentPkData.PerfectCount);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        PerfectShowTime = showTime;
        GoodShowTime = 0;
        UpdateComboCount();
    }
    private void OnUpdateGoodCount(object userData)
    {
        TxtGood.SetText(GameEntry.Data.Cache.CurrentPkData.GoodCount);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        PerfectShowTime = 0;
        GoodShowTime = showTime;
        UpdateComboCount();
    }
    /// <summary>
    /// A miss hides both judgement popups and rechecks the hearts, which can end the run.
    /// </summary>
    private void OnUpdateMissCount(object userData)
    {
        TxtMiss.SetText($"{GameEntry.Data.Cache.CurrentPkData.MissCount}+{GameEntry.Data.Cache.CurrentPkData.ErrorCount}");
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        PerfectShowTime = 0;
        GoodShowTime = 0;
        UpdateHeart();
    }

    /// <summary>
    /// Example with 3 hearts and MissCount 1: heart 0 (1&lt;3) and heart 1 (1&lt;2) are full, and
    /// heart 2 (1&lt;1 fails) is empty.
    /// </summary>
    private void UpdateHeart()
    {
        for (int i = 0; i < ImgHearts.Length; i++)
        {
            if (GameEntry.Data.Cache.CurrentPkData.MissCount < ImgHearts.Length - i)
            {
                ImgHearts[i].SetImage(ImgHeart);    
            }
            else
            {
                ImgHearts[i].SetImage(ImgEmptyHeart);
            }
        }

        // Switches the soldier to a double-speed looping hurt animation; SoilderCompleteEvent
        // returns it to running.
        if (GameEntry.Data.Cache.CurrentPkData.MissCount > 0)
        {
            SkeletonSoilder.AnimationState.TimeScale = 2F;
            SkeletonSoilder.AnimationState.SetAnimation(0, "hurt", true);   
        }
        
        // Once misses reach the number of hearts, the run ends and the result form opens.
        if (GameEntry.Data.Cache.CurrentPkData.MissCount >= ImgHearts.Length)
        {
            OnBtnReturnClick();
        }
    }

    /// <summary>
    /// Normal hits change only the score and the combo, not the judgement popups.
    /// </summary>
    private void OnUpdateNormalCount(object userData)
    {
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        UpdateComboCount();
    }
    
    /// <summary>
    /// At the end of a hurt loop, the soldier goes back to running only if no hits are waiting in
    /// the queue; otherwise hurt keeps looping.
    /// </summary>
    private void SoilderCompleteEvent(TrackEntry trackEntry)
    {
        if (messageQueue != null && messageQueue.Count == 0 &&
            trackEntry.Animation.Name == "hurt")
        {
            // The run animation speed scales with tempo, where 120 BPM plays at 1x and 90 BPM at
            // 0.75x.
            SkeletonSoilder.AnimationState.TimeScale = GameEntry.Data.Cache.CurrNoteData.bpm / 120F;
            SkeletonSoilder.AnimationState.SetAnimation(0, "run", true);   
        }
    }
    
    /// <summary>
    /// Fires when the countdown animation finishes, both on first open and after each resume
    /// through BtnPlay, and starts or resumes the music, the player and the soldier.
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
        // Totals are read after Play, and the maximum score allows 2 points per note, so 150 notes
        // give 300.
        GameEntry.Data.Cache.CurrentPkData.TotalNodes = Player.TotalHits;
        GameEntry.Data.Cache.CurrentPkData.TotalScore = GameEntry.Data.Cache.CurrentPkData.TotalNodes * 2;
        TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
        SkeletonSoilder.AnimationState.TimeScale = GameEntry.Data.Cache.CurrNoteData.bpm / 120F;
        SkeletonSoilder.AnimationState.SetAnimation(0, "run", true);
        // Scroll speeds follow tempo. At 120 BPM the background moves -26 px/s and the grass -156
        // px/s.
        speed = -13F * GameEntry.Data.Cache.CurrNoteData.bpm/ 60;
        speedGrass = -78F * GameEntry.Data.Cache.CurrNoteData.bpm/ 60;
        
        if (soundCoroutine != null)
        {
            StopCoroutine(soundCoroutine);
            soundCoroutine = null;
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
    
    /// <summary>
    /// The labels refresh on every call, but the song setup below runs only once per open.
    /// </summary>
    private void OnUpdateMainData(object userData)
    {
        TxtSong.SetText(GameEntry.Data.Cache.MusicName);
        TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentPkData.Score);
        TxtPerfect.SetText(GameEntry.Data.Cache.CurrentPkData.PerfectCount);
        TxtGood.SetText(GameEntry.Data.Cache.CurrentPkData.GoodCount);
        TxtMiss.SetText(GameEntry.Data.Cache.CurrentPkData.MissCount);
        
        // Later main-data events only refresh the labels and don't restart the song or rebuild the
        // notation.
        if (isInit)
        {
            return;
        }
        else
        {
            isInit = true;
        }
        
        // The clip is loaded and the countdown begins before the notation is rebuilt. Play starts
        // only when the countdown completes.
        GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip, 1F, true);
        OnBtnPlay();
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
        // The cast truncates toward zero, so a slider value of 12.7 becomes 12 and -12.7 becomes
        // -12.
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }

    /// <summary>
    /// Stores the delay in the cache as an integer, sends it to the server, and shows a success tip
    /// only when the response passes.
    /// </summary>
    private void Save()
    {
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto()
        {
            UserId = GameEntry.Data.User.AccountId,
            DelayValue = GameEntry.Data.Cache.MidiDelay
        }, args =>
        {
            RetValue.Pass(args, value =>
            {
                RetMidiSettingSetProto.GetEntity(value, (proto) =>
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"), 1F);
                });
            }, null);
        });
    }
    /// <summary>
    /// Raises the delay by 5, caps it at 2000, moves the slider to match and saves at once.
    /// </summary>
    private void OnBtnAdd()
    {
        delayValue += 5F;
        if (delayValue > 2000F)
        {
            delayValue = 2000F;
        }
        SignalConditionSlider.value = delayValue;
        Save();
    }

    /// <summary>
    /// Lowers the delay by 5, floors it at -2000, moves the slider to match and saves at once.
    /// </summary>
    private void OnBtnMinus()
    {
        delayValue -= 5F;
        if (delayValue < - 2000F)
        {
            delayValue = - 2000F;
        }
        
        SignalConditionSlider.value = delayValue;
        Save();
    }
    /// <summary>
    /// Plays the one-shot countdown animation with a tick sound; its completion triggers
    /// CompleteEvent, which starts or resumes play.
    /// </summary>
    private void OnBtnPlay()
    {
        Skeleton.gameObject.SetActive(true);    
        Skeleton.AnimationState.SetAnimation(0, "animation", false);     
        GameEntry.Audio.PlayEFM("Dida");
    }
    
    /// <summary>
    /// Sets the pause flag, which stops background scrolling and hit queuing, then pauses the music
    /// and the player and puts the soldier in its idle loop.
    /// </summary>
    private void OnBtnPause()
    {
        isPause = true;
        BtnPlay.SetActive(true);   
        BtnPause.SetActive(false);
        GameEntry.Audio.PauseBGM();
        SkeletonSoilder.AnimationState.TimeScale = 1F;
        SkeletonSoilder.AnimationState.SetAnimation(0, "idle", true);   
        Player.Pause();
        
        if (soundCoroutine != null)
        {
            StopCoroutine(soundCoroutine);
            soundCoroutine = null;
        }
    }

    /// <summary>
    /// Routes clicks by object name. These names also appear in Update's raycast list, so pressing
    /// a control doesn't count as a hit.
    /// </summary>
    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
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
    /// Shared by the back button and by running out of hearts. It stops input, clears the audio,
    /// and swaps this form for the result form.
    /// </summary>
    private void OnBtnReturnClick()
    {
        if (soundCoroutine != null)
        {
            StopCoroutine(soundCoroutine);
            soundCoroutine = null;
        }
            
        isStart = false;
        GameEntry.Audio.SetNull();
        GameEntry.UI.CloseUIForm(UIFormId.UI_PkEndurance);
        GameEntry.UI.OpenUIForm(UIFormId.UI_PkResult);
    }
    
    /// <summary>
    /// Each popup is shown while its timer is above zero and hidden when the timer runs out;
    /// SetActive is called only when the state changes.
    /// </summary>
    private void UpdateCombo()
    {
        if (PerfectShowTime > 0)
        {
            if (!Perfect.activeSelf)
            {
                Perfect.SetActive(true);   
            }

            
            PerfectShowTime-=Time.deltaTime;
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

            GoodShowTime-=Time.deltaTime;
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

            
            ComboShowTime-=Time.deltaTime;
        }
        else
        {
            if (Combo.activeSelf)
            {
                Combo.SetActive(false);   
            }
        }
    }

    /// <summary>
    /// Two sets of three tiles move left by speed times frame time. A tile that passes -2016 is
    /// moved behind the last tile in its cycle.
    /// </summary>
    private void UpdateBackground()
    {
        if (isPause)
        {
            return;
        }
        var distance = Time.deltaTime * speed;
        
        ImgBg0.anchoredPosition = new Vector2(ImgBg0.anchoredPosition.x + distance, ImgBg0.anchoredPosition.y);
        ImgBg1.anchoredPosition = new Vector2(ImgBg1.anchoredPosition.x + distance, ImgBg1.anchoredPosition.y);
        ImgBg2.anchoredPosition = new Vector2(ImgBg2.anchoredPosition.x + distance, ImgBg2.anchoredPosition.y);

        // The chain is 0 after 2, 1 after 0 and 2 after 1, and at most one tile per set wraps in a
        // frame.
        if (ImgBg0.anchoredPosition.x < -backgroundSize * showTime)
        {
            ImgBg0.anchoredPosition = new Vector2(ImgBg2.anchoredPosition.x + backgroundSize, ImgBg0.anchoredPosition.y);            
        }
        else if (ImgBg1.anchoredPosition.x < -backgroundSize * showTime)
        {
            ImgBg1.anchoredPosition = new Vector2(ImgBg0.anchoredPosition.x + backgroundSize, ImgBg0.anchoredPosition.y);                
        } else if (ImgBg2.anchoredPosition.x < -backgroundSize * showTime)
        {
            ImgBg2.anchoredPosition = new Vector2(ImgBg1.anchoredPosition.x + backgroundSize, ImgBg1.anchoredPosition.y);        
        } 
        
        // The grass uses the same wrap rule and threshold as the background but moves at its own,
        // faster speed.
        var distanceGrass = Time.deltaTime * speedGrass;
        ImgGrass0.anchoredPosition = new Vector2(ImgGrass0.anchoredPosition.x + distanceGrass, ImgGrass0.anchoredPosition.y);
        ImgGrass1.anchoredPosition = new Vector2(ImgGrass1.anchoredPosition.x + distanceGrass, ImgGrass1.anchoredPosition.y);
        ImgGrass2.anchoredPosition = new Vector2(ImgGrass2.anchoredPosition.x + distanceGrass, ImgGrass2.anchoredPosition.y);

        if (ImgGrass0.anchoredPosition.x < -backgroundSize * showTime)
        {
            ImgGrass0.anchoredPosition = new Vector2(ImgGrass2.anchoredPosition.x + backgroundSize, ImgGrass0.anchoredPosition.y);            
        }
        else if (ImgGrass1.anchoredPosition.x < -backgroundSize * showTime)
        {
            ImgGrass1.anchoredPosition = new Vector2(ImgGrass0.anchoredPosition.x + backgroundSize, ImgGrass0.anchoredPosition.y);                
        } else if (ImgGrass2.anchoredPosition.x < -backgroundSize * showTime)
        {
            ImgGrass2.anchoredPosition = new Vector2(ImgGrass1.anchoredPosition.x + backgroundSize, ImgGrass1.anchoredPosition.y);        
        } 
    }

    /// <summary>
    /// Reads input, passes one queued hit to the player, records the furthest playback progress,
    /// then moves the scenery and the popups.
    /// </summary>
    void Update()
    {
        if (isStart)
        {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                // Space always counts as a hit. A left click counts only if no UI element under
                // the pointer has one of the listed names.
                bool isOnButton = false;
                if (Input.GetMouseButtonDown(0)){
                    PointerEventData eventData = new PointerEventData(EventSystem.current);
                    eventData.position = Input.mousePosition;
 
 
                    //射线检测
                    List<RaycastResult> results = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(eventData, results);
                    if (results.Count > 0){
                        for (int i = 0; i < results.Count; i++){
                            var hitObject = results[i].gameObject;
                            if (hitObject.name == "BtnAddSpeed" ||
                                hitObject.name == "BtnMinusSpeed" ||
                                hitObject.name == "BtnBack" ||
                                hitObject.name == "BtnPause" ||
                                hitObject.name == "BtnPlay" ||
                                hitObject.name == "BtnAdd" ||
                                hitObject.name == "BtnMinus" ||
                                hitObject.name == "BtnDelay" ||
                                hitObject.name == "BackGround" ||
                                hitObject.name == "HandleSlideArea" ||
                                hitObject.name == "BgScroilBar"
                                )
                            {
                                isOnButton = true;
                                break;
                            }
                        }
                    }
                }

                if (!isOnButton)
                {
                    // The dispatched event comes back to OnMidiEventNoteOn, which queues it only
                    // while play is running and not paused.
                    GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1, 1, 1));   
                }
            }
        }

        // Only one hit is passed to the player per frame, so hits that arrive in a burst reach it
        // one frame apart.
        if (messageQueue != null && messageQueue.Count > 0)
        {
            messageQueue.Dequeue();
            Player.MidiEventOn();
        }
        
        // Progress only grows: the playback position is truncated to an integer and stored only
        // when it is larger than the saved value.
        if ((int)GameEntry.Audio.BgProgress > GameEntry.Data.Cache.CurrentPkData.Progress)
        {
            GameEntry.Data.Cache.CurrentPkData.Progress = (int)GameEntry.Audio.BgProgress;   
        }

        UpdateBackground();
        UpdateCombo();
    }
}
