/*
 * Plays one bar at a time in two sections that take turns, grading taps against the notes while a
 * ball sweeps and bounces across them. CreateNotation sizes both sections to one bar and sets
 * timing from the tempo and time signature. It then fills section 1 and section 2 with the first
 * two bars. During play, Update reads the audio clock and grades at most one tap queued by
 * MidiEventOn. It refills the section the ball has left with the next bar, then records a miss for
 * an overdue first pending block. Grades go to the cache's CurrentPkData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotationPlayerRhythm : MonoBehaviour
{
    [SerializeField] RectTransform root;
    /// <summary>
    /// The two sections, which hold alternate bars. CreateNotation places section 1 one bar width
    /// to the left of section 2.
    /// </summary>
    [SerializeField]
    private RectTransform setion1_content;
    [SerializeField]
    private RectTransform setion2_content;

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
    [SerializeField]
    private Transform setionLine;
    /// <summary>
    /// Moved vertically to make the bounce, while ball is moved horizontally.
    /// </summary>
    [SerializeField]
    private RectTransform ballAnimaNode;
    /// <summary>
    /// Pixels per second. CreateNotation overwrites the inspector value.
    /// </summary>
    [SerializeField] 
    private float speed = 1;
    [SerializeField] 
    private float startX;
    [SerializeField]
    private RectTransform ball;
    [SerializeField] 
    private RectTransform failedPrefab;
    float startOffset = 0;
    /// <summary>
    /// Judgement windows in seconds: Perfect within ±0.03 s, Good within ±0.06 s, and Normal within
    /// ±0.15 s. A plain note unplayed 0.15 s past its time is a miss.
    /// </summary>
    float perfectTime = 0.03f;
    float goodTime = 0.06f;
    float normalTime = 0.15f;
    private float totalTime = 0;
    private int checkCount = 0;

    private int _4_width = 256;
    private int rollClickCount = 0;

    System.Collections.Queue messageQueue = new Queue();
    List<HitBlock> allHits = new List<HitBlock>();
    List<HitBlock> willHits = new List<HitBlock>();
    List<HitBlock> beenHits = new List<HitBlock>();

    /// <summary>
    /// Seconds per bar, which is also the time the ball takes to cross one section.
    /// </summary>
    private float onceSetionTime = 0;
    private int currentPlayTrackIndex = 0;
    /// <summary>
    /// Index in noteListBySetion of the next bar to draw.
    /// </summary>
    private int currentCreateIndex = 0;
    /// <summary>
    /// Pixel width of one section, which is one bar.
    /// </summary>
    private int onceSetionRectWidth = 0;

    /// <summary>
    /// True when the next bar goes into section 1. It flips after each bar is drawn.
    /// </summary>
    private bool s1OrS2 = true;
    private NoteData CurData;
    private float BPM;
    private float tick2second;

    //midi事件
    public void MidiEventOn()
    {
        // Only records the event. Update grades it against that frame's song time.
        messageQueue.Enqueue(1);
    }
    // Update is called once per frame
    void Update()
    {
        if (!isPlay)
            return;
        
        // Background audio position plus the MIDI delay, converted from milliseconds to seconds.
        totalTime = PridaVia.GameEntry.Audio.BgTime+PridaVia.GameEntry.Data.Cache.MidiDelay/1000f;

        //获取打击事件
        if(messageQueue!=null && messageQueue.Count>0)
        {
            // One event is graded per frame, and any others wait for later frames.
            messageQueue.Dequeue();
            OnClickCheckHit();
        }

        //跳动动画
        Vector2 pos = ballAnimaNode.anchoredPosition;
        // Beats elapsed drive one bounce per beat, up to 100 units high.
        pos.y = GetEase((totalTime-startOffset)*(BPM/60))*100;
        ballAnimaNode.anchoredPosition = pos;

        CheckAndUpdateNote();

        //设置ball位置
        SetBallPosX();

        //检查当前计划打击列表
        if (willHits!=null && willHits.Count>0)
        {
            // Only the earliest pending block is checked, so at most one miss is recorded per
            // frame.
            HitBlock blockHit = willHits[0];
            if(!blockHit.baseData.isRoll)
            {
                if(totalTime-startOffset > blockHit.baseData.time + normalTime)
                {
                    BeHit(false);
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.MissCount++;
                }
            }
            else
            {
                // A roll's duration is the integer value of its LengthType, read as ticks and
                // converted with tick2second.
                float holdInterval = (int)blockHit.baseData.length*tick2second;
                if (totalTime-startOffset > blockHit.baseData.time + holdInterval)
                {
                    BeHit(false);
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.MissCount++;
                } 
            }

            if(checkCount++ >=10)
            {
                checkCount = 0;

            }
        }
    }

    //设置ball的位置
    void SetBallPosX()
    {
        // The ball sweeps across both sections, from -onceSetionRectWidth to +onceSetionRectWidth,
        // and wraps every two bars. In 4/4 at 120 BPM the width is 1024 and speed is 512 px/s, so
        // at 3 s the offset is 1536 % 2048 = 1536 and x = 512.
        Vector2 pos = ball.anchoredPosition;
        float time = (totalTime-startOffset);
        // Before the offset is reached, the ball waits at the left end of the sweep.
        if(time<0)
        time = 0;
        float offset = time* speed;
        offset = offset%(onceSetionRectWidth*2);
        pos.x = -onceSetionRectWidth + offset;
        ball.anchoredPosition = pos;
    }

    //检查，并且更新音符区域
    void CheckAndUpdateNote()
    {
        // currentPlayTrackIndex tracks the bar being played and picks which section gets failure
        // marks. It is compared against the time since startOffset, as the ball is.
        if((totalTime-startOffset)>=(currentPlayTrackIndex+1)*onceSetionTime)
        {
            currentPlayTrackIndex++;
        }

        // Draws a new bar once play reaches half a bar before the end of the last drawn bar. After
        // CreateNotation, currentCreateIndex is 2. With 2 s bars, bar 2 is drawn at 3 s into
        // section 1, which the ball left at 2 s and re-enters at 4 s. At most one bar is drawn per
        // frame.
        if((totalTime-startOffset)>=(currentCreateIndex-0.5f)*onceSetionTime)
        {
            CreateNextSetionNote();
        }
    }

    //重置ball动画位置
    void ResetPos()
    {
        Vector2 pos = ballAnimaNode.anchoredPosition;
        pos.y = 0;
        ballAnimaNode.anchoredPosition = pos;
    }

    public static float GetEase(float v)
    {
        // Height from 0 to 1 on a sine that repeats every beat. The +0.75 phase makes v = 0 give
        // sin(1.5π) = −1, so 0 on each whole beat, and v = 0.5 give 1.
        v+=0.75f;
        v = v * Mathf.PI * 2;
        v = Mathf.Sin(v);
        v = v * 0.5f + 0.5f;
        return v;
    }



    //标记当前音符被HItBlock击打
    void BeHit(bool success)
    {
        // Resetting rollClickCount below makes each roll count only its own taps.
        if (willHits != null && willHits.Count > 0)
        {
            HitBlock blockHit = willHits[0];
            blockHit.Hit(success);
            willHits.Remove(blockHit);
            beenHits.Add(blockHit);
        }

        rollClickCount = 0;
    }

    //检测点击打击
    void OnClickCheckHit()
    {
        // Grades one tap against the earliest pending block. When nothing is pending, the tap is
        // an error.
        if (willHits!=null && willHits.Count>0)
        {
            HitBlock blockHit = willHits[0];
            if(!blockHit.baseData.isRoll)
            {
                // Negative means early. An offset of −0.05 s misses Perfect (0.03) but is inside
                // Good (0.06).
                float off = (totalTime - startOffset) - blockHit.baseData.time;
                // An off-window tap is an error and leaves the note pending, so it can still be
                // hit or later missed.
                if(off<-normalTime || off>normalTime)
                {
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.ErrorCount++;
                    ShowClickFailed();
                    return;
                }

                if(off>-perfectTime && off<perfectTime)
                {
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.PerfectCount++;
                }
                else if(off>-goodTime && off<goodTime)
                {
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.GoodCount++;
                }
                else
                {
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.NormalCount++;
                }
                BeHit(true);
            }
            else 
            {
                // The roll window runs from normalTime before the roll's time to the end of its
                // length.
                float holdInterval =  (int)blockHit.baseData.length*tick2second;
                float clickTime = (totalTime - startOffset);
                float rollStart = blockHit.baseData.time - normalTime;
                float rollEnd = blockHit.baseData.time + holdInterval;
                if(clickTime >= rollStart && clickTime <=rollEnd)
                {
                    rollClickCount++;
                }

                // Only _4L (8 taps) and _8L (4 taps) rolls can succeed. Other roll lengths end as
                // misses. A tap outside the roll's window shows a failure mark.
                if(blockHit.baseData.length==LengthType._4L)
                {
                    if(rollClickCount >= 8)
                    {
                        PridaVia.GameEntry.Data.Cache.CurrentPkData.PerfectCount++;
                        BeHit(true);
                        return;
                    }
                }
                else if(blockHit.baseData.length==LengthType._8L)
                {
                    if(rollClickCount >= 4)
                    {
                        PridaVia.GameEntry.Data.Cache.CurrentPkData.PerfectCount++;
                        BeHit(true);
                        return;
                    }
                }
                if(clickTime < rollStart || clickTime > rollEnd)
                {
                    ShowClickFailed();
                }
            }
        }
        else 
        {
            PridaVia.GameEntry.Data.Cache.CurrentPkData.ErrorCount++;
        }
    }

    /// <summary>
    /// Taken from the song data's own count. CurData is set by CreateNotation.
    /// </summary>
    public int TotalHits { get { return CurData.canHitCount; } }

    /// <summary>
    /// 节奏简谱创建
    /// </summary>
    /// <param name="data"></param>
    public void CreateNotation(NoteData data)
    {
        // A null song leaves the current notation unchanged.
        if (data == null)
            return;

        CurData = data;

        allHits.Clear();
        willHits.Clear();
        beenHits.Clear();
        messageQueue.Clear();
        // Restarts bar tracking so the first bar goes into section 1.
        currentPlayTrackIndex = 0;
        currentCreateIndex = 0;
        s1OrS2 = true;

        BPM = data.bpm;
        int width = 0;
        // Beat width and tick length follow the beat unit: a quarter note is 256 px and 480 ticks,
        // and an eighth note is 128 px and 240 ticks. A denominator not listed leaves width at 0.
        switch (data.denominator)
        {
            case 1:
                width = _4_width * 4;
                tick2second = 60/BPM/(480*4);
                break;
            case 2:
                width = _4_width * 2;
                tick2second = 60/BPM/(480*2);
                break;
            case 4:
                width = _4_width;
                tick2second = 60/BPM/(480);
                break;
            case 8:
                width = _4_width / 2;
                tick2second = 60/BPM/(240);
                break;
            case 16:
                width = _4_width / 4;
                tick2second = 60/BPM/(120);
                break;
            case 32:
                width = _4_width / 8;
                tick2second = 60/BPM/(60);
                break;
        }
        // Pixels per second are beats per second times beat width, so 120 BPM with a 256 px beat
        // gives 512 px/s.
        speed = data.bpm/60*width;

        // A section is one bar wide, that is numerator beats of the beat width. In 4/4 this is 4 ×
        // 256 = 1024 px.
        onceSetionRectWidth = data.numerator*width;
        setion1_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,onceSetionRectWidth);
        setion2_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,onceSetionRectWidth);
        // Section 1 starts one width to the left of section 2, matching the ball's sweep from
        // -width to +width.
        setion1_content.anchoredPosition = new Vector2(-onceSetionRectWidth,0);
        setion2_content.anchoredPosition = new Vector2(0,0);

        startOffset = data.offset;
        totalTime = 0;
        ResetPos();
        // Bar length in seconds: numerator beats of the denominator's unit, which BPM counts, the
        // time the ball takes to cross one section.
        onceSetionTime = (60/data.bpm)*data.numerator;
        // The first two bars go into section 1 and then section 2.
        CreateNextSetionNote();
        CreateNextSetionNote();
        SetBallPosX();
    }

    void CreateNextSetionNote()
    {
        // Once every bar has been drawn, nothing more is drawn and the sections keep their
        // content.
        if(currentCreateIndex >= CurData.noteListBySetion.Length)
        {
            return;
        }
        RectTransform selectSetion = s1OrS2? setion1_content : setion2_content;
        // Emptying the section also removes any failure marks left on it.
        ClearToRectTransform(selectSetion);

        NoteItem[] noteList = CurData.noteListBySetion[currentCreateIndex];

        BaseNote preBase = null;
        HitBlock currentHit = new HitBlock();
        BaseNote tieStartNote = null;
        BaseNote tripletStartNote = null;

        // Each section gets a bar line at its left edge and one at its right edge, both anchored
        // at middle height.
        Transform startLine = Instantiate(setionLine);
        startLine.SetParent(selectSetion, false);
        RectTransform startLineRect = startLine.GetComponent<RectTransform>();
        Vector2 anchorPoint = new Vector2(0, 0.5f); // 左边中间点
        startLineRect.anchorMin = anchorPoint;
        startLineRect.anchorMax = anchorPoint;
        startLineRect.anchoredPosition = Vector2.zero; // 偏移量设置为(0, 0)

        Transform endLine = Instantiate(setionLine);
        endLine.SetParent(selectSetion, false);
        RectTransform endLineRect = endLine.GetComponent<RectTransform>();
         anchorPoint = new Vector2(1, 0.5f); // 右边中间点
        endLineRect.anchorMin = anchorPoint;
        endLineRect.anchorMax = anchorPoint;
        endLineRect.anchoredPosition = Vector2.zero; // 偏移量设置为(0, 0)

        // Bars come already split in noteListBySetion, so neighbours for Init are looked up within
        // this bar only. The first and last notes get null neighbours.
        for (int i=0;i< noteList.Length;i++)
        {
            NoteItem item = noteList[i];
            Transform noteTransform = null;
            switch (item.length)
            {
                case LengthType._1L:
                    noteTransform = Instantiate(prefab_1);
                    break;
                case LengthType._2L:
                case LengthType._2_3:
                case LengthType._2_F:
                    noteTransform = Instantiate(prefab_2);
                    break;
                case LengthType._4L:
                case LengthType._4_3:
                case LengthType._4_F:
                    noteTransform = Instantiate(prefab_4);
                    break;
                case LengthType._8L:
                case LengthType._8_3:
                case LengthType._8_F:
                    noteTransform = Instantiate(prefab_8);
                    break;
                case LengthType._16L:
                case LengthType._16_3:
                case LengthType._16_F:
                    noteTransform = Instantiate(prefab_16);
                    break;
                case LengthType._32L:
                    noteTransform = Instantiate(prefab_32);
                    break;
            }

            noteTransform.SetParent(selectSetion,false);

            BaseNote noteBase = noteTransform.GetComponent<BaseNote>();

            NoteItem nextItem = null;
            if(i+1 < noteList.Length)
            {
                nextItem = noteList[i+1];
            }
            NoteItem preItem = null;
            if(i-1>=0)
            {
                preItem = noteList[i-1];
            }

            int groupTicks = 480;

            if(CurData.numerator==6 && CurData.denominator==8)
            {
                groupTicks = 720;
            }

            //计算位置
            float posX = (float)item.setionPos/CurData.setionLengt*onceSetionRectWidth;
            // The note's x is its position within the bar as a fraction of the bar length, times
            // the section width. For example, setionPos 960 of setionLengt 1920 in a 1024 px
            // section gives 512. Casting first keeps the division fractional.
            RectTransform noteRect = noteTransform.GetComponent<RectTransform>();
            Vector2 notePos = noteRect.anchoredPosition;
            notePos.x = posX;
            noteRect.anchoredPosition = notePos;

            noteBase.Init(item, preItem, nextItem, preBase, groupTicks);
            preBase = noteBase;

            // Rests get no hit block. While a tie is open, later notes join the tie's block, so
            // all the tied notes are hit once.
            if(!item.isRest)
            {
                if(tieStartNote==null)
                {
                    currentHit = new HitBlock();
                    allHits.Add(currentHit);
                    willHits.Add(currentHit);
                    currentHit.baseData = item;
                }

                currentHit.uiElements.Add(noteBase);
            }


            // Ties and triplets are tracked separately within this bar. An End with no open Start
            // is ignored.
            if(item.connectLine == ConnectLine.Start)
            {
                if(item.connectLineType == ConnectLineType.NoteConnect)
                {
                    tieStartNote = noteBase;
                }
                else 
                {
                    tripletStartNote = noteBase;
                }
            }
            else if(item.connectLine == ConnectLine.End)
            {
                if(item.connectLineType == ConnectLineType.NoteConnect)
                {
                    if(tieStartNote!=null)
                    {
                        tieStartNote.FromConnectLine(noteBase);
                        tieStartNote = null;
                    }
                }
                else 
                {
                    if(tripletStartNote!=null)
                    {
                        tripletStartNote.FromConnectLine3(noteBase);
                        tripletStartNote = null;
                    }
                }
            }
            
        }
        
        // Advancing and flipping here makes the next call draw the following bar into the other
        // section.
        currentCreateIndex++;
        s1OrS2 = !s1OrS2;
    }

    void OnDisable()
    {
        // Disabling the component empties both sections and rewinds bar tracking.
        Dispose();
    }

    void Dispose()
    {
        // Returns section and bar state to the values CreateNotation starts from.
        ClearToRectTransform(setion1_content);
        ClearToRectTransform(setion2_content);
        onceSetionTime = 0;
        currentPlayTrackIndex = 0;
        currentCreateIndex = 0;
        onceSetionRectWidth = 0;
        s1OrS2 = true;
    }

    void ClearToRectTransform(RectTransform setionRect)
    {
        // Children are collected before any is destroyed, so the index loop runs over a fixed set.
        int childCount = setionRect.childCount;
        Transform[] childArr = new Transform[childCount];
        for(int i=0;i<childCount;i++)
        {
            childArr[i] =setionRect.GetChild(i);
        }
        for(int i=0;i<childCount;i++)
        {
            Destroy(childArr[i].gameObject);
        }
    }

    public void ClearNotation()
    {
        
        {
            // Section 1 is emptied the same way ClearToRectTransform empties section 2. Hit lists
            // are then dropped and the bounce is reset.
            int childCount = setion1_content.childCount;
            Transform[] childArr = new Transform[childCount];
            for(int i=0;i<childCount;i++)
            {
                childArr[i] = setion1_content.GetChild(i);
            }
            for(int i=0;i<childCount;i++)
            {
                Destroy(childArr[i].gameObject);
            }
        }
        ClearToRectTransform(setion2_content);

        allHits.Clear();
        willHits.Clear();
        beenHits.Clear();
        ResetPos();
    }

    /// <summary>
    /// Update does nothing while this is false.
    /// </summary>
    bool isPlay = false;
    public void Play()
    {
        isPlay = true;
    }

    public void Pause()
    {
        isPlay = false;
    }

    void ShowClickFailed()
    {
        RectTransform failObj = CreateFailed();
        RectTransform selectSetion = null;
        // Even bars play in section 1 and odd bars in section 2, matching the order in which
        // CreateNotation fills them.
        if(currentPlayTrackIndex%2==0)
        {
            selectSetion = setion1_content;
        }
        else
        {
            selectSetion = setion2_content;
        }
        // The mark takes the ball's world x and the section's world y. SetParent keeps that world
        // position, and because the mark is a child of the section it is removed when the section
        // is refilled.
        failObj.position = new Vector3(ball.position.x,selectSetion.position.y,0);
        failObj.SetParent(selectSetion);  
    }

    RectTransform CreateFailed()
    {
        return Instantiate(failedPrefab);
    }
}
