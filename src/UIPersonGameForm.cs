using PridaVia;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game view of a personal-course song. A count-in animation starts the song, taps and MIDI
/// notes are queued for the four-line player, which counts into CurrentPersonData, and the result
/// form opens once the song ends after passing 98% progress.
/// </summary>
public class UIPersonGameForm : UIFormBase
{
    [SerializeField] private Text TxtSong;
    [SerializeField] private Text TxtCurrScore;
    [SerializeField] private Text TxtTotalScore;
    [SerializeField] private Text TxtPerfect;
    [SerializeField] private Text TxtGood;
    [SerializeField] private Text TxtMiss;
    [SerializeField] private NotationPlayerPerson Player;
    [SerializeField] private Image ImgProgress;
    [SerializeField] private GameObject Setting;
    [SerializeField] private UISlider SignalConditionSlider;
    [SerializeField] private Text TxtValue;
    [SerializeField] private SkeletonGraphic Skeleton;
    [SerializeField] private GameObject BtnBack;

    /// <summary>
    /// Clicks on these controls are not taps.
    /// </summary>
    private static string[] Controls = { "BtnBack", "BtnDelay", "BtnAdd", "BtnMinus" };

    /// <summary>
    /// Note-ons wait here and go to the player one a frame.
    /// </summary>
    private Queue messageQueue = new Queue();
    /// <summary>
    /// Set when the count-in ends; taps count only from then on.
    /// </summary>
    private bool isStart;
    /// <summary>
    /// Set once progress reaches 98%; after that a progress of 0 means the song has ended.
    /// </summary>
    private bool pass98;
    private float delayValue;

    private PersonScoreData Data
    {
        get { return GameEntry.Data.Cache.CurrentPersonData; }
    }

    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        messageQueue.Clear();
        isStart = false;
        pass98 = false;
        BtnBack.SetActive(false);
        ImgProgress.fillAmount = 0;
        delayValue = GameEntry.Data.Cache.MidiDelay;
        SignalConditionSlider.SetSliderValue(delayValue);
        TxtValue.text = delayValue.ToString();
        SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
        // Dragging the slider saves to the server only when the drag ends.
        SignalConditionSlider.onValueChangedEnd = Save;
        Skeleton.AnimationState.Complete += CompleteEvent;
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);

        TxtSong.SetText(GameEntry.Data.Cache.MusicName);
        TxtTotalScore.SetText(Data.TotalScore);
        OnUpdateScore(null);
        OnUpdatePerfectCount(null);
        OnUpdateGoodCount(null);
        OnUpdateMissCount(null);

        // The clip is loaded at its start and the count-in runs; CompleteEvent starts both.
        GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip, 1, false);
        Player.ClearNotation();
        Player.CreateNotation(GameEntry.Data.Cache.CurrNoteData);
        Skeleton.gameObject.SetActive(true);
        Skeleton.AnimationState.SetAnimation(0, "animation", false);
        GameEntry.Audio.PlayEFM("Dida");
    }

    protected override void OnClose()
    {
        Skeleton.AnimationState.Complete -= CompleteEvent;
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
        SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
    }

    /// <summary>
    /// The count-in has ended: the song and the player start.
    /// </summary>
    private void CompleteEvent(Spine.TrackEntry trackEntry)
    {
        Skeleton.gameObject.SetActive(false);
        BtnBack.SetActive(true);
        GameEntry.Audio.PlayBGM();
        Player.Play();
        isStart = true;
        Data.TotalNodes = Player.TotalHits;
        Data.TotalScore = Data.TotalNodes * 2;
        TxtTotalScore.SetText(Data.TotalScore);
    }

    private void OnMidiEventNoteOn(object userData)
    {
        if (isStart)
        {
            messageQueue.Enqueue(1);
        }
    }

    private void OnUpdateScore(object userData)
    {
        TxtCurrScore.SetText(Data.Score);
    }

    private void OnUpdatePerfectCount(object userData)
    {
        TxtPerfect.SetText(Data.PerfectCount);
    }

    private void OnUpdateGoodCount(object userData)
    {
        TxtGood.SetText(Data.GoodCount);
    }

    private void OnUpdateMissCount(object userData)
    {
        TxtMiss.SetText(Data.MissCount + "+" + Data.ErrorCount);
    }

    private void OnUpdateSongTime(object userData)
    {
        ImgProgress.fillAmount = Data.Progress / 100f;
        if (Data.Progress >= 98)
        {
            pass98 = true;
        }
    }

    private void OnSignalConditionSlider(float value)
    {
        delayValue = (int)value;
        TxtValue.text = delayValue.ToString();
    }

    /// <summary>
    /// Moves the delay by step ms within -2000..2000 and saves it.
    /// </summary>
    private void OnDelayStep(int step)
    {
        delayValue = Mathf.Clamp(delayValue + step, -2000, 2000);
        SignalConditionSlider.value = delayValue;
        Save();
    }

    private void Save()
    {
        GameEntry.Data.Cache.MidiDelay = (int)delayValue;
        GameEntry.Http.SendProto(new MidiSettingSetProto() { UserId = GameEntry.Data.User.AccountId, DelayValue = GameEntry.Data.Cache.MidiDelay }, (args) =>
        {
            RetValue.Pass(args, (value) =>
            {
                RetMidiSettingSetProto.GetEntity(value, (proto) =>
                {
                    GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"), 1);
                });
            });
        });
    }

    /// <summary>
    /// The round is over: the audio stops and the result form takes over.
    /// </summary>
    private void OnSongEnd()
    {
        isStart = false;
        pass98 = false;
        Player.Pause();
        GameEntry.Audio.SetNull();
        GameEntry.UI.CloseUIForm(UIFormId.UI_PersonGame);
        GameEntry.UI.OpenUIForm(UIFormId.UI_PersonResult);
    }

    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnBack":
                OnSongEnd();
                break;
            case "BtnDelay":
                Setting.SetActive(!Setting.activeSelf);
                break;
            case "BtnAdd":
                OnDelayStep(5);
                break;
            case "BtnMinus":
                OnDelayStep(-5);
                break;
        }
    }

    private void Update()
    {
        if (isStart && (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)) && !OnControl())
        {
            GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1, 1, 1));
        }
        if (messageQueue.Count > 0)
        {
            messageQueue.Dequeue();
            Player.MidiEventOn();
        }
        // Progress only grows, so the end of the clip does not lower it.
        if ((int)GameEntry.Audio.BgProgress > Data.Progress)
        {
            Data.Progress = (int)GameEntry.Audio.BgProgress;
        }
        if (!pass98 && GameEntry.Audio.BgTime - Data.Time > 1)
        {
            Data.Time = GameEntry.Audio.BgTime;
        }
        if (pass98 && (int)GameEntry.Audio.BgProgress == 0)
        {
            OnSongEnd();
        }
    }

    /// <summary>
    /// Whether this frame's left click landed on one of the form's controls.
    /// </summary>
    private bool OnControl()
    {
        if (!Input.GetMouseButtonDown(0))
        {
            return false;
        }
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        return results.Exists((result) => Array.IndexOf(Controls, result.gameObject.name) >= 0);
    }
}
