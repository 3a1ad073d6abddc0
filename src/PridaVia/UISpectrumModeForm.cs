/*
 * Runs a tap-along play mode. On first open it starts the song clip, plays a one-shot Skeleton
 * animation and builds the notation. When that animation completes, it starts the music and the
 * notation player and sets the total score to twice the player's hit count. While play is started,
 * a space press or a left click that is not on a listed control is dispatched as a note-on event;
 * this form queues it unless paused and feeds the player one queued item per frame. Cache counters
 * are shown through event handlers and audio progress is tracked each frame; after progress
 * reaches 98, a drop back to 0 closes the form and opens the result screen.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace PridaVia
{
    public class UISpectrumModeForm : UIFormBase
    {
        [SerializeField]
        Text TxtSong;
        [SerializeField]
        Text TxtBpm;
        [SerializeField]
        Text TxtPerfect;
        [SerializeField]
        Text TxtGood;
        [SerializeField]
        Text TxtMiss;
        [SerializeField]
        Text TxtCurrScore;
        [SerializeField]
        Text TxtTotalScore;
        [SerializeField]
        NotationPlayerSpectrum Player;
        [SerializeField]
        Image ImgProgress;
        [SerializeField]
        GameObject Setting;
        [SerializeField]
        UISlider SignalConditionSlider;
        [SerializeField]
        Text TxtValue;
        [SerializeField]
        GameObject BtnPause;
        [SerializeField]
        GameObject BtnPlay;
        [SerializeField]
        SkeletonGraphic Skeleton;
        [SerializeField]
        GameObject BtnBack;
        [SerializeField]
        private Text TxtSpeed;
        [SerializeField]
        private Text TxtSpeedText;
        [SerializeField]
        private Text TxtDelay;
        Queue messageQueue = new Queue();
        List<GameObject> listArrows = new List<GameObject>();
        /// <summary>
        /// True until the Skeleton animation completes, and again after BtnPause; note-on events
        /// that arrive while it is set are dropped, not queued.
        /// </summary>
        bool isPause = true;
        /// <summary>
        /// Latched once progress reaches 98 and cleared only on open; it stops the Time updates in
        /// Update and arms the return-on-zero check there.
        /// </summary>
        private  bool pass98 = false;
        /// <summary>
        /// Set in CompleteEvent and cleared on open and on return; Update reads taps only while it
        /// is set.
        /// </summary>
        bool isStart = false;
        /// <summary>
        /// Guards the one-time song setup in OnUpdateMainData; it is cleared on close, so the next
        /// open starts the clip and builds the notation again.
        /// </summary>
        bool isInit = false;
        private float delayValue;
        protected override void OnBeforeDestroy()
        {
            base.OnBeforeDestroy();
            TxtSong = null;
            TxtCurrScore = null;
            TxtTotalScore = null;
            Player.Pause();
        }
        private void OnMidiEventNoteOn(object userData)
        {
            if (isStart&& !isPause)
            {
                // Only a count of pending hits matters here: Update discards the dequeued value
                // and just calls Player.MidiEventOn.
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
            GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
            GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
            SignalConditionSlider.onValueChanged.RemoveListener(OnSignalConditionSlider);
        }
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The first open after a close runs the one-time setup here; a main-data event later
            // in the session only refreshes the texts.
            if (!isInit)
            {
                OnUpdateMainData(null);
            }
            BtnBack.SetActive(false);
            delayValue = GameEntry.Data.Cache.MidiDelay;
            SignalConditionSlider.SetSliderValue(delayValue);
            TxtValue.text = delayValue.ToString();
            SignalConditionSlider.onValueChanged.AddListener(OnSignalConditionSlider);
            // Assigned rather than added, so reopening replaces the earlier save callback instead
            // of stacking another; the delay is saved when the slider reports the end of a change.
            SignalConditionSlider.onValueChangedEnd = () => { Save(); } ;
            Skeleton.AnimationState.Complete += CompleteEvent;    
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateSongTime, OnUpdateSongTime);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_UpdataeMainData, OnUpdateMainData);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnMidiEventNoteOn, OnMidiEventNoteOn);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateScore, OnUpdateScore);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdatePerfectCount, OnUpdatePerfectCount);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateGoodCount, OnUpdateGoodCount);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateMissCount, OnUpdateMissCount);
            // Error events share the miss handler because the miss text shows misses and errors
            // together.
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_ErrorCount, OnUpdateMissCount);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.Eve_OnUpdateNormalCount, OnUpdateNormalCount);
            // Discards hits left from an earlier session so they are not fed to the new notation.
            messageQueue.Clear();
            TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.TotalScore);
            TxtBpm.SetText(GameEntry.Data.Cache.CurrNoteData.bpm.ToString());
            isPause = true;
            isStart = false;
            pass98 = false;
            ImgProgress.fillAmount = 0;
            // Speed restarts at 1.0 on every open; UpdateSpeed passes it to the audio and the BPM
            // text.
            GameEntry.Data.Cache.Pitch = 1;
            UpdateSpeed();
        }
        private void UpdateSpeed()
        {
            TxtSpeed.text = GameEntry.Data.Cache.Pitch.ToString("F1");
            GameEntry.Audio.SetPitch(GameEntry.Data.Cache.Pitch);
            // Shows the effective BPM cut to a whole number, e.g. 120 at pitch 1.5 shows 180; on
            // open this overwrites the plain BPM written just before.
            TxtBpm.SetText(((int)(GameEntry.Data.Cache.CurrNoteData.bpm*GameEntry.Data.Cache.Pitch)).ToString());
        }
        private void OnUpdatePerfectCount(object userData)
        {
            TxtPerfect.SetText(GameEntry.Data.Cache.CurrentNormalModeData.PerfectCount);
            TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.Score);
        }
        private void OnUpdateGoodCount(object userData)
        {
            TxtGood.SetText(GameEntry.Data.Cache.CurrentNormalModeData.GoodCount);
            TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.Score);
        }
        private void OnUpdateMissCount(object userData)
        {
            // Shows misses and errors as one pair, e.g. 3 misses and 1 error display as "3+1",
            // while OnUpdateMainData shows the miss count alone.
            TxtMiss.SetText(GameEntry.Data.Cache.CurrentNormalModeData.MissCount + "+" + GameEntry.Data.Cache.CurrentNormalModeData.ErrorCount);
            TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.Score);
        }
        private void OnUpdateNormalCount(object userData)
        {
            TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.Score);
        }    
        private void CompleteEvent(Spine.TrackEntry trackEntry)
        {
            // Runs when the Skeleton animation finishes, both after the first setup and when
            // BtnPlay resumes from a pause; each run restarts the audio and the player and
            // recomputes the totals.
            isPause = false;
            BtnPlay.SetActive(false);
            BtnPause.SetActive(true);
            BtnBack.SetActive(true);
            GameEntry.Audio.PlayBGM();
            isStart = true;
            Player.Play();
            GameEntry.Data.Cache.CurrentNormalModeData.TotalNodes = Player.TotalHits;
            // Two points per note, e.g. 150 hits give a total score of 300.
            GameEntry.Data.Cache.CurrentNormalModeData.TotalScore = GameEntry.Data.Cache.CurrentNormalModeData.TotalNodes*2;
            TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.TotalScore);
        }
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            TxtSpeedText.SetText(GameEntry.Localization.GetString("AlienMain.SpeedLocal"));
            TxtDelay.SetText(GameEntry.Localization.GetString("Main.Delay"));
        }
        #region 事件响应
        private void OnUpdateScore(object userData)
        {
            TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.Score.ToString());
        }
        private void OnUpdateMainData(object userData)
        {
            //更新歌曲
            TxtSong.SetText(GameEntry.Data.Cache.MusicName);
            //更新当前分
            TxtCurrScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.Score);
            //更新总分
            TxtTotalScore.SetText(GameEntry.Data.Cache.CurrentNormalModeData.TotalScore);
            ///更新perfect
            TxtPerfect.SetText(GameEntry.Data.Cache.CurrentNormalModeData.PerfectCount);
            ///更新good
            TxtGood.SetText(GameEntry.Data.Cache.CurrentNormalModeData.GoodCount);
            //更新miss
            TxtMiss.SetText(GameEntry.Data.Cache.CurrentNormalModeData.MissCount);
            // Calls after setup stop here, so a main-data event cannot restart the clip or rebuild
            // the notation mid-song.
            if (isInit)
            {
                return;

            }
            isInit = true;
            GameEntry.Audio.PlayBGM(GameEntry.Data.Cache.CurrClip,1,true);
            // Starts the Skeleton animation whose completion starts the music and the player in
            // CompleteEvent; the notation is built right after, during the animation.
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
            // Fractions from the slider are dropped, e.g. 12.7 becomes 12; saving waits for
            // onValueChangedEnd.
            delayValue = (int)value;
            TxtValue.text = delayValue.ToString();
        }
        /// <summary>
        /// 保存值
        /// </summary>
        private void Save()
        {
            //保存
            GameEntry.Data.Cache.MidiDelay = (int)delayValue;
            // The request reads the delay back from the cache, so the server and the cache get the
            // same whole number; the success tip is shown from inside the nested reply callbacks.
            GameEntry.Http.SendProto(new MidiSettingSetProto() { UserId = GameEntry.Data.User.AccountId, DelayValue = GameEntry.Data.Cache.MidiDelay }, (args) => {
                RetValue.Pass(args, (value) =>
                {
                    RetMidiSettingSetProto.GetEntity(value, (proto) =>
                    {
                        GameEntry.UI.OpenTipForm(GameEntry.Localization.GetString("AlienMain.SaveSuccess"), 1);
                    });
                });
            });
        }
        private void OnBtnAdd()
        {
            // Steps by 5 and clamps at 2000, e.g. 1998 becomes 2000; every press saves at once,
            // and OnBtnMinus mirrors this down to -2000.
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
        /// <summary>
        /// 更新时间
        /// </summary>
        /// <param name="userData"></param>
        private void OnUpdateSongTime(object userData)
        {
            // Progress is a percentage from 0 to 100, so a value of 50 fills half the bar.
            ImgProgress.fillAmount =GameEntry.Data.Cache.CurrentNormalModeData.Progress / 100f;
            if (!pass98)
            {
                // Once set, pass98 stays true until the next open, which Update relies on to
                // detect the end.
                if (GameEntry.Data.Cache.CurrentNormalModeData.Progress>=98)
                {
                    pass98 = true;
                }
            }
        }
        /// <summary>
        /// 播放按钮按下
        /// </summary>
        private void OnBtnPlay()
        {
            Skeleton.gameObject.SetActive(true);
            // Track 0 without looping, so each press leads to one Complete callback and one run of
            // CompleteEvent.
            Skeleton.AnimationState.SetAnimation(0, "animation", false);
            GameEntry.Audio.PlayEFM("Dida");
        }
        /// <summary>
        /// 暂停音乐
        /// </summary>
        private void OnBtnPause()
        {
            // Setting isPause makes OnMidiEventNoteOn drop new hits; isStart stays true, so Update
            // still reads and dispatches taps.
            isPause = true;
            BtnPlay.SetActive(true);
            BtnPause.SetActive(false);
            GameEntry.Audio.PauseBGM();
            Player.Pause();
        }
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
                case "BtnAddSpeed":
                    OnBtnAddSpeedClick();
                    break;
                case "BtnMinusSpeed":
                    OnBtnMinusSpeedClick();
                    break;
            }
        }
        private void OnBtnAddSpeedClick()
        {
            // The bound is checked before stepping, so the pitch can end near 3.0; float rounding
            // of repeated 0.1 steps decides whether the last step passes, and the same holds for
            // the 0.6 floor below.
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
        private void OnBtnReturnClick()
        {
            isStart = false;
            // isStart is cleared first so that Update reads no further taps for this session.
            GameEntry.Audio.SetNull();
            GameEntry.UI.CloseUIForm(UIFormId.UI_SpectrumMode);
            GameEntry.UI.OpenUIForm(UIFormId.UIGameResult, null);
        }
        private void Update()
        {
            if (isStart)
            {
                if (Input.GetKeyDown(KeyCode.Space)|| Input.GetMouseButtonDown(0))
                {
                    bool isSkip = false;
                    //射线检测
                    if (Input.GetMouseButtonDown(0))
                    {
                        // Raycasts all UI under the pointer; a hit on any of the listed control or
                        // background names marks the click as a UI press, not a note.
                        PointerEventData data = new PointerEventData(EventSystem.current);
                        //将点击位置的屏幕坐标赋值给点击事件
                        data.position = Input.mousePosition;
                        //向点击处发射射线
                        List<RaycastResult> results = new List<RaycastResult>();
                        //获取点击到的UI元素
                        EventSystem.current.RaycastAll(data, results);
                        if (results.Count > 0)
                        {
                            for (int i = 0; i < results.Count; ++i)
                            {
                                if (results[i].gameObject.name == "BtnAddSpeed")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BtnMinusSpeed")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BtnBack")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BtnPause")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BtnPlay")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BtnAdd")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BtnMinus")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BtnDelay")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BackGround")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "HandleSlideArea")
                                {
                                    isSkip = true;
                                    break;
                                }
                                if (results[i].gameObject.name == "BgScroilBar")
                                {
                                    isSkip = true;
                                    break;
                                }
                            }
                        }
                    }
                    // A space press alone reaches here, and a click does only when no listed
                    // element was hit; the event comes back to OnMidiEventNoteOn through the
                    // common event system.
                    if (!isSkip)
                    {
                        //底层的不同事件派发
                        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.Eve_OnMidiEventNoteOn, GameEntry.Pool.DequeueClassObject<BaseParams>().Reset().SetInt(1,1,1));

                    }
                }
            }
            if (messageQueue!=null && messageQueue.Count > 0)
            {
                // One queued hit per frame, so several hits made in one frame reach the player
                // over the following frames.
                messageQueue.Dequeue();
                Player.MidiEventOn();
            }
            // Progress only moves up, so a lower audio reading, such as a drop to 0, does not
            // reset the stored value.
            if ((int)GameEntry.Audio.BgProgress > GameEntry.Data.Cache.CurrentNormalModeData.Progress)
            {
                GameEntry.Data.Cache.CurrentNormalModeData.Progress = (int)GameEntry.Audio.BgProgress;
            }
            // Time follows the audio clock in steps of more than one second and stops updating
            // once progress passes 98.
            if (!pass98 && GameEntry.Audio.BgTime - GameEntry.Data.Cache.CurrentNormalModeData.Time > 1)
            {
                GameEntry.Data.Cache.CurrentNormalModeData.Time = GameEntry.Audio.BgTime;
            }
            // After the 98 mark, an audio progress reading of 0 is taken as the end of the song
            // and leads to the result screen.
            if (pass98 && (int)GameEntry.Audio.BgProgress == 0)
            {
                OnBtnReturnClick();
            }

        }
        #endregion
    }
}
