/*
 * Drives a looping rhythm exercise in Unity: two section panels alternate as the chart scrolls, a
 * ball sweeps across them, and player clicks are judged against the notes drawn there.
 * CreateNotation resets state, derives pixel and time scales from the meter and BPM, and builds
 * the first two sections. Each frame, Update rebuilds totalTime from the audio clock and loop
 * count, handles one queued click, moves the ball, builds the next section when due, and closes
 * overdue hits. Hits sit in willHits in creation order and only the front entry is ever judged;
 * BeHit moves it to beenHits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotationPlayerEndurance : MonoBehaviour
{
    [SerializeField] private UnityEngine.RectTransform root;
    [SerializeField] private UnityEngine.RectTransform setion1_content;
    [SerializeField] private UnityEngine.RectTransform setion2_content;
    /// <summary>
    /// One prefab per drawn note length; CreateNextSetionNote picks among them by the note's
    /// LengthType.
    /// </summary>
    [SerializeField] private Transform prefab_1;
    [SerializeField] private Transform prefab_2;
    [SerializeField] private Transform prefab_4;
    [SerializeField] private Transform prefab_8;
    [SerializeField] private Transform prefab_16;
    [SerializeField] private Transform prefab_32;
    [SerializeField] private Transform setionLine;
    [SerializeField] private UnityEngine.RectTransform ballAnimaNode;
    [SerializeField] private float startX;
    /// <summary>
    /// Replaced in CreateNotation by pixels per second, so the ball covers one section in one
    /// section's time.
    /// </summary>
    [SerializeField] private float speed = 1f;
    [SerializeField] private UnityEngine.RectTransform ball;
    [SerializeField] private RectTransform failedPrefab;

    /// <summary>
    /// Chart start in seconds on the totalTime scale; all note times are compared against totalTime
    /// minus this value.
    /// </summary>
    private float startOffset;
    /// <summary>
    /// Judgement windows in seconds around a note's time: within 0.03 is perfect, within 0.06 is
    /// good, and up to 0.15 is normal.
    /// </summary>
    private float perfectTime = 0.03f;
    private float goodTime = 0.06f;
    private float normalTime = 0.15f;
    /// <summary>
    /// Pixels per quarter note; other beat units scale from it in CreateNotation.
    /// </summary>
    private int _4_width = 256;
    private float onceSetionTime;
    private float totalTime;
    private float lastFrameBgTime;
    private float BPM;
    private float tick2second;
    /// <summary>
    /// Each entry is one click from MidiEventOn; Update consumes one per frame, so clicks arriving
    /// together are judged on successive frames at those frames' times.
    /// </summary>
    Queue messageQueue = new Queue();
	bool loop = true;
	/// <summary>
	/// willHits is ordered by creation, and its front is the only hit that clicks and timeouts act
	/// on.
	/// </summary>
	List<HitBlock> allHits = new List<HitBlock>();
	List<HitBlock> willHits = new List<HitBlock>();
	List<HitBlock> beenHits = new List<HitBlock>();

	/// <summary>
	/// Counts audio wraps; each HitBlock stores the loop it was built for so its time can be
	/// shifted by loop * audio length.
	/// </summary>
	int loopTimes;
	/// <summary>
	/// The loop that the sections being built belong to; it runs ahead of loopTimes near the wrap.
	/// </summary>
	int createLoopTimes;

	public void MidiEventOn()
	{
		messageQueue.Enqueue(1);
	}

	public int CurrentLoop() { return loopTimes; }

	public void NextLoop()
	{
		// Every hit of the finished loop still pending when the track wraps is closed as
		// unsuccessful before loopTimes grows; the next loop's first hits are already listed.
		while (willHits != null && willHits.Count > 0 && willHits[0].loop <= loopTimes)
		{
			BeHit(false);
		}
		loopTimes++;
		Debug.Log("next loop");
	}

    private void Update()
    {
		if (!isPlay) return;

		// The background clock going backwards means the audio restarted, so pending hits of the
		// old loop are closed first.
		if (PridaVia.GameEntry.Audio.BgTime < lastFrameBgTime)
		{
			NextLoop();
		}
		lastFrameBgTime = PridaVia.GameEntry.Audio.BgTime;

        // Continuous time across loops, plus MidiDelay converted from milliseconds to seconds.
        totalTime = loopTimes * PridaVia.GameEntry.Audio.Length
            + PridaVia.GameEntry.Audio.BgTime + PridaVia.GameEntry.Data.Cache.MidiDelay / 1000f;
        
        // The click is judged before CheckHit below, so a click on a note's last frame still
        // counts before the timeout closes it.
        if (messageQueue != null && messageQueue.Count > 0)
        {
            messageQueue.Dequeue();
            OnClickCheckHit();
        }

        //ball
        var ballPos = ballAnimaNode.anchoredPosition;
        // The argument is beats elapsed; GetEase returns 0 on every whole beat, so the ball
        // touches down on each beat and peaks at 100 halfway, e.g. 0.25 s at 120 BPM is 0.5 beats,
        // giving y = 100.
        ballPos.y = GetEase((totalTime - startOffset) * (BPM / 60)) * 100f;
        ballAnimaNode.anchoredPosition = ballPos;

        CheckAndUpdateNote();

        SetBallPosX();

        CheckHit();
    }

    /// <summary>
    /// Closes the front hit as a miss once it can no longer be hit, adding to MissCount.
    /// </summary>
    private void CheckHit()
    {
        if (willHits != null && willHits.Count > 0)
        {
            var hitblock = willHits[0];
			if (hitblock.baseData.isRoll)
			{
                // The roll's duration uses the integer value of its LengthType as a tick count.
                float rollTime = (int)hitblock.baseData.length * tick2second;
				// A roll stays open until its full duration has passed, while a plain note times
				// out normalTime after its time.
				if (totalTime - startOffset > hitblock.baseData.time + rollTime + hitblock.loop * PridaVia.GameEntry.Audio.Length)
				{
                    BeHit(false);
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.MissCount++;
                }
            }
            else if (totalTime - startOffset > hitblock.baseData.time + normalTime+ hitblock.loop * PridaVia.GameEntry.Audio.Length)
            {
                BeHit(false);
                PridaVia.GameEntry.Data.Cache.CurrentPkData.MissCount++;
            }
        }
    }

    /// <summary>
    /// The ball sweeps from -width to +width across both panels and wraps. For 4/4 at 120 BPM:
    /// width 1024 and speed 512 px/s, so at 3 s the offset is 1536 and x = 512, inside the second
    /// panel.
    /// </summary>
    private void SetBallPosX()
    {
        var ballPos = ball.anchoredPosition;
        float time = totalTime - startOffset;
        if (time < 0)
        {
            time = 0;
        }
        float offset = time * speed;
        offset = offset % (onceSetionRectWidth * 2);
        ballPos.x = -onceSetionRectWidth + offset;
        ball.anchoredPosition = ballPos;
    }

    /// <summary>
    /// currentPlayTrackIndex counts sections the ball has entered and its parity picks the panel;
    /// currentCreateIndex is the next section in the chart; currentCreateIndexCount counts sections
    /// built overall.
    /// </summary>
    int currentPlayTrackIndex;
    int currentCreateIndex;
    int currentCreateIndexCount;

    private void CheckAndUpdateNote()
    {
        // At most one section boundary is crossed per frame.
        if ((totalTime - startOffset) >= (currentPlayTrackIndex + 1) * onceSetionTime)
        {
            currentPlayTrackIndex++;
        }

        // After the two initial builds the count is 2, so the third section is built 1.5 sections
        // in, halfway through the second panel, into the first panel the ball has already left.
        if ((totalTime - startOffset) >= ((currentCreateIndexCount - 0.5f) * onceSetionTime))
        {
            CreateNextSetionNote();
            currentCreateIndexCount++;
        }
    }

    private void ResetPos()
    {
        var ballPos = ballAnimaNode.anchoredPosition;
        ballPos.y = 0;
        ballAnimaNode.anchoredPosition = ballPos;
    }

    /// <summary>
    /// Maps beats to a 0..1 height: v = 0 gives sin(1.5π) = -1, so 0; v = 0.5 gives sin(2.5π) = 1,
    /// so 1.
    /// </summary>
    public static float GetEase(float v)
    {
        v += 0.75f;
        v = v * Mathf.PI * 2;
        v = Mathf.Sin(v);
        v = v * 0.5f + 0.5f;
        return v;
    }


    int rollClickCount;

    /// <summary>
    /// Marks the front pending hit as hit or missed and moves it to beenHits; the roll click
    /// counter is reset even when nothing is pending.
    /// </summary>
    private void BeHit(bool success)
    {
        if (willHits!=null && willHits.Count>0)
        {
            var hitblock = willHits[0];
            hitblock.Hit(success);
            willHits.Remove(hitblock);
            beenHits.Add(hitblock);
        }
        rollClickCount = 0;
        
    }

    /// <summary>
    /// Judges one click against the front pending hit, updating the counters on CurrentPkData.
    /// </summary>
    private void OnClickCheckHit()
    {
        if (willHits != null && willHits.Count > 0)
        {
            var hitblock = willHits[0];
            if (hitblock.baseData.isRoll)
            {
				float rollTime = (int)hitblock.baseData.length * tick2second;
				// Converts to time within the hit's own loop so it compares with the chart's
				// baseData.time.
				float currentTime = totalTime - startOffset - hitblock.loop * PridaVia.GameEntry.Audio.Length;
                float startTime = hitblock.baseData.time - normalTime;
                float endTime = hitblock.baseData.time + rollTime;
                // A roll accepts clicks from normalTime before its start to the end of its
                // duration.
                if (currentTime >= startTime && currentTime <= endTime)
                {
                    rollClickCount++;
                }
                
                // A quarter-note roll needs 8 clicks and an eighth-note roll needs 4. A click
                // outside the roll's window draws a failed marker.
                if ((hitblock.baseData.length == LengthType._4L && rollClickCount >= 8) ||
                     (hitblock.baseData.length == LengthType._8L && rollClickCount >= 4)
                    )
                {
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.PerfectCount++;
                    BeHit(true);
                }
                else if (currentTime < startTime || currentTime > endTime)
                {
                    ShowClickFailed();
                }
            } 
            else
            {
                // Signed error in seconds: negative is early, positive is late.
                float dif = totalTime - startOffset - hitblock.loop * PridaVia.GameEntry.Audio.Length - hitblock.baseData.time;
                // A click more than 0.15 s off counts as an error and leaves the note pending, so
                // it can still be hit or later time out.
                if (dif < -normalTime || dif > normalTime)
                {
                    PridaVia.GameEntry.Data.Cache.CurrentPkData.ErrorCount++;
                    ShowClickFailed();
                    return;
                } else
                {
                    // Bounds are strict, so dif = 0.03 is good rather than perfect; dif = 0.04 is
                    // good and dif = 0.1 is normal.
                    if (dif > -perfectTime && dif < perfectTime)
                    {
                        PridaVia.GameEntry.Data.Cache.CurrentPkData.PerfectCount++;
                    }
                    else if (dif > -goodTime && dif < goodTime)
                    {
                        PridaVia.GameEntry.Data.Cache.CurrentPkData.GoodCount++;
                    }
                    else
                    {
                        PridaVia.GameEntry.Data.Cache.CurrentPkData.NormalCount++;
                    }
                    BeHit(true);
                }
            }
        }
        else
        {
            // A click with nothing pending is an error but shows no failed marker.
            PridaVia.GameEntry.Data.Cache.CurrentPkData.ErrorCount++;
        }
    }

    int totalHits;
    /// <summary>
    /// Number of hits listed when CreateNotation finished, covering only the two sections built
    /// there.
    /// </summary>
    public int TotalHits { get { return totalHits; } }

    /// <summary>
    /// Read by CreateNextSetionNote when the chart runs out: true wraps to the first section, false
    /// stops building.
    /// </summary>
    public void SetLoop(bool value)
    {
        loop = value;
    }

    /// <summary>
    /// 创建谱面
    /// </summary>
    /// <param name="data"></param>
    public void CreateNotation(NoteData data)
    {
        if (data == null)
        {
            return;
        }
        // Resets every counter and list so a new chart starts at loop 0 with nothing pending.
        CurData = data;
        loopTimes = 0;
        createLoopTimes = 0;
		lastFrameBgTime = 0;
		allHits.Clear();
		willHits.Clear();
		beenHits.Clear();
        messageQueue.Clear();
		currentCreateIndex = 0;
        currentCreateIndexCount = 0;
        currentPlayTrackIndex = 0;
        s1OrS2 = true;
        BPM = data.bpm;
        int factor = 0;

        // factor is pixels per beat, the beat being one note of the denominator's length. Ticks
        // run at 480 per quarter note, so tick2second is seconds per beat divided by ticks per
        // beat: for 4 at 120 BPM it is 0.5/480 s.
        switch (data.denominator)
        {
            case 1:
                factor = _4_width * 4;
                tick2second = 60 / BPM / 1920;
                break;
            case 2:
                factor = _4_width * 2;
                tick2second = 60 / BPM / 960;
                break;
            case 4:
                factor = _4_width;
                tick2second = 60 / BPM / 480;
                break;
            case 8:
                factor = _4_width / 2;
                tick2second = 60 / BPM / 240;
                break;
            case 16:
                factor = _4_width / 4;
                tick2second = 60 / BPM / 120;
                break;
            case 32:
                factor = _4_width / 8;
                tick2second = 60 / BPM / 60;
                break;

        }
        speed = data.bpm / 60f * factor;

        // A section panel is numerator beats wide, e.g. 4/4 gives 4 * 256 = 1024 px.
        onceSetionRectWidth = data.numerator * factor;
        setion1_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, onceSetionRectWidth);
        setion2_content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, onceSetionRectWidth);
        // Panel one sits left of centre and panel two right, matching the ball's -width to +width
        // sweep.
        setion1_content.anchoredPosition = new Vector2(-onceSetionRectWidth, 0f);
        setion2_content.anchoredPosition= new Vector2(0f, 0f);

        startOffset = data.offset;
        totalTime = 0;
        ResetPos();
        // One section is a bar of numerator beats, a beat being the denominator's unit that BPM
        // counts, so for 4/4 at 120 BPM it is 0.5*4=2 s and for 6/8 at 120 BPM 0.5*6=3 s.
        onceSetionTime = 60f / data.bpm * data.numerator;
        // Builds sections 0 and 1 into panels one and two before play, so the ball always has
        // notes ahead of it.
        CreateNextSetionNote();
        currentCreateIndexCount++;
        CreateNextSetionNote();
        currentCreateIndexCount++;
        SetBallPosX();

        totalHits = willHits.Count;
    }



    /// <summary>
    /// Pixel width of one section panel, set in CreateNotation.
    /// </summary>
    int onceSetionRectWidth;
    NoteData CurData;

    /// <summary>
    /// True when the next section goes into setion1_content; each build or clear flips it.
    /// </summary>
    bool s1OrS2 = true;

    /// <summary>
    /// Fills the next panel with the section at currentCreateIndex: bar lines at both edges, one
    /// note object per item, and a HitBlock per non-rest note or tie group.
    /// </summary>
    private void CreateNextSetionNote()
    {
        if (currentCreateIndex >= CurData.noteListBySetion.Length)
        {
			// Wrapping bumps createLoopTimes so the rebuilt first sections carry the next loop
			// number, even while loopTimes has not yet advanced.
			if (loop)
			{
				currentCreateIndex = 0;
				createLoopTimes++;
			} else
			{
				// Without looping, the panel due next is just emptied and currentCreateIndex stays
				// past the end, so each later call clears the other panel in turn.
				RectTransform finalRect;
				if (s1OrS2)
				{
					finalRect = setion1_content;
				}
				else
				{
					finalRect = setion2_content;
				}
				ClearToRectTransform(finalRect);
				s1OrS2 = !s1OrS2;
                return;
			}
        }
		RectTransform nextSetionRect;
		if (s1OrS2)
        {
			nextSetionRect = setion1_content;
		} else
        {
            nextSetionRect = setion2_content;
        }
		// Unity's Destroy is deferred to the end of the frame, so the old children are still
		// present while the new ones are added.
		ClearToRectTransform(nextSetionRect);
        NoteItem[] sectionData = CurData.noteListBySetion[currentCreateIndex];


		BaseNote lastBaseNote = null;

		var hitBlock = new HitBlock();
		BaseNote tieStartNote = null;
		BaseNote tripletStartNote = null;

		var startLine = Instantiate<Transform>(setionLine);
		startLine.SetParent(nextSetionRect, false);
		var startLineRect = startLine.GetComponent<RectTransform>();
		var leftMiddle = new Vector2(0f, 0.5f);
		startLineRect.anchorMin = leftMiddle; startLineRect.anchorMax = leftMiddle;
		startLineRect.anchoredPosition = Vector2.zero;
		var endLine = Instantiate<Transform>(setionLine);
		endLine.SetParent(nextSetionRect, false);
		var endLineRect = endLine.GetComponent<RectTransform>();
		var rightMiddle = new Vector2(1f, 0.5f);
		endLineRect.anchorMin = rightMiddle; endLineRect.anchorMax = rightMiddle;
		endLineRect.anchoredPosition = Vector2.zero;

		for (int i = 0; i < sectionData.Length; i++)
        {
            NoteItem itemData = sectionData[i];
            Transform item = null;
            switch (itemData.length)
            {
                case LengthType._1L:
                    item = Instantiate<Transform>(prefab_1);
					break;
                case LengthType._2_3:
                case LengthType._2L:
                case LengthType._2_F:
                    item = Instantiate<Transform>(prefab_2);
					break;
                case LengthType._4_3:
                case LengthType._4L:
                case LengthType._4_F:
                    item = Instantiate<Transform>(prefab_4);
					break;
                case LengthType._8_3:
                case LengthType._8L:
                case LengthType._8_F:
                    item = Instantiate<Transform>(prefab_8);
					break;
                case LengthType._16_3:
                case LengthType._16L:
                case LengthType._16_F:
                    item = Instantiate<Transform>(prefab_16);
					break;
                case LengthType._32L:
                    item = Instantiate<Transform>(prefab_32);
					break;
            }
            item.SetParent(nextSetionRect, false);
            BaseNote note = item.GetComponent<BaseNote>();
			NoteItem nextNote = null;
			if (i + 1 < sectionData.Length)
            {
				nextNote = sectionData[i + 1];
            }
			NoteItem lastNote = null;
			if ((i - 1) >= 0)
			{
				lastNote = sectionData[i - 1];
			}

            // Most meters pass 480 as the beam group length; 6/8 passes 720.
            int groupTicks = 480;
			if (CurData.numerator == 6 && CurData.denominator == 8)
            {
                groupTicks = 720;
            }

            // The float cast avoids integer division; e.g. setionPos 960 of setionLengt 1920 in a
            // 1024 px panel gives x = 512.
            float offset = (float)itemData.setionPos / CurData.setionLengt * onceSetionRectWidth;
            var rect = item.GetComponent<RectTransform>();
            var pos = rect.anchoredPosition;
            pos.x = offset;
            rect.anchoredPosition = pos;
            note.Init(itemData, lastNote, nextNote, lastBaseNote, groupTicks);
            lastBaseNote = note;
			if (!itemData.isRest)
            {
				// While a tie is open no new block is made, so every following non-rest note,
				// including the tie's end, joins the block opened by the tie's first note and the
				// tie is judged as one hit.
				if (tieStartNote == null)
				{
					hitBlock = new HitBlock();
					allHits.Add(hitBlock);
					willHits.Add(hitBlock);
                    hitBlock.baseData = itemData;
                    hitBlock.loop = createLoopTimes;
                }
                hitBlock.uiElements.Add(note);
            }



            // Tie and triplet starts are tracked separately; only ties change hit grouping, and
            // both are drawn by linking start to end notes.
            if (itemData.connectLine == ConnectLine.Start)
            {
                if (itemData.connectLineType == ConnectLineType._1)
                {
                    tieStartNote = note;
                }
                else
                {
                    tripletStartNote = note;
                }
            }
            else if (itemData.connectLine == ConnectLine.End)
            {
                if (itemData.connectLineType == ConnectLineType._1)
                {
                    if (tieStartNote != null)
                    {
                        tieStartNote.FromConnectLine(note);
                        tieStartNote = null;
                    }
                }
                else
                {
                    if (tripletStartNote != null)
                    {
                        tripletStartNote.FromConnectLine3(note);
                        tripletStartNote = null;
                    }
                }
            }
        }

        // Advanced only after a full build, and the panel flag flips so the next build uses the
        // other panel.
        currentCreateIndex++;
		s1OrS2 = !s1OrS2;
    }
    private void OnDisable()
    {
        Dispose();
    }

    /// <summary>
    /// Empties both panels and resets the build counters and panel flag; the hit lists and loop
    /// counts are left as they are.
    /// </summary>
    private void Dispose()
    {
        ClearToRectTransform(setion1_content);
        ClearToRectTransform(setion2_content);
        onceSetionTime = 0;
        currentPlayTrackIndex = 0;
        currentCreateIndex = 0;
        currentCreateIndexCount = 0;
        onceSetionRectWidth = 0;
        s1OrS2= true;
    }

    /// <summary>
    /// Children are gathered first and then destroyed, so the loop works on a fixed snapshot of the
    /// panel.
    /// </summary>
    private void ClearToRectTransform(RectTransform setionRect)
    {
        int n = setionRect.childCount;
        Transform[] arr = new Transform[n];
        for (int i = 0; i < n; i++)
        {
            arr[i] = setionRect.GetChild(i);
        }
        for (int i = 0; i < n; i++)
        {
            Destroy(arr[i].gameObject);
        }
    }

    /// <summary>
    /// Empties both panels, drops every hit and lowers the ball, but keeps the section counters.
    /// </summary>
    public void ClearNotation()
    {
        int n = setion1_content.childCount;
        Transform[] arr = new Transform[n];
        for (int i = 0; i < n; i++)
        {
            arr[i] = setion1_content.GetChild(i);
        }
        for (int i = 0; i < n; i++)
        {
            Destroy(arr[i].gameObject);
        }
        ClearToRectTransform(setion2_content);

        allHits.Clear();
        willHits.Clear();
        beenHits.Clear();
        ResetPos();
    }

	bool isPlay;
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
    /// Marks a rejected click at the ball's horizontal position on the panel the ball is crossing,
    /// picked by the parity of currentPlayTrackIndex.
    /// </summary>
    private void ShowClickFailed()
    {
        var failed = CreateFailed();
        RectTransform currentRect = null;
        if (currentPlayTrackIndex % 2 == 0)
        {
            currentRect = setion1_content;
        } else
        {
            currentRect = setion2_content;
        }
        failed.position = new Vector3(ball.position.x, currentRect.position.y, 0);
        // SetParent without a second argument keeps the world position just assigned.
        failed.SetParent(currentRect);
    }

    private RectTransform CreateFailed()
    {
        return Instantiate(failedPrefab);
    }
}
