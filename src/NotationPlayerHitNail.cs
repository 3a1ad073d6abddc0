/*
 * Drives a scrolling "hit the nail" rhythm display and judges the player's taps against it.
 * CreateNotation resets all state, derives bar duration, pixel widths and tick length from the BPM
 * and time signature, lays bricks and nails along the blocks strip, and builds the first two bars
 * into two section containers that take turns. While playing, Update computes totalTime from the
 * audio clock, moves the ball and strip, judges at most one queued tap per frame, and builds the
 * next bar halfway through the current one. It also plays the hand animation ahead of each nail
 * and records misses. willHits and listNails are consumed from the front in step by BeHit, and
 * CreateNotation must run before Play.
 */
using PridaVia;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 记谱法控制器(打钉子)
/// </summary>
public class NotationPlayerHitNail : MonoBehaviour
{
    /// <summary>
    /// Horizontal pixels per second; CreateNotation overwrites it with bpm/60*beatWidth.
    /// </summary>
    [SerializeField]
    private float speed = 1;

    /// <summary>
    /// Extra distance added to every nail's and brick's x offset in createBlocks.
    /// </summary>
    [SerializeField]
    private float blocksOffset = 329f;

    [SerializeField]
    private RectTransform root;

    /// <summary>
    /// Holds one bar of notes; the two containers alternate, and this one starts at
    /// -onceSetionRectWidth, left of setion2_content.
    /// </summary>
    [SerializeField]
    private RectTransform setion1_content;

    [SerializeField]
    private RectTransform setion2_content;

    /// <summary>
    /// Note templates chosen by length family in CreateNextSetionNote.
    /// </summary>
    [SerializeField]
    private Transform prefab_1;

    [SerializeField]
    private Transform prefab_2;

    [SerializeField]
    private Transform prefab_4;

    [SerializeField]
    private Transform prefab_8;

    [SerializeField]
    private Transform prefab_16;

    [SerializeField]
    private Transform prefab_32;

    /// <summary>
    /// 每个小节的分割线
    /// </summary>
    [SerializeField]
    private Transform setionLine;

    //完美打击时间
    private float perfectTime = 0.03f;
    //好打击时间
    private float goodTime = 0.06f;
    //正常打击时间
    private float normalTime = 0.15f;

    //2分音符的宽度
    private int _4_width = 256;

    /// <summary>
    /// Its y follows GetEase*100 each frame; ResetPos puts it back to 0.
    /// </summary>
    [SerializeField]
    private RectTransform ballAnimaNode;

    [SerializeField]
    private float startX;

    /// <summary>
    /// Its x wraps across both section containers, from -onceSetionRectWidth to
    /// +onceSetionRectWidth.
    /// </summary>
    [SerializeField]
    private RectTransform ball;

    /// <summary>
    /// Strip holding every brick and nail; SetBallPosX moves it at half the ball speed.
    /// </summary>
    [SerializeField]
    private RectTransform blocks;
    //钉子的延迟偏移
    private float startOffset;

    /// <summary>
    /// Multiplied by GameEntry.Audio.Length wherever a time is converted to within-loop time;
    /// CreateNotation resets it to 0.
    /// </summary>
    private int loopTimes;

    /// <summary>
    /// MidiEventOn enqueues one entry per tap and Update dequeues at most one per frame, so taps
    /// arriving together are judged on successive frames.
    /// </summary>
    private Queue messageQueue = new Queue();

    [SerializeField]
    private RectTransform failedPrefab;

    /// <summary>
    /// Plays its animation 0.3 s before each nail's drop time.
    /// </summary>
    [SerializeField]
    private Spine.Unity.SkeletonGraphic SkeletonHand;

    /// <summary>
    /// Plays its animation on every tap while playing.
    /// </summary>
    [SerializeField]
    private Spine.Unity.SkeletonGraphic SkeletonHammer;

    [SerializeField]
    private Transform brick;

    [SerializeField]
    private Transform nail;


    private bool showNotation = true;

    /// <summary>
    /// Seconds per bar, set in CreateNotation.
    /// </summary>
    private float onceSetionTime;

    /// <summary>
    /// Bars finished since startOffset; ShowClickFailed uses its parity.
    /// </summary>
    private int currentPlayTrackIndex;

    /// <summary>
    /// Next index into CurData.noteListBySetion to build.
    /// </summary>
    private int currentCreateIndex;

    /// <summary>
    /// Bars built since CreateNotation; decides when CheckAndUpdateNote builds the next one.
    /// </summary>
    private int currentCreateIndexCount;

    /// <summary>
    /// Pixel width of one bar: numerator * beatWidth.
    /// </summary>
    private int onceSetionRectWidth;

    /// <summary>
    /// When true, CreateNextSetionNote wraps back to the first bar instead of emptying containers.
    /// </summary>
    private bool loop;

    private float totalTime;

    private float BPM;

    /// <summary>
    /// Seconds per tick, where a quarter note is 480 ticks.
    /// </summary>
    private float tick2second;

    private bool isPlay;

    /// <summary>
    /// Enqueues even while paused; Update returns early when not playing, so those taps stay queued
    /// until Play or until CreateNotation clears the queue.
    /// </summary>
    public void MidiEventOn()
    {
        this.messageQueue.Enqueue(1);
        if (isPlay)
        {
            this.SkeletonHammer.AnimationState.SetAnimation(0, "animation", false);
            // Raises the speed from the 0.5 idle rate set in CreateNotation.
            if (SkeletonHammer.timeScale != 2.5f)
            {
                SkeletonHammer.timeScale = 2.5f;
            }
        }
    }

    /// <summary>
    /// Only shows or hides the six display objects; playback and judging keep running.
    /// </summary>
    public void setShowNotation(bool show)
    {
        showNotation = show;
        if (!showNotation)
        {
            ballAnimaNode.gameObject.SetActive(false);
            failedPrefab.gameObject.SetActive(false);
            setion1_content.gameObject.SetActive(false);
            setion2_content.gameObject.SetActive(false);
            root.gameObject.SetActive(false);
            ball.gameObject.SetActive(false);
        }
        else
        {
            ballAnimaNode.gameObject.SetActive(true);
            failedPrefab.gameObject.SetActive(true);
            setion1_content.gameObject.SetActive(true);
            setion2_content.gameObject.SetActive(true);
            root.gameObject.SetActive(true);
            ball.gameObject.SetActive(true);
        }
    }
    private void Update()
    {
        if (!isPlay)
        {
            return;
        }

        // MidiDelay is in milliseconds: with loopTimes 0, BgTime 2.0 and MidiDelay 50, totalTime
        // is 2.05 s.
        totalTime = loopTimes * GameEntry.Audio.Length + GameEntry.Audio.BgTime + GameEntry.Data.Cache.MidiDelay / 1000f;
        SetBallPosX();

        if (this.messageQueue != null && this.messageQueue.Count > 0)
        {
            // Only one tap per frame is judged.
            this.messageQueue.Dequeue();
            OnClickCheckHit();
        }

        //落点动画
        Vector2 ballPos = this.ballAnimaNode.anchoredPosition;
        // The argument is the number of beats since startOffset, so the node bounces once per beat
        // with a height from 0 to 100.
        ballPos.y = GetEase((this.totalTime - this.startOffset) * (this.BPM / 60f)) * 100;
        this.ballAnimaNode.anchoredPosition = ballPos;

        // Bars are built before the nail and miss checks, so blocks for a newly built bar are
        // already in willHits when they run.
        CheckAndUpdateNote();
        CheckNail();
        CheckHit();

    }

    int checkNailCount = 0;
    /// <summary>
    /// 打钉子打钉子打钉子哈哈哈
    /// </summary>
    private void CheckNail()
    {
        // Scans from the earliest unjudged nail, since BeHit removes nails from the front; each
        // break limits it to one state change per frame.
        if (listNails != null && listNails.Count > 0)
        {
            //检查最右边的order为0 dropTime大于当前时间的
            for (int i = 0; i < listNails.Count; i++)
            {
                Note_Nail nail = listNails[i];//这个记谱法的钉子理论上不可能是休止符
                // With dropTime 4.0 and a time since offset of 3.75, the difference -0.25 is above
                // -0.3, so the hand starts 0.25 s early.
                if (!nail.droped && totalTime - startOffset - nail.dropTime > -0.3f) //提前0.3s开始播放
                {
                    SkeletonHand.AnimationState.SetAnimation(0, "animation", false);
                    if (SkeletonHand.timeScale != 2.5f)
                    {
                        SkeletonHand.timeScale = 2.5f;
                    }
                    nail.droped = true;
                    break;
                }
                else if (!nail.showNailed && totalTime - startOffset - nail.dropTime > -0.01f)
                {
                    nail.SetNail();
                    nail.showNailed = true;
                    break;
                }
                else if (nail.dropTime - (totalTime - startOffset) > 0.1)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 检查是否错过了打击
    /// </summary>

    private void CheckHit()
    {
        // Only the front of willHits can be missed. A roll is missed after its whole length and a
        // plain note after the normal window; BeHit(false) then drops the front nail without
        // knocking it down.
        if (willHits != null && willHits.Count > 0)
        {
            HitBlock block = willHits[0];
            if (block.baseData.isRoll)
            {
                // The length enum's integer value is used as a tick count.
                float length = ((int)block.baseData.length) * tick2second;
                //错过了
                if (totalTime - startOffset > block.baseData.time + length + (loopTimes * GameEntry.Audio.Length))
                {
                    BeHit(false);
                    GameEntry.Data.Cache.CurrentHitNailData.MissCount++;
                }
            }
            else
            {
                if (totalTime - startOffset > block.baseData.time + normalTime + (loopTimes * GameEntry.Audio.Length))
                {
                    BeHit(false);
                    GameEntry.Data.Cache.CurrentHitNailData.MissCount++;
                }
            }
        }
    }

    /// <summary>
    /// Time is clamped at 0 until startOffset passes. In 4/4 at 120 BPM, speed is 512 and the bar
    /// is 1024 wide, so at 5 s x is 2560 and blocks is at 1280. 2560 % 2048 is 512, which puts the
    /// ball at -512 in setion1_content.
    /// </summary>
    private void SetBallPosX()
    {
        var pos = ball.anchoredPosition;
        var time = totalTime - startOffset;
        if (time < 0) //只有初始化到第一个音符节点才会小于0
        {
            time = 0;
        }
        float x = time * speed;

        var pos2 = blocks.anchoredPosition;
        pos2.x = x * 0.5f;
        blocks.anchoredPosition = pos2;
        x %= onceSetionRectWidth * 2;

        pos.x = -onceSetionRectWidth + x;
        ball.anchoredPosition = pos;
    }

    /// <summary>
    /// Builds the next bar once the ball is half a bar into the last one built. With the count at 2
    /// after CreateNotation, the third bar is built at 1.5 bars, into setion1_content, which the
    /// ball has already left.
    /// </summary>
    private void CheckAndUpdateNote()
    {
        // currentPlayTrackIndex counts finished sections since startOffset, as the ball does. Its
        // parity picks which container ShowClickFailed attaches the marker to.
        if (totalTime - startOffset >= ((currentPlayTrackIndex + 1) * onceSetionTime))
        {
            // Rises by at most one per frame, as does the build count below, so a large time jump
            // catches up over several frames.
            currentPlayTrackIndex++;
        }
        if (totalTime - startOffset >= ((currentCreateIndexCount - 0.5f) * onceSetionTime))
        {
            CreateNextSetionNote();//如果小球移动到最后一个音符，那么会下一段音符的信息
            currentCreateIndexCount++;
        }
    }

    private void ResetPos()
    {
        var pos = ballAnimaNode.anchoredPosition;
        pos.y = 0;
        ballAnimaNode.anchoredPosition = pos;
    }

    /// <summary>
    /// 四缓拍子的算法
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public static float GetEase(float v)
    {
        v = v + 0.75f;
        v = v * Mathf.PI * 2;
        v = Mathf.Sin(v);
        v = v * 0.5f + 0.5f;
        return v;
    }

    /// <summary>
    /// 打击  对willHit的一个完整音符节点进行处理
    /// </summary>
    private void BeHit(bool success)
    {
        if (willHits != null && willHits.Count > 0)
        {
            HitBlock hit = willHits[0];
            hit.Hit(success);
            willHits.Remove(hit);
            beenHits.Add(hit);
        }
        if (listNails != null && listNails.Count > 0)
        {
            Note_Nail nail = listNails[0];
            if (success)
                nail.KnockDown();
            listNails.Remove(nail);
        }
        rollClickCount = 0;
    }

    int rollClickCount = 0;
    /// <summary>
    /// 点击打击的时候进行判断有没有敲中
    /// </summary>
    private void OnClickCheckHit()
    {
        if (this.willHits != null && this.willHits.Count > 0)
        {
            var block = willHits[0];
            if (block.baseData.isRoll) //判断是不是颤音 如果到了结尾就检查颤音累计次数 满足次数完美 不到就错过
            {
                float length = ((int)block.baseData.length) * tick2second;
                // Rolls count taps in a window from normalTime before the start to the end of the
                // roll's length.
                float currentTime = totalTime - startOffset - (loopTimes * GameEntry.Audio.Length);
                float minTime = block.baseData.time - normalTime;
                float maxTime = block.baseData.time + length;
                if (currentTime >= minTime && currentTime <= maxTime)
                {
                    rollClickCount++;
                }
                // A quarter roll needs 8 taps in its window and an eighth roll needs 4. A tap
                // outside the window shows a failure marker but still adds no error count.
                if ((block.baseData.length == LengthType._4L && rollClickCount >= 8) || (block.baseData.length == LengthType._8L && rollClickCount >= 4))
                {
                    GameEntry.Data.Cache.CurrentHitNailData.PerfectCount++;
                    BeHit(true);
                }
                else if (currentTime < minTime || currentTime > maxTime)
                {
                    ShowClickFailed();
                }
            }
            else
            { //正常的音符节点
                // Plain notes: |diff| below 0.03 scores perfect, below 0.06 good, and up to 0.15
                // normal. A diff of 0.045 scores good. Outside the window the tap counts as an
                // error and leaves the block pending.
                float diffTime = totalTime - startOffset - (loopTimes * GameEntry.Audio.Length) - block.baseData.time;
                if (diffTime < -normalTime || diffTime > normalTime)
                {
                    GameEntry.Data.Cache.CurrentHitNailData.ErrorCount++;
                    ShowClickFailed();
                }
                else
                {
                    if (diffTime > -perfectTime && diffTime < perfectTime)
                    {
                        GameEntry.Data.Cache.CurrentHitNailData.PerfectCount++;
                    }
                    else if (diffTime > -goodTime && diffTime < goodTime)
                    {
                        GameEntry.Data.Cache.CurrentHitNailData.GoodCount++;
                    }
                    else
                    {
                        GameEntry.Data.Cache.CurrentHitNailData.NormalCount++;
                    }
                    BeHit(true);
                }
            }
        }
        else
        {
            // A tap with no pending block counts as an error but shows no marker.
            GameEntry.Data.Cache.CurrentHitNailData.ErrorCount++;
        }
    }

    int totalHits;

    /// <summary>
    /// Number of nails created by the last CreateNotation.
    /// </summary>
    public int TotalHits
    {
        get
        {
            return totalHits;
        }
    }

    NoteData CurData;

    /// <summary>
    /// 用数据创建记谱法，一切从这里开始
    /// </summary>
    /// <param name="data"></param>
    public void CreateNotation(NoteData data)
    {
        if (data == null)
        {
            return;
        }
        CurData = data;
        loopTimes = 0;
        allHits.Clear();
        willHits.Clear();
        beenHits.Clear();
        listNails.Clear();
        messageQueue.Clear();
        currentCreateIndex = 0;
        currentCreateIndexCount = 0;
        currentPlayTrackIndex = 0;
        checkNailCount = 0;
        // The first bar built goes into setion1_content.
        s1OrS2 = true;

        SkeletonHand.AnimationState.SetAnimation(0, "idel", true);
        SkeletonHand.timeScale = 0.5f;

        SkeletonHammer.AnimationState.SetAnimation(0, "idel", true);
        SkeletonHammer.timeScale = 0.5f;

        BPM = data.bpm;
        int beatWidth = 0;
        // beatWidth scales the 256-pixel quarter width to the denominator's beat, and tick2second
        // divides seconds per beat by that beat's ticks. 4/4 at 120 BPM gives 256 and 0.5/480 s.
        // Any other denominator leaves beatWidth 0, which makes speed and the bar width 0.
        switch (data.denominator)
        {
            case 1:
                beatWidth = _4_width * 4;
                tick2second = 60f / this.BPM / 1920f;
                break;

            case 2:
                beatWidth = _4_width * 2;
                tick2second = 60f / this.BPM / 960f;
                break;

            case 4:
                beatWidth = _4_width;
                tick2second = 60f / this.BPM / 480f;
                break;

            case 8:
                beatWidth = _4_width / 2;
                tick2second = 60f / this.BPM / 240f;
                break;

            case 16:
                beatWidth = _4_width / 4;
                tick2second = 60f / this.BPM / 120f;
                break;

            case 32:
                beatWidth = _4_width / 8;
                tick2second = 60f / this.BPM / 60f;
                break;
        }

        // At 120 BPM with beatWidth 256, that is 512 pixels per second.
        speed = data.bpm / 60f * beatWidth;
        onceSetionRectWidth = data.numerator * beatWidth;
        setion1_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, onceSetionRectWidth);
        setion2_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, onceSetionRectWidth);

        //初始化位置
        setion1_content.anchoredPosition = new Vector2(-onceSetionRectWidth, 0);
        setion2_content.anchoredPosition = new Vector2(0, 0);

        startOffset = data.offset;

        totalTime = 0;
        ResetPos();

        // A bar is numerator beats of the denominator's unit, which BPM counts, so a 6/8 bar at
        // 120 BPM is 0.5*6 = 3 s, the time the ball takes to cross one section.
        onceSetionTime = 60f / data.bpm * data.numerator;

        createBlocks();
        // Two bars are built up front so the ball always has the current bar and the next one
        // drawn.
        CreateNextSetionNote();//初始化的时候创建两段
        currentCreateIndexCount++;
        CreateNextSetionNote();
        currentCreateIndexCount++;

        SetBallPosX();

        totalHits = listNails.Count;
    }

    /// <summary>
    /// Needs equal-length C3 and B2 arrays, paired by index: the C3 time is when the nail drops and
    /// the B2 time is when it is knocked. A new brick is placed when a note's bar index is at least
    /// 2 past the last brick's bar. With 2 s bars and notes at 0.5, 3 and 4.5 s (bar indices 0.25,
    /// 1.5, 2.25), bricks go at bars 0 and 2.
    /// </summary>
    private void createBlocks()
    {
        NoteItem[] c3List = this.CurData.noteListC3;
        NoteItem[] b2List = this.CurData.noteListB2;
        if (c3List == null || b2List == null || c3List.Length != b2List.Length)
        {
            Debug.LogError(string.Format("打钉子{0}和放钉子{1}的数据不相同，退出", c3List == null ? 0 : c3List.Length, b2List == null ? 0 : b2List.Length));
            return;
        }

        int lastIndex = -1;
        for (int i = 0; i < c3List.Length; i++)
        {
            NoteItem noteItem = c3List[i];
            if (noteItem != null)
            {
                float setionIndex = noteItem.time / onceSetionTime;
                if (lastIndex < 0 || setionIndex - lastIndex >= 2)
                {
                    lastIndex = (int)setionIndex;
                    Transform trans = Instantiate(brick);
                    trans.SetParent(this.blocks, false);
                    // Uses the bar's start time at half speed, like the nails, shifted by fixed
                    // constants.
                    float x = lastIndex * onceSetionTime * speed * 0.5f + blocksOffset + 212f - 372f + 79f;
                    trans.transform.localPosition = new Vector3(-x, 0, 0);
                }
            }
        }
        for (int i = 0; i < c3List.Length; i++)
        {
            NoteItem noteItem = c3List[i];
            if (noteItem != null)
            {
                Transform trans = Instantiate(nail);
                trans.SetParent(this.blocks, false);
                // Negative so that, with blocks at t*speed*0.5, the nail's position (t -
                // time)*speed*0.5 - blocksOffset reaches -blocksOffset exactly at its drop time.
                float x = noteItem.time * speed * 0.5f + blocksOffset;
                trans.transform.localPosition = new Vector3(-x, 0, 0);
                Note_Nail notenail = trans.GetComponent<Note_Nail>();
                if (notenail != null)
                {
                    notenail.dropTime = noteItem.time;
                    notenail.knockedTime = b2List[i].time;
                    notenail.b2Id = noteItem.id;
                    notenail.Reset();
                    listNails.Add(notenail);
                }
            }
        }
    }

    /// <summary>
    /// allHits holds every block built, willHits holds those still to judge in time order, and
    /// beenHits holds those already judged.
    /// </summary>
    List<HitBlock> allHits = new List<HitBlock>();
    List<HitBlock> willHits = new List<HitBlock>();
    List<HitBlock> beenHits = new List<HitBlock>();


    /// <summary>
    /// Front entry is the next nail to judge; BeHit removes it.
    /// </summary>
    List<Note_Nail> listNails = new List<Note_Nail>();
    bool s1OrS2 = true;
    /// <summary>
    /// 创建接下来一段的音符
    /// </summary>
    private void CreateNextSetionNote()
    {
        // 初始化前检查，如果值为空则不创建
        if (CurData.noteListBySetion.Length == 0)
        {
            return;
        }

        RectTransform parent;
        if (currentCreateIndex >= CurData.noteListBySetion.Length)
        {
            if (loop)
            {
                currentCreateIndex = 0;
            }
            else
            {
                parent = s1OrS2 ? setion1_content : setion2_content;
                ClearToRectTransform(parent);
                s1OrS2 = !s1OrS2;
                return;
            }
        }
        parent = s1OrS2 ? setion1_content : setion2_content;
        ClearToRectTransform(parent);
        NoteItem[] baseDatas = CurData.noteListBySetion[currentCreateIndex];
        BaseNote lastBaseNote = null;

        HitBlock block = new HitBlock();

        BaseNote tieStartNote = null;
        BaseNote tripletStartNote = null;

        //生成小节线
        Transform startLine = GameObject.Instantiate<Transform>(this.setionLine);
        startLine.SetParent(parent, false);
        RectTransform startLineRect = startLine.GetComponent<RectTransform>();
        Vector2 anchor = new Vector2(0, 0.5f);
        startLineRect.anchorMin = anchor;
        startLineRect.anchorMax = anchor;
        startLineRect.anchoredPosition = Vector2.zero;

        Transform endLine = GameObject.Instantiate<Transform>(this.setionLine);
        endLine.SetParent(parent, false);
        RectTransform endLineRect = endLine.GetComponent<RectTransform>();
        anchor = new Vector2(1, 0.5f);
        endLineRect.anchorMin = anchor;
        endLineRect.anchorMax = anchor;
        endLineRect.anchoredPosition = Vector2.zero;

        // Triplet (_3) and _F variants share their base length's prefab.
        for (int i = 0; i < baseDatas.Length; i++)
        {
            NoteItem item = baseDatas[i];

            Transform noteTransform = null;
            switch (item.length)
            {
                case LengthType._1L:
                    noteTransform = GameObject.Instantiate<Transform>(this.prefab_1);
                    break;

                case LengthType._2_3:
                case LengthType._2L:
                case LengthType._2_F:
                    noteTransform = GameObject.Instantiate<Transform>(this.prefab_2);
                    break;

                case LengthType._4_3:
                case LengthType._4L:
                case LengthType._4_F:
                    noteTransform = GameObject.Instantiate<Transform>(this.prefab_4);
                    break;

                case LengthType._8_3:
                case LengthType._8L:
                case LengthType._8_F:
                    noteTransform = GameObject.Instantiate<Transform>(this.prefab_8);
                    break;

                case LengthType._16_3:
                case LengthType._16L:
                case LengthType._16_F:
                    noteTransform = GameObject.Instantiate<Transform>(this.prefab_16);
                    break;

                case LengthType._32L:
                    noteTransform = GameObject.Instantiate<Transform>(this.prefab_32);
                    break;
            }
            noteTransform.SetParent(parent, false);
            BaseNote baseNote = noteTransform.GetComponent<BaseNote>();

            //获取连线信息
            NoteItem nextData = null;
            if (i + 1 < baseDatas.Length)
            {
                nextData = baseDatas[i + 1];
            }

            NoteItem prevData = null;
            if (i - 1 >= 0)
            {
                prevData = baseDatas[i - 1];
            }

            // Beam group length in ticks: 480 by default and 720 for 6/8. It is passed to BaseNote.Init.
            int groupTicks = 480;
            if (CurData.numerator == 6 && CurData.denominator == 8)//如果分母是8 且分子是6  每个小节的长度是720
            {
                groupTicks = 720;
            }

            // Position is proportional within the bar: setionPos 960 of a setionLengt of 1920 in a
            // 1024-wide bar gives x 512.
            float x = (float)item.setionPos / CurData.setionLengt * onceSetionRectWidth;
            RectTransform noteRect = noteTransform.GetComponent<RectTransform>();
            Vector2 notePos = noteRect.anchoredPosition;
            notePos.x = x;
            noteRect.anchoredPosition = notePos;

            baseNote.Init(item, prevData, nextData, lastBaseNote, groupTicks);
            lastBaseNote = baseNote;

            // A non-rest note starts a new block unless a tie is open, so tied notes share one
            // block and are judged once. Only blocks whose time matches some nail's knockedTime
            // within 1e-5 join willHits.
            if (item.isRest == false)
            {
                if (tieStartNote == null)
                {
                    block = new HitBlock();
                    allHits.Add(block);
                    for (int j = 0; j < listNails.Count; j++)
                    {
                        //先通过找到打钉子时间和放钉子时间相同进行匹配
                        if (Mathf.Abs(listNails[j].knockedTime - item.time) <= 0.00001f)
                        {
                            willHits.Add(block);
                            break;
                        }
                    }
                    block.baseData = item;
                }
                block.uiElements.Add(baseNote);
            }

            // Type None marks a tie and any other type a triplet bracket; a Start is remembered
            // until the matching End links to it.
            if (item.connectLine == ConnectLine.Start)
            {
                if (item.connectLineType == ConnectLineType.None)
                {
                    tieStartNote = baseNote;
                }
                else
                {
                    tripletStartNote = baseNote;
                }
            }
            else if (item.connectLine == ConnectLine.End)
            {
                if (item.connectLineType == ConnectLineType.None)
                {
                    if (tieStartNote != null)
                    {
                        tieStartNote.FromConnectLine(baseNote);
                        tieStartNote = null;
                    }
                }
                else
                {
                    if (tripletStartNote != null)
                    {
                        tripletStartNote.FromConnectLine3(baseNote);
                        tripletStartNote = null;
                    }
                }
            }
        }

        currentCreateIndex++;
        s1OrS2 = !s1OrS2;
    }

    /// <summary>
    /// Dispose clears both containers and the counters, but leaves the hit lists and the blocks
    /// strip untouched.
    /// </summary>
    private void OnDisable()
    {
        Dispose();
    }

    private void Dispose()
    {
        ClearToRectTransform(setion1_content);
        ClearToRectTransform(setion2_content);
        onceSetionTime = 0;
        currentPlayTrackIndex = 0;
        currentCreateIndex = 0;
        currentCreateIndexCount = 0;
        onceSetionRectWidth = 0;
        s1OrS2 = true;
    }

    /// <summary>
    /// Children are collected first and then destroyed. Destroy takes effect later, so childCount
    /// is unchanged until then.
    /// </summary>
    private void ClearToRectTransform(RectTransform setionRect)
    {
        var childCount = setionRect.childCount;
        Transform[] childArr = new Transform[childCount];
        for (int i = 0; i < childCount; i++)
        {
            childArr[i] = setionRect.GetChild(i);
        }
        for (int i = 0; i < childCount; i++)
        {
            Destroy(childArr[i].gameObject);
        }
    }

    /// <summary>
    /// Removes bar contents, every brick and nail under blocks, and the three hit lists, then
    /// lowers the bouncing node.
    /// </summary>
    public void ClearNotation()
    {
        var childCount = setion1_content.childCount;
        Transform[] childArr = new Transform[childCount];
        for (int i = 0; i < childCount; i++)
        {
            childArr[i] = setion1_content.GetChild(i);
        }
        for (int i = 0; i < childCount; i++)
        {
            Destroy(childArr[i].gameObject);
        }
        ClearToRectTransform(setion2_content);

        var childCountNail = blocks.childCount;
        Transform[] childArrNail = new Transform[childCountNail];
        for (int i = 0; i < childCountNail; i++)
        {
            childArrNail[i] = this.blocks.GetChild(i);
        }
        for (int i = 0; i < childCountNail; i++)
        {
            Destroy(childArrNail[i].gameObject);
        }

        allHits.Clear();
        willHits.Clear();
        beenHits.Clear();
        this.ResetPos();
    }

    /// <summary>
    /// Only sets the flag; position comes from the audio clock, so pausing keeps no separate timer.
    /// </summary>
    public void Play()
    {
        isPlay = true;
    }

    public void Pause()
    {
        isPlay = false;
    }

    public bool IsPlaying()
    {
        return isPlay;
    }
    /// <summary>
    /// An even currentPlayTrackIndex means the ball is in setion1_content, matching the build
    /// alternation. The marker takes the ball's x and the container's y, and SetParent keeps that
    /// world position.
    /// </summary>
    private void ShowClickFailed()
    {
        RectTransform failed = CreateFailed();
        RectTransform sectionRect = null;
        if (currentPlayTrackIndex % 2 == 0)
        {
            sectionRect = setion1_content;
        }
        else
        {
            sectionRect = setion2_content;
        }
        failed.position = new Vector3(ball.position.x, sectionRect.position.y, 0);
        failed.SetParent(sectionRect);
    }

    /// <summary>
    /// The clone has no parent until ShowClickFailed assigns one.
    /// </summary>
    private RectTransform CreateFailed()
    {
        return GameObject.Instantiate<RectTransform>(this.failedPrefab);
    }
}
