/*
 * Draws the main note line as a scrolling staff and scores taps against it. CreateNotation
 * instantiates a prefab per note piece and a bar line per null marker, groups the pieces of each
 * tied note into one HitBlock, and sets scroll speed and tick length. Each frame, Update reads the
 * audio clock, scrolls the staff, bobs the ball per beat, judges at most one queued tap, misses
 * the front block once its window passes, and shows bullets ahead of notes. Only the first block
 * of willHits is judged, and BeHit moves it to beenHits.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PridaVia;

/// <summary>
/// One hittable note: baseData is its first piece, and uiElements holds every drawn piece of that
/// note, tied pieces included.
/// </summary>
internal class HitBlock
{
	public NoteItem baseData;
	/// <summary>The loop of the chart the block belongs to, where the chart loops</summary>
	public int loop;
	public List<BaseNote> uiElements = new List<BaseNote>();
	public Transform parent;

    /// <summary>
    /// A miss also hides the bullets. Every piece is tinted green on success and red on a miss.
    /// </summary>
    public void Hit(bool success)
    {
        for (int i = 0; i < uiElements.Count; i++)
        {
			if (!success)
			{
				uiElements[i].HideBullet();
			}
            uiElements[i].SetColor(success ? Color.green : Color.red);
        }
    }
}

public class NotationPlayer : MonoBehaviour
{
    [SerializeField]
    private RectTransform root;
    [SerializeField]
    private RectTransform connect;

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
    private RectTransform ballAnimaNode;

    [SerializeField]
    private float speed = 1f;

    [SerializeField]
    private float startX = 0;

    [SerializeField]
    private RectTransform ball;

	[SerializeField]
	private RectTransform failedPrefab;

	[SerializeField]
	private AudioClip failClip;

	private List<RectTransform> failMarks = new List<RectTransform>();
	[SerializeField]
	private RectTransform faildRect;

    private int _4_width = 256;
    private float startOffset = 0;
	[SerializeField]
	private NotationPlayerEndurance PlayerEndurance;
	private Queue messageQueue = new Queue();

	/// <summary>
	/// Scroll progress as a fraction of connect's width: 0 at startX and 1 when moved left by the
	/// full width. The setter clamps the value to 0..1.
	/// </summary>
	private float Value
	{
		get
		{
			return (connect.localPosition.x * -1f + startX) / connect.rect.width;
		}
		set
		{
			var posx = Mathf.Clamp(value, 0, 1) * (connect.rect.width * -1f) + startX;
			var pos = new Vector2(posx, connect.localPosition.y);
			connect.localPosition = pos;
		}
	}

	/// <summary>
	/// Distance scrolled left from startX. Setting it moves connect and faildRect together, so fail
	/// marks stay aligned with the notes.
	/// </summary>
	private float moveX
	{
		get
		{
			return startX - connect.localPosition.x;
		}
		set
		{
			var posx = startX - value;
			var pos = new Vector3(posx, connect.localPosition.y);
			connect.localPosition = pos;
			faildRect.localPosition = pos;
		}
	}
	/// <summary>
	/// Each tap is queued and Update judges one per frame, so several taps in one frame are judged
	/// on the following frames.
	/// </summary>
	public void MidiEventOn()
    {
        messageQueue.Enqueue(1);

        if (PlayerEndurance != null)
        {
            PlayerEndurance.MidiEventOn();
        }
    }

    private List<HitBlock> allHits = new List<HitBlock>();
    private List<HitBlock> willHits = new List<HitBlock>();
    private List<HitBlock> beenHits = new List<HitBlock>();

    private float totalTime;

	/// <summary>
	/// Position grows linearly with chart time after the start offset: at speed 512 and 2 past the
	/// offset, moveX is 1024.
	/// </summary>
	private void SetMoveX()
	{
		moveX = (totalTime - startOffset) * speed;
	}

	int checkCount = 0;

    int showBulletIndex = 0;

	int rollClickCount = 0;

	private void Update()
	{
        // The chart clock is the audio time plus MidiDelay scaled by 1/1000. All timing below
        // subtracts startOffset from it.
        totalTime = PridaVia.GameEntry.Audio.BgTime + PridaVia.GameEntry.Data.Cache.MidiDelay / 1000f;
        SetMoveX();

        if (messageQueue != null && messageQueue.Count > 0)
        {
            messageQueue.Dequeue();
            OnClickCheckHit();

			if (AlienGameManager.Instance)
			{				
				AlienGameManager.Instance.OnBeatFrame();
			}
		}
        var pos = ballAnimaNode.anchoredPosition;
        // Beats elapsed are time times BPM/60. GetEase turns each beat into one 0..1 bob, scaled
        // to 100 units.
        pos.y = GetEase((totalTime - startOffset) * (BPM / 60f)) * 100;
        ballAnimaNode.anchoredPosition = pos;

        if (willHits != null && willHits.Count > 0)
        {
            var block = willHits[0];

            // Only the front block can be missed in a frame. A roll is missed once its whole
            // length has passed, and other notes once NormalTime has passed their time.
            if (AlienGameManager.Instance)//检查节奏流失
            {
				if (block.baseData.isRoll)
				{
					float rollTimeLen = (int)block.baseData.length * tick2second;

					if (totalTime - startOffset > block.baseData.time + rollTimeLen)
					{
						BeHit(false);
						AlienGameManager.Instance.MissCount++;

						if (AlienGameManager.Instance.AlienPlayer)
						{
							AlienGameManager.Instance.AlienPlayer.AnimHurt();
						}
					}
				}
				else
				{
					if (totalTime - startOffset > block.baseData.time + AlienGameManager.Instance.NormalTime)
					{
						BeHit(false);
						AlienGameManager.Instance.MissCount++;

						if (AlienGameManager.Instance.AlienPlayer)
						{
							AlienGameManager.Instance.AlienPlayer.AnimHurt();
						}

					}
				}
			}
        
            checkCount++;
            // Bullets are checked every 11th frame. The scan starts at showBulletIndex and stops
            // at the first block more than 258/BPM ahead, so the lead shrinks as BPM rises.
            if (checkCount > 10)
            {
                checkCount = 0;

                for (int i = showBulletIndex; i < willHits.Count; i++)
                {
                    if (totalTime - startOffset > willHits[i].baseData.time - 258.0 / BPM)
                    {
                        for (int j = 0; j < willHits[i].uiElements.Count; j++)
                        {
                            if (willHits[i].uiElements[j].IsShowBullet() && !willHits[i].uiElements[j].HasShowedBullet())
                            {
                                willHits[i].uiElements[j].ShowBullet();
                            }
                        }

                        showBulletIndex = i;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }

    private void ResetPos()
    {
        var pos = ballAnimaNode.anchoredPosition;
        pos.y = 0;
        ballAnimaNode.anchoredPosition = pos;
    }

    /// <summary>
    /// One sine cycle per unit of v, shifted so whole numbers give 0 and halves give 1. For v = 0,
    /// sin(1.5π) = −1 maps to 0; for v = 0.5, sin(2.5π) = 1 maps to 1.
    /// </summary>
    public static float GetEase(float v)
    {
        v += 0.75f;
        v *= Mathf.PI * 2;
        v = Mathf.Sin(v);
        v = v * 0.5f + 0.5f;
        return v;
    }

    private void BeHit(bool success)
    {
        if (willHits != null && willHits.Count > 0)
        {
            var block = willHits[0];
            block.Hit(success);
            willHits.Remove(block);
            beenHits.Add(block);

			// willHits has shifted left by one, so the bullet scan index moves back with it.
			showBulletIndex--;
			if (showBulletIndex < 0)
			{
				showBulletIndex = 0;
			}
		}

		// The roll tap count restarts for the next block after a hit or a miss.
		rollClickCount = 0;
	}

	private IEnumerator ShowExplode(Transform parent, Vector3 pos)
	{
		if (parent == null || pos == Vector3.zero)
		{
			GameEntry.LogError("explore info is null");
			yield return null;
		}

		// The explosion is created when the asset load callback runs. It goes under the bullet's
		// parent at the bullet's local position.
		GameEntry.Resource.LoadAsset<GameObject>(ResourceCategory.GamePrefab, "Animator/Prefab/expo", (go) => 
		{
			if (go == null)
			{
				GameEntry.LogError("note Animator/Prefab/expo 不存在");
				return;
			}

			var explode = GameObject.Instantiate(go);
			explode.transform.SetParent(parent);
			explode.transform.localRotation = Quaternion.identity;
			explode.transform.localPosition = pos;
			return;
		});

		yield return null;
	}

    private void OnClickCheckHit()
    {
        if (willHits != null && willHits.Count > 0)
        {
            var block = willHits[0];

            // Rolls count taps inside [time − NormalTime, time + roll length]. A quarter needs 8
            // taps and an eighth needs 4. A tap outside that window shows a fail mark but does not
            // count as an error.
            if (block.baseData.isRoll)
            {
				float rollTimeLen = (int)block.baseData.length * tick2second;

				float startTime = totalTime - startOffset;

				float min = (block.baseData.time - AlienGameManager.Instance.NormalTime);
				float max = (block.baseData.time + rollTimeLen);

				if (startTime >= min && startTime <= max)
				{
					rollClickCount++;
				}

				if ((block.baseData.length == LengthType._4L && rollClickCount >= 8) || (block.baseData.length == LengthType._8L && rollClickCount >= 4))
				{
					AlienGameManager.Instance.PerfectCount++;

					for (int i = 0; i < block.uiElements.Count; i++)
					{
						if (block.uiElements[i].IsShowBullet())
						{
							if (this.gameObject.activeSelf)
							{
								StartCoroutine(ShowExplode(block.uiElements[i].BulletParent, block.uiElements[i].BulletLocalPosition));
							}
							block.uiElements[i].HideBullet();
						}
					}

					BeHit(true);
				}
				else if (startTime < min || startTime > max)
				{
					ShowClickFailed();
				}
			}
            else
			{
				// offsetTime is negative for early taps. The open NormalTime window is checked
				// first for failure, then Perfect, then Good, else Normal. A tap outside
				// NormalTime counts as an error but leaves the block waiting.
				float offsetTime = totalTime - startOffset - block.baseData.time;
				if (offsetTime < -AlienGameManager.Instance.NormalTime || offsetTime > AlienGameManager.Instance.NormalTime)
				{
					AlienGameManager.Instance.ErrorCount++;
					ShowClickFailed();
					return;
				}

				if (offsetTime > -AlienGameManager.Instance.PerfectTime && offsetTime < AlienGameManager.Instance.PerfectTime)
				{
					AlienGameManager.Instance.PerfectCount++;
				}
				else if (offsetTime > -AlienGameManager.Instance.GoodTime && offsetTime < AlienGameManager.Instance.GoodTime)
				{
					AlienGameManager.Instance.GoodCount++;
				}
				else
				{
					AlienGameManager.Instance.NormalCount++;
				}

				//命中提示
				for (int i = 0; i < block.uiElements.Count; i++)
				{
					if (block.uiElements[i].IsShowBullet())
					{
						if (this.gameObject.activeSelf)
						{
							StartCoroutine(ShowExplode(block.uiElements[i].BulletParent, block.uiElements[i].BulletLocalPosition));
						}
						block.uiElements[i].HideBullet();
					}
				}

				BeHit(true);
			}
		}
        else
        {
			// A tap with nothing left to hit is an error.
			AlienGameManager.Instance.ErrorCount++;
        }
    }

    private void ShowClickFailed()
    {
        var failMark = CreateFailed();

        var rect = faildRect;

        // The fail mark goes at the ball's x on faildRect's row. SetParent keeps its world
        // position, so it then scrolls with faildRect.
        failMark.transform.position = new Vector3(ball.transform.position.x, rect.transform.position.y, 0);
        failMark.transform.SetParent(rect.transform);

        failMarks.Add(failMark);

		if (failSource != null && failSource.clip != null)
		{
			failSource.time = 0;
		}
	}

    private void DestroyFailed(RectTransform obj)
    {
        GameObject.Destroy(obj.gameObject);
    }

	private RectTransform CreateFailed()
    {
        return GameObject.Instantiate(failedPrefab);
    }

    public int TotalHits
    {
        get
        {
            return totalHits;
        }
    }

    float BPM;

    private int totalHits;

    float tick2second;

	AudioSource failSource;

	public void CreateNotation(NoteData data)
    {
        messageQueue.Clear();

        if (data == null)
            return;

        showBulletIndex = 0;

		allHits.Clear();
        willHits.Clear();
        beenHits.Clear();
        messageQueue.Clear();

        for (int i = 0; i < failMarks.Count; i++)
        {
            DestroyFailed(failMarks[i]);
        }
        failMarks.Clear();

        var noteList = data.noteList;

        BaseNote lastNote = null;
        HitBlock tmpHitBlock = new HitBlock();
        BaseNote tieStartNote = null;
        BaseNote tripletStartNote = null;

        for (int i = 0; i < noteList.Length; i++)
        {
            if (noteList[i] == null)
            {
                var line = GameObject.Instantiate(setionLine);
                line.SetParent(connect, false);
            }
            else
            {
                var src = noteList[i];
                Transform noteTransform = null;
                switch (src.length)
                {
                    case LengthType._1L:
                        noteTransform = GameObject.Instantiate(prefab_1);
                        break;
                    case LengthType._2_3:
                    case LengthType._2_F:
                    case LengthType._2L:
                        noteTransform = GameObject.Instantiate(prefab_2);
                        break;
                    case LengthType._4_3:
                    case LengthType._4_F:
                    case LengthType._4L:
                        noteTransform = GameObject.Instantiate(prefab_4);
                        break;
                    case LengthType._8_3:
                    case LengthType._8_F:
                    case LengthType._8L:
                        noteTransform = GameObject.Instantiate(prefab_8);
                        break;
                    case LengthType._16_3:
                    case LengthType._16_F:
                    case LengthType._16L:
                        noteTransform = GameObject.Instantiate(prefab_16);
                        break;
                    case LengthType._32L:
                        noteTransform = GameObject.Instantiate(prefab_32);
                        break;
                }

                // A LengthType not listed above leaves noteTransform null, so this throws.
                noteTransform.SetParent(connect, false);

                var item = noteTransform.GetComponent<BaseNote>();

                NoteItem next = null;
                if (i + 1 < noteList.Length)
                {
                    next = noteList[i + 1];
                }

                NoteItem last = null;
                if (i - 1 >= 0)
                {
                    last = noteList[i - 1];
                }

                int groupTicks = 480;
                if (data.numerator == 6 && data.denominator == 8)
                {
                    groupTicks = 720;
                }

                // Init gets the neighbouring NoteItems, which may be null bar markers, and the
                // previously built note, which carries across bar lines.
                item.Init(src, last, next, lastNote, groupTicks);
                lastNote = item;

                if (!src.isRest)
                {
                    // While a tie is open (tieStartNote set), pieces join the current block
                    // instead of starting a new one.
                    if (tieStartNote == null)
                    {
                        tmpHitBlock = new HitBlock();
                        allHits.Add(tmpHitBlock);
                        willHits.Add(tmpHitBlock);

                        tmpHitBlock.baseData = src;
                    }

                    tmpHitBlock.uiElements.Add(item);
                }

                // Tie and triplet ends are linked back to their start notes. Each has its own
                // start variable, so a tie and a triplet can be open at once.
                if (src.connectLine == ConnectLine.Start)
                {
                    if (src.connectLineType == ConnectLineType.None)
                    {
                        tieStartNote = item;
                    }
                    else
                    {
                        tripletStartNote = item;
                    }
                }
                else if (src.connectLine == ConnectLine.End)
                {
                    if (src.connectLineType == ConnectLineType.None)
                    {
                        if (tieStartNote != null)
                        {
                            tieStartNote.FromConnectLine(item);

                            tieStartNote = null;
                        }
                    }
                    else
                    {
                        if (tripletStartNote != null)
                        {
                            tripletStartNote.FromConnectLine3(item);

                            tripletStartNote = null;
                        }
                    }
                }
            }
        }

        BPM = data.bpm;

        int beatWidth = 0;

        // tick2second is seconds per beat divided by ticks per beat (1920/denominator). At 120 BPM
        // in x/4 it is 0.5/480 ≈ 0.00104, so a 480-tick roll lasts 0.5. A denominator not listed
        // leaves beatWidth at 0.
        switch (data.denominator)
        {
            case 1:
                beatWidth = _4_width * 4;
                tick2second = (60f / BPM) / 1920f;
                break;
            case 2:
                beatWidth = _4_width * 2;
                tick2second = (60f / BPM) / 960f;
                break;
            case 4:
                beatWidth = _4_width;
                tick2second = (60f / BPM) / 480f;
                break;
            case 8:
                beatWidth = _4_width / 2;
                tick2second = (60f / BPM) / 240f;
                break;
            case 16:
                beatWidth = _4_width / 4;
                tick2second = (60f / BPM) / 120f;
                break;
            case 32:
                beatWidth = _4_width / 8;
                tick2second = (60f / BPM) / 60f;
                break;
        }

        // faildRect is sized like connect so the fail marks share its layout.
        this.faildRect.sizeDelta = this.connect.sizeDelta;

        // Scroll speed in units per second is BPM/60 beats per second times beatWidth: 120 BPM in
        // x/4 gives 2 * 256 = 512.
        speed = (data.bpm / 60) * beatWidth;
        startOffset = data.offset;
        totalTime = 0;

        SetMoveX();

        ResetPos();

        // One per HitBlock, counted before play starts.
        totalHits = willHits.Count;

        if (PlayerEndurance != null)
        {
            PlayerEndurance.SetLoop(false);
            PlayerEndurance.CreateNotation(data);
        }
    }

    /// <summary>
    /// Destroys every note and bar line under connect and empties the hit lists; fail marks under
    /// faildRect are removed by CreateNotation instead.
    /// </summary>
    public void ClearNotation()
    {
        int count = connect.childCount;
        Transform[] children = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = connect.GetChild(i);
        }

        for (int i = 0; i < count; i++)
        {
            GameObject.Destroy(children[i].gameObject);
        }

        allHits.Clear();
        willHits.Clear();
        beenHits.Clear();

        ResetPos();

        if (PlayerEndurance != null)
        {
            PlayerEndurance.ClearNotation();
        }
    }

    bool isPlay = false;
    /// <summary>
    /// Sets isPlay and forwards the call to PlayerEndurance when one is assigned.
    /// </summary>
    public void Play()
    {
        isPlay = true;
        if (PlayerEndurance != null)
        {
            PlayerEndurance.Play();
        }
    }

    public void Pause()
    {
        isPlay = false;
        if (PlayerEndurance != null)
        {
            PlayerEndurance.Pause();
        }
    }

    private void Awake()
    {
    }
}
