/*
 * Draws a song's notes across four notation lines and scores timed taps against them while a ball
 * follows the music. CreateNotation must run first: it clears the hit lists, rebuilds the
 * failure-mark table, fills the four lines with the first four bars, and derives speed, bar length
 * and tick length from the tempo and time signature. After Play, Update runs each frame. It reads
 * the audio clock and moves the ball. When the ball enters a new line, it refills the line after
 * that one with the next bar. It also grades at most one tap queued by MidiEventOn and marks
 * overdue notes as missed. Every judgement uses the first entry of willHits, and the counts go to
 * ScoreData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotationPlayerPerson : MonoBehaviour
{
    /// <summary>
    /// Pixels the ball moves per second. CreateNotation overwrites the inspector value from BPM and
    /// beat width.
    /// </summary>
    [SerializeField] 
    private float speed = 1;
    [SerializeField]
    private RectTransform[] connectList;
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
    [SerializeField]
    private RectTransform ball;
    [SerializeField]
    private RectTransform ballAnimaNode;
    [SerializeField] 
    private float startX;
    [SerializeField] private RectTransform failedPrefab;
    [SerializeField] private AudioClip failClip;

    /// <summary>
    /// Song time at which the notes' timeline begins. Every judgement and ball position uses
    /// totalTime minus this value.
    /// </summary>
    float startOffset = 0;
    /// <summary>
    /// Seconds covered by one line. CreateNotation replaces this value.
    /// </summary>
    float timeLine = 4;
    int loopTimes;
    /// <summary>
    /// Half-widths in seconds of the judgement windows: within ±0.03 s is Perfect, ±0.06 s is Good,
    /// and ±0.15 s is Normal. A tap beyond 0.15 s is an error, and a note left unplayed 0.15 s past
    /// its time is a miss.
    /// </summary>
    float perfectTime = 0.03f;
    float goodTime = 0.06f;
    float normalTime = 0.15f;
    private NoteData noteData;
    /// <summary>
    /// Position in noteData.noteList of the next item to draw. It is shared across generateTracks
    /// calls, so each new line continues where the previous one stopped.
    /// </summary>
    private int currentNoteIndex = 0;
    /// <summary>
    /// Count of lines generated so far, starting at 0 and never wrapping. currentTrackIndex counts
    /// the line the ball is on in the same way.
    /// </summary>
    private int currentLineIndex = 0;
    private int currentTrackIndex = 0;
    private float totalTime = 0;
    private int checkCount = 0;
    /// <summary>
    /// Pixel width of one quarter note. The other beat units scale from it.
    /// </summary>
    private int _4_width = 256;
    private int rollClickCount = 0;
    /// <summary>
    /// Tap events from MidiEventOn. Update takes out one per frame.
    /// </summary>
    System.Collections.Queue messageQueue = new Queue();
    /// <summary>
    /// allHits keeps every hit block created, willHits holds those still awaiting judgement in note
    /// order, and beenHits holds those already judged.
    /// </summary>
    List<HitBlock> allHits = new List<HitBlock>();
    List<HitBlock> willHits = new List<HitBlock>();
    List<HitBlock> beenHits = new List<HitBlock>();
    /// <summary>
    /// Failure marks grouped per line and keyed by the line's entry in connectList, so they can be
    /// destroyed when that line is regenerated.
    /// </summary>
    private Dictionary<RectTransform, List<RectTransform>> failMarks;
    
    private AudioSource failSource;
    private int totalHits;
    private float BPM;
    /// <summary>
    /// Seconds per tick, at 480 ticks per quarter note. It turns a roll's length into a duration.
    /// </summary>
    private float tick2second;

    void Awake()
    {
    }
    //midi事件
    public void MidiEventOn()
    {
        // Only records the event. Grading happens later in Update, against that frame's song time.
        messageQueue.Enqueue(1);
    }

    void SetMoveCursor()
    {
        if(totalTime-startOffset >= (currentTrackIndex+1)*timeLine)
        {
            currentTrackIndex++;
            if(currentLineIndex < currentTrackIndex+1)
            {
                currentLineIndex++;
                generateTracks(connectList[currentLineIndex % 4]);
            }
        }

        if(totalTime>startOffset)
        {
            // Ball x is the time into the current line times speed, minus startX, and y is fixed
            // at 30. Adding the local position of the line's parent puts the ball on that line's
            // row.
            Vector3 pos = new Vector3(((totalTime-startOffset)-currentTrackIndex*timeLine)*speed-startX,30 , 0);
            ball.localPosition=pos+(connectList[(currentTrackIndex%4)].parent.GetComponent<RectTransform>().localPosition);
        }
        else
        {
            // Before the offset is reached, the ball waits at the start of its line. On track 0
            // that is x = -startX.
            Vector3 pos = new Vector3(-currentTrackIndex*timeLine*speed-startX, 30, 0);
            ball.localPosition = pos+(connectList[(currentTrackIndex % 4)].parent.GetComponent<RectTransform>().localPosition);
        }
        
    }
    // Update is called once per frame
    void Update()
    {
        if (!isPlay)
            return;
        
        // Song time is the background audio position plus the MIDI delay. The delay is stored in
        // milliseconds and converted to seconds here.
        totalTime = PridaVia.GameEntry.Audio.BgTime+PridaVia.GameEntry.Data.Cache.MidiDelay/1000f;
        SetMoveCursor();

        // At most one tap is graded per frame. Any extra taps stay queued for later frames.
        if(messageQueue!=null && messageQueue.Count>0)
        {
            messageQueue.Dequeue();
            OnClickCheckHit();
        }
        Vector2 pos = ballAnimaNode.anchoredPosition;
        // Elapsed seconds times BPM/60 gives beats, so the ball makes one bounce per beat and
        // rises by up to 100 units.
        pos.y = GetEase((totalTime-startOffset)*(BPM/60))*100;
        ballAnimaNode.anchoredPosition = pos;

        // Only the first pending block is checked, so at most one miss is recorded per frame.
        if (willHits!=null && willHits.Count>0)
        {
             HitBlock blockHit = willHits[0];
            if(!blockHit.baseData.isRoll)
            {
                // A plain note counts as missed once the song is more than normalTime (0.15 s)
                // past the note's time.
                if(totalTime-startOffset > blockHit.baseData.time + normalTime)
                {
                    BeHit(false);
                    ScoreData.MissCount++;
                }
            }
            else
            {
                // A roll stays open for the integer value of its LengthType, read as ticks. For
                // example, a value of 480 at 4/4 and 120 BPM gives 480 × 0.00104 ≈ 0.5 s.
                float holdInterval = (int)blockHit.baseData.length*tick2second;
                if (totalTime-startOffset > blockHit.baseData.time + holdInterval)
                {
                    BeHit(false);
                    ScoreData.MissCount++;
                }               
            }

            if(checkCount++ >=10)
            {
                checkCount = 0;
            }
        }

        
    }

    void ResetPos()
    {
        Vector2 pos = ballAnimaNode.anchoredPosition;
        pos.y = 0;
        ballAnimaNode.anchoredPosition = pos;
    }

    public static float GetEase(float v)
    {
        // Maps beats to a height between 0 and 1 on a sine that repeats every beat. The +0.75
        // phase puts the low point on each whole beat: v = 0 gives sin(1.5π) = −1, so 0, and v =
        // 0.5 gives sin(2.5π) = 1, so 1.
        v+=0.75f;
        v = v * Mathf.PI * 2;
        v = Mathf.Sin(v);
        v = v * 0.5f + 0.5f;
        return v;
    }

    void BeHit(bool success)
    {
        // Judges the first pending block as hit or missed and moves it from willHits to beenHits.
        // The roll tap count resets even when nothing was pending, so every roll starts counting
        // from zero.
        if (willHits != null && willHits.Count > 0)
        {
            HitBlock blockHit = willHits[0];
            blockHit.Hit(success);
            willHits.Remove(blockHit);
            beenHits.Add(blockHit);
        }

        rollClickCount = 0;

    }

    //点击判断是否成功打击到音符
    void OnClickCheckHit()
    {
        // Grades one tap against the earliest pending block.
        if (willHits!=null && willHits.Count>0)
        {
            HitBlock blockHit = willHits[0];
            if(!blockHit.baseData.isRoll)
            {
                // Signed offset of the tap from the note, where a negative value means early. An
                // offset of 0.045 s fails the Perfect test (0.03) but passes Good (0.06).
                float off = (totalTime - startOffset) - blockHit.baseData.time;
                // A tap outside ±normalTime is an error. The note stays pending, so it can still
                // be hit, or be missed later.
                if(off<-normalTime || off>normalTime)
                {
                    ScoreData.ErrorCount++;
                    ShowClickFailed();
                    return;
                }

                if(off>-perfectTime && off<perfectTime)
                {
                    ScoreData.PerfectCount++;
                }
                else if(off>-goodTime && off<goodTime)
                {
                    ScoreData.GoodCount++;
                }
                else
                {
                    ScoreData.NormalCount++;
                }
                BeHit(true);
            }
            else 
            {
                // Roll taps count inside a window that runs from normalTime before the roll's time
                // to the end of its length.
                float holdInterval =  (int)blockHit.baseData.length*tick2second;
                float clickTime = (totalTime - startOffset);
                float rollStart = blockHit.baseData.time - normalTime;
                float rollEnd = blockHit.baseData.time + holdInterval;
                if(clickTime >= rollStart && clickTime <=rollEnd)
                {
                    rollClickCount++;
                }
                
                // Only _4L rolls (8 taps) and _8L rolls (4 taps) can finish early as Perfect.
                // Other rolls stay pending until Update marks them missed.
                if(blockHit.baseData.length==LengthType._4L)
                {
                    if(rollClickCount >= 8)
                    {
                        ScoreData.PerfectCount++;
                        BeHit(true);
                        return;
                    }
                }
                else if(blockHit.baseData.length==LengthType._8L)
                {
                    if(rollClickCount >= 4)
                    {
                        ScoreData.PerfectCount++;
                        BeHit(true);
                        return;
                    }
                }
               

                // A roll tap outside the window places a failure mark.
                if(clickTime < rollStart || clickTime > rollEnd)
                {
                    ShowClickFailed();
                }

                
            }
        }
        else 
        {
            // A tap with no pending block counts as an error but shows no mark.
            ScoreData.ErrorCount++;
        }

    }

    void ShowClickFailed()
    {
        RectTransform failObj = CreateFailed();

        // Uses the line the ball is on, chosen by the same index % 4 as in SetMoveCursor.
        RectTransform line = connectList[(currentTrackIndex%4)];

        List<RectTransform> lineMarks = null;
        // Places the mark at the ball's x on the current line's parent, at the line's y. It is
        // recorded so the mark is destroyed when that line is regenerated. If the line isn't a key
        // in failMarks, the mark stays unparented.
        if(failMarks.TryGetValue(line,out lineMarks))
        {
             failObj.position = new Vector3(ball.position.x,0,0);
             failObj.SetParent(line.parent);
             failObj.localPosition = new Vector3(failObj.localPosition.x,line.localPosition.y,0);
             lineMarks.Add(failObj);

        }

        if(failSource!=null && failSource.clip!=null)
            failSource.time = 0;

        
    }

    void DestroyFailed(RectTransform obj)
    {
        Destroy(obj.gameObject);
    }

    RectTransform CreateFailed()
    {
        return Instantiate(failedPrefab);
    }

    /// <summary>
    /// Number of non-rest notes, counted in CreateNotation.
    /// </summary>
    public int TotalHits { get { return this.totalHits; } }

    /// <summary>
    /// The score holder the grades count into.
    /// </summary>
    protected virtual PridaVia.ScoreData ScoreData
    {
        // Read from the cache on every access, so grades go to whichever holder is current at that
        // moment. Because the property is virtual, a derived class can return another holder.
        get { return PridaVia.GameEntry.Data.Cache.CurrentPersonData; }
    }


    //初始化音轨数据
    void generateTracks(Transform connectNote)
    {
        // 检查 connectNote 是否已经存在子节点
        if (connectNote != null)
        {
            // 获取子节点数目
            int childCount = connectNote.childCount;
            // Children are collected before any is destroyed, so the index loop runs over a fixed
            // set.
            Transform[] childArr = new Transform[childCount];
            // 遍历所有子节点并删除它们
            for (int i = 0; i < childCount; i++)
            {
                childArr[i] = connectNote.GetChild(i);
            }
            for (int i = 0; i < childCount; i++)
                Destroy(childArr[i].gameObject);

            List<RectTransform> lineMarks = null;
            // The cast holds because connectList entries are RectTransforms. Marks recorded for
            // this line are destroyed because they belong to the bar being replaced.
            if(failMarks.TryGetValue((RectTransform)connectNote, out lineMarks))
            {
                for(int i=0;i<lineMarks.Count;i++)
                {
                    DestroyFailed(lineMarks[i]);
                }
                lineMarks.Clear();
            }
            
        }

        NoteItem[] noteList = noteData.noteList;
        BaseNote preBase = null;
        HitBlock currentHit = new HitBlock();
        currentHit.parent = connectNote;
        BaseNote tieStartNote = null;
        BaseNote tripletStartNote = null;
        // Draws items from currentNoteIndex onward until it reaches a null entry, which marks the
        // end of a bar.
        while (currentNoteIndex < noteList.Length)
        {
            // The null entry becomes a section line and is consumed, so each call draws one bar
            // and the next call starts at the following bar. If the list ends without a null
            // entry, no section line is drawn.
            if(noteList[currentNoteIndex]==null)
            {
                Transform line = Instantiate(setionLine);
                line.SetParent(connectNote,false);
                currentNoteIndex++;
                return;
            }
            NoteItem item = noteList[currentNoteIndex];
            Transform noteTransform =null;
            // Triplet (_3) and _F variants share the prefab of their base length. A length not
            // listed leaves noteTransform null and fails at SetParent.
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

            noteTransform.SetParent(connectNote,false);

            BaseNote noteBase = noteTransform.GetComponent<BaseNote>();

            // Neighbours are taken from the whole list, so at a bar edge one of them is the null
            // bar marker.
            NoteItem nextItem = null;
            if(currentNoteIndex+1 < noteList.Length)
            {
                nextItem = noteList[currentNoteIndex+1];
            }
            NoteItem preItem = null;
            if(currentNoteIndex-1>=0)
            {
                preItem = noteList[currentNoteIndex-1];
            }

            // Group size in ticks passed to each note: 480, or 720 in 6/8 time.
            int groupTicks = 480;

            if(noteData.numerator==6 && noteData.denominator==8)
            {
                groupTicks = 720;
            }



            noteBase.Init(item, preItem, nextItem, preBase, groupTicks);

            preBase = noteBase;

            // Rests get a symbol but no hit block. While a tie is open, later notes join the tie's
            // block instead of starting a new one, so all the tied notes are hit once.
            if(!item.isRest)
            {
                if(tieStartNote==null)
                {
                    currentHit = new HitBlock();
                    currentHit.parent = connectNote;
                    allHits.Add(currentHit);
                    willHits.Add(currentHit);
                    currentHit.baseData = item;
                }

                currentHit.uiElements.Add(noteBase);
            }


            // Ties and triplet brackets are tracked separately. An End links the symbols from its
            // open Start, and an End with no open Start is ignored.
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

            currentNoteIndex++;
        }
        
    }


    public void CreateNotation(NoteData data)
    {
        // A null song leaves the current notation unchanged.
        if (data == null)
            return;

        allHits.Clear();
        willHits.Clear();
        beenHits.Clear();
        messageQueue.Clear();

        noteData = data;
        currentNoteIndex = 0;
        currentTrackIndex = 0;

        // Marks from an earlier song are destroyed before the table is rebuilt with an empty list
        // for each line.
        if(failMarks!=null)
        {
            foreach(var pair in failMarks)
            {
                List<RectTransform> lineMarks = pair.Value;
                if(lineMarks!=null)
                {
                     for(int i=0;i<lineMarks.Count;i++)
                    {
                        DestroyFailed(lineMarks[i]);
                    }
                    lineMarks.Clear();
                }
            }
        }
        failMarks = new  Dictionary<RectTransform, List<RectTransform>>();
        for(int i=0;i<connectList.Length;i++)
        {
            failMarks[connectList[i]] = new List<RectTransform>();
        }


        generateTracks(connectList[0]);
        generateTracks(connectList[1]);
        generateTracks(connectList[2]);
        generateTracks(connectList[3]);
        currentLineIndex = 3;

        BPM = data.bpm;
        int width = 0;
        // Beat width and tick length follow the beat unit. At 4/4 and 120 BPM, a beat is 256 px
        // and a tick is 60/120/480 ≈ 0.00104 s. A denominator not listed leaves width at 0, so
        // speed becomes 0.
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
        // Seconds per line (one bar of numerator beats, a beat being the denominator's unit that
        // BPM counts). With 4/4 at 120 BPM: 0.5 × 4 = 2 s; with 6/8: 0.5 × 6 = 3 s.
        timeLine = (60/data.bpm)*data.numerator;

        startOffset = data.offset;
        totalTime = 0;
        SetMoveCursor();
        ResetPos();
        totalHits=0;
        // Counts notes rather than hit blocks, so each note in a tie adds one.
        for(int i=0;i<noteData.noteList.Length;i++)
        {
            if(noteData.noteList[i]!=null && !noteData.noteList[i].isRest)
            {
                totalHits++;
            }
        }
    }

    public void ClearNotation()
    {
        // Removes every symbol from the lines and forgets all hit blocks. Note, line and track
        // indices keep their values until the next CreateNotation.
        for (int j = 0; j < connectList.Length; j++)
        {
            int childCount1 = connectList[j].childCount;
            Transform[] childArr = new Transform[childCount1];
            for(int i=0;i<childCount1;i++)
            {
                childArr[i] =connectList[j].GetChild(i);
            }
            for(int i=0;i<childCount1;i++)
            {
                Destroy(childArr[i].gameObject);
            }
        }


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

}
