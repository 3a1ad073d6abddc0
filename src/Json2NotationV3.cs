/*
 * Turns a JSON chart into NoteData for display and scoring. JsonToData reads the time signature
 * and the Notes array, maps each Pitch to a note kind, and hands each note to one of three
 * DurationCoculationV3 instances. Octave-high and octave-low pitches are stored as they come.
 * Every other note gets a running start tick and is split by Push into standard note values, with
 * tie and triplet marks and a null after each full bar. The main list is then cut into bars at
 * those nulls, hittable notes are counted, and bar length, BPM and offset are copied in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


/// <summary>
/// Result of JsonToData. The per-bar arrays hold the same NoteItem objects as noteList, so changing
/// an item through one changes it in the other.
/// </summary>
public class NoteData
{
    /// <summary>
    /// One array per bar, cut from noteList at its null markers; the nulls themselves are left out.
    /// </summary>
    public NoteItem[][] noteListBySetion;//每小节按顺序
    /// <summary>
    /// Includes a null entry after each full bar, as added by Push.
    /// </summary>
    public NoteItem[] noteList;//全部按顺序
    public NoteItem[] noteListC3;//高八度按顺序
    public NoteItem[] noteListB2;// 低八度 按顺序

    /// <summary>
    /// Counted before even bars are turned into rests when B2 notes exist, so those notes are still
    /// included.
    /// </summary>
    public int canHitCount;//一共可以打击的音符数
    /// <summary>
    /// Uses integer division: 3/4 gives 1920/4*3 = 1440 and 6/8 gives 1920/8*6 = 1440.
    /// </summary>
    public int setionLengt; //每小节所占Tick
    /// <summary>
    /// Read with AsInt, so a fractional BPM loses its fraction.
    /// </summary>
    public float bpm;// 鼓点
    public float offset;//起始偏移
    public int numerator;//拍号分子
    public int denominator;//拍号分母
}
public class Json2NotationV3
{
    /// <summary>
    /// Pitch values that select the note kind; a Pitch not listed becomes a rest.
    /// </summary>
    private const int Nomal_F = 50;
    private const int Nomal = 38;
    private const int Left_F = 12;
    private const int Left = 13;
    private const int Right_F = 14;
    private const int Right = 15;
    private const int Roll = 37;
    private const int Force = 39;
    private const int B2 = 59;
    private const int C3 = 60;

    public static NoteData JsonToData(string json)
    {
        JSONNode root = JSONNode.Parse(json);
        JSONArray noteAry = root["Notes"].AsArray;

        int numerator = root["TimeSignature"]["Numerator"].AsInt;
        int denominator = root["TimeSignature"]["Denominator"].AsInt;

        // Separate calculators keep the bar and triplet state of the main line apart from the two
        // octave lines.
        DurationCoculationV3 coculation = new DurationCoculationV3(numerator, denominator);
        DurationCoculationV3 coculationC3 = new DurationCoculationV3(numerator, denominator);
        DurationCoculationV3 coculationB2 = new DurationCoculationV3(numerator, denominator);

        float start = 0;
        // Start ticks come from summing earlier main-line durations and ignore Time: durations
        // 480, 240 and 240 give start ticks 0, 480 and 720.
        int startTick = 0;
        for (int i = 0; i < noteAry.Count; i++)
        {
            JSONNode item = noteAry[i];
            int Pitch = item["Pitch"].AsInt;
            int Duration = item["Duration"].AsInt;

            NoteItem tmpItem = new NoteItem();
            tmpItem.time = item["Time"].AsFloat;

            // The first note, whatever its pitch, sets time 0 for all later notes.
            if (i == 0)
            {
                start = tmpItem.time;
            }

            tmpItem.time = tmpItem.time - start;

            switch (Pitch)
            {
                case Nomal_F:
                    tmpItem.direction = NoteDirection.None;
                    tmpItem.isForce = true;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    break;
                case Nomal:
                    tmpItem.direction = NoteDirection.None;
                    tmpItem.isForce = false;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    break;
                case Left_F:
                    tmpItem.direction = NoteDirection.Left;
                    tmpItem.isForce = true;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    break;
                case Left:
                    tmpItem.direction = NoteDirection.Left;
                    tmpItem.isForce = false;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    break;
                case Right_F:
                    tmpItem.direction = NoteDirection.Right;
                    tmpItem.isForce = true;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    break;
                case Right:
                    tmpItem.direction = NoteDirection.Right;
                    tmpItem.isForce = false;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    break;
                case Roll:
                    tmpItem.direction = NoteDirection.None;
                    tmpItem.isForce = false;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = true;
                    break;
                case Force:
                    tmpItem.direction = NoteDirection.None;
                    tmpItem.isForce = true;
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    break;
                // Octave notes keep the default direction.
                case B2:
                case C3:
                    tmpItem.isRest = false;
                    tmpItem.isRoll = false;
                    tmpItem.isForce = false;
                    break;

                // Unknown pitches become rests; direction and isForce keep their defaults.
                default:
                    tmpItem.isRest = true;
                    tmpItem.isRoll = false;
                    break;
            }

            // C3 and B2 notes do not advance startTick, so they take no room on the main line.
            if (Pitch == C3)
            {
                coculationC3.AddItem(tmpItem, Duration, i);
            }
            else if (Pitch == B2)
            {
                coculationB2.AddItem(tmpItem, Duration, i);
            }
            else
            {
                tmpItem.StartTick = startTick;
                startTick += Duration;
                coculation.Push(tmpItem, Duration, i);
            }
        }

        NoteData noteData = new NoteData();
        noteData.noteList = coculation.Data;
        noteData.noteListC3 = coculationC3.Data;
        noteData.noteListB2 = coculationB2.Data;

        List<NoteItem[]> noteListBySetion = new List<NoteItem[]>();
        List<NoteItem> curSetionNoteList = new List<NoteItem>();
        int canHitCount = 0;

        bool startLineOn = false;

        for (int i = 0; i < noteData.noteList.Length; i++) // 分小节
        {
            NoteItem noteItem = noteData.noteList[i];
            // A null is the bar marker added by Push and closes the current bar.
            if (noteItem == null)
            {
                noteListBySetion.Add(curSetionNoteList.ToArray());
                curSetionNoteList.Clear();
            }
            else
            {
                curSetionNoteList.Add(noteItem);

                // Only the first piece of a tied note counts as a hit. Pieces after a tie Start
                // and up to its End are skipped. Triplet marks leave the flag alone, as every
                // triplet note is a hit of its own.
                if (!noteItem.isRest && !startLineOn)
                {
                    canHitCount++;
                }

                if (noteItem.connectLine == ConnectLine.Start && noteItem.connectLineType != ConnectLineType._3)
                {
                    startLineOn = true;
                }
                else if (noteItem.connectLine == ConnectLine.End && noteItem.connectLineType != ConnectLineType._3)
                {
                    startLineOn = false;
                }
            }
        }

        // Notes after the last marker form a final, possibly partial bar.
        if (curSetionNoteList.Count > 0)
        {
            noteListBySetion.Add(curSetionNoteList.ToArray());
        }

        // When the chart has any B2 note, every even-indexed bar (0, 2, 4, …) of the main line
        // becomes rests and odd bars are left alone. The NoteItems are shared, so noteList shows
        // the same change.
        if (noteData.noteListB2.Length > 0)
        {
            for (int i = 0; i < noteListBySetion.Count; i++) // 分小节
            {
                if (i % 2 == 0)
                {
                    for (int k = 0; k < noteListBySetion[i].Length; k++)
                    {
                        var tmpItem = noteListBySetion[i][k];
                        if (tmpItem != null)
                        {
                            tmpItem.isRest = true;
                            tmpItem.isRoll = false;
                            tmpItem.isForce = false;
                        }
                    }
                }
            }
        }

        noteData.noteListBySetion = noteListBySetion.ToArray();
        noteData.canHitCount = canHitCount;
        // Same formula the calculators use for their bar length.
        noteData.setionLengt = 1920 / denominator * numerator;
        noteData.bpm = root["BPM"].AsInt;
        noteData.denominator = denominator;
        noteData.numerator = numerator;
        noteData.offset = root["StartOffset"].AsFloat;

        return noteData;
    }
}

/// <summary>
/// Splits note durations in ticks into note values that fit the current bar and beat grid, records
/// tie and triplet marks between the pieces, and appends a null after each filled bar.
/// </summary>
public class DurationCoculationV3
{
    /// <summary>
    /// 分母为4 一拍 480
    /// </summary>
    private const int _1L = 1920;
    /// <summary>
    /// Dotted values are 1.5 times the plain value (1440 = 960 * 1.5), and triplet values are 2/3
    /// of it (640 = 960 * 2/3).
    /// </summary>
    private const int _2_F = 1440;
    private const int _2L = 960;
    private const int _4_F = 720;
    private const int _2_3 = 640;
    private const int _4L = 480;
    private const int _8_F = 360;
    private const int _4_3 = 320;
    private const int _8L = 240;
    private const int _16_F = 180;
    private const int _8_3 = 160;
    private const int _16L = 120;
    private const int _16_3 = 80;
    private const int _32L = 60;

    /// <summary>
    /// Output list; null entries are bar markers.
    /// </summary>
    private List<NoteItem> data = new List<NoteItem>();

    private int setionLength;  //每小节TIck总数
    /// <summary>
    /// Ticks left in the bar being filled. GetType lowers it and AddSetionLine resets it.
    /// </summary>
    private int curSetionRest;//当前小节剩余长度

    public DurationCoculationV3(int numerator, int denominator)
    {
        // Ticks per bar from a whole note of 1920 ticks: 4/4 gives 1920/4*4 = 1920, 6/8 gives
        // 1920/8*6 = 1440, 2/2 gives 1920/2*2 = 1920.
        setionLength = _1L / denominator * numerator;
        curSetionRest = setionLength;
    }

    /// <summary>
    /// Returns a new array on each call; the NoteItems inside are shared with the list.
    /// </summary>
    public NoteItem[] Data
    {
        get
        {
            return data.ToArray();
        }
    }

    /// <summary>
    /// Octave notes are stored without splitting into values or adding bar markers. duration and noteIndex
    /// are not used here, and length stays as cloned.
    /// </summary>
    public bool AddItem(NoteItem originItem,int duration, int noteIndex)
    {
        var item = CloneItem(originItem);
        item.id = data.Count;
        data.Add(item);    
        return true;
    }

    /// <summary>
    /// Cuts one main-line note into pieces. Each loop asks GetType for the longest value that fits
    /// from the piece's start tick, clones the note with that length, and repeats until no ticks
    /// remain. In 4/4, a 480-tick note starting at tick 1800 has only 120 ticks left in its bar. It
    /// becomes a _16L piece (tie Start), then a bar marker, then an _8_F piece of 360 ticks (tie
    /// End).
    /// </summary>
    public bool Push(NoteItem originItem, int duration, int noteIndex)
    {
        bool lineOn = false;
        int rest = duration;
        do
        {
            // Ticks already used from this note are duration minus rest, so this is where the
            // current piece starts.
            int startTick = originItem.StartTick + duration - rest;

            LengthType type = GetType(startTick, rest,originItem.isRest, out rest, noteIndex);

            var item = CloneItem(originItem);
            item.length = type;
            // GetType has already taken this piece out of curSetionRest, so subtracting its length
            // gives its start in the bar: 1920 - 0 - 120 = 1800 in the example above.
            item.setionPos = setionLength - curSetionRest - (int)type;

            // A triplet piece opens a group worth three of its value and closes it once that much
            // is used. Three _8_3 pieces of 160 open a 480-tick group, and the third is marked
            // End.
            if (type == LengthType._2_3 || type == LengthType._4_3 || type == LengthType._8_3 || type == LengthType._16_3)
            {
                if (!_3connectOn)
                {
                    _3connectOn = true;
                    _3connectLengthRest = (int)type * 3;
                    item.connectLine = ConnectLine.Start;
                    item.connectLineType = ConnectLineType._3;
                }

                _3connectLengthRest -= (int)type;

                if (_3connectLengthRest <= 0 && _3connectOn)
                {                  
                    item.connectLine = ConnectLine.End;
                    item.connectLineType = ConnectLineType._3;
                    _3connectOn = false;
                }
            }
            else
            {
                // A non-triplet piece ends an open triplet group early by marking the previous
                // entry End; if that entry is a bar marker, the one before it is used.
                if (_3connectOn)
                {
                    var lastItem = data[data.Count - 1];
                    if (lastItem == null)
                    {
                        lastItem = data[data.Count - 2];
                    }

                    // A previous piece that holds a tie mark keeps it; the group then closes unmarked.
                    if (lastItem.connectLine == 0 || lastItem.connectLineType == ConnectLineType._3)
                    {
                        lastItem.connectLine = ConnectLine.End;
                        lastItem.connectLineType = ConnectLineType._3;
                    }
                    _3connectOn = false;
                }
            }

            // A tie starts only when this piece leaves a remainder. Rests are never tied. Triplet
            // pieces are tied too: a piece holds one mark, and its tie mark replaces a triplet mark.
            if (rest > 0 && !lineOn && !item.isRest)
            {
                lineOn = true;
                item.connectLine = ConnectLine.Start;
                item.connectLineType = ConnectLineType.None;
            }

            // Closes the tie on the piece that uses up the note's last ticks.
            if (rest == 0 && lineOn)
            {
                lineOn = false;
                item.connectLine = ConnectLine.End;
                item.connectLineType = ConnectLineType.None;
            }

            item.id = data.Count;
            data.Add(item);

            // A full bar gets its null marker right after its last piece.
            if (curSetionRest <= 0)
            {
                AddSetionLine();
            }
        }
        while (rest > 0);
        return true;
    }

    /// <summary>
    /// Triplet group state lives on the instance, so a group can span several Push calls.
    /// </summary>
    bool _3connectOn;
    int _3connectLengthRest;

    /// <summary>
    /// 返回｛类型，剩余长度｝
    /// </summary>
    /// <param name="startTick">设置时间</param>
    /// <param name="duration">要设置的长度</param>
    /// <returns></returns>
    private LengthType GetType(int startTick, int duration,bool isRest, out int rest, int noteIndex)
    {
        LengthType type = LengthType.None;
        rest = duration;

        //当前小节内还剩余的长度
        int startInSetion = startTick % setionLength;
        int setionRest = setionLength - startInSetion;

        // These are the distances to the next quarter and the next third of the bar; in 4/4 they
        // are 480- and 640-tick grids. At tick 320, hitLen is 160 and hitLen_3 is 320.
        int hitRest = startTick % (setionLength / 4);
        int hitLen = setionLength / 4 - hitRest;

        int hitRest_3 = startTick % (setionLength / 3);
        int hitLen_3 = setionLength / 3 - hitRest_3;

        // A 400-tick duration is split as 160 + 240 or 240 + 160, depending on which fits the next
        // grid point. At tick 320 in 4/4, hitLen is 160, so an _8_3 comes first and 240 remain;
        // the next call fills those with an _8L.
        if (duration == 400 && (hitLen == _8_3 || hitLen == _8L || hitLen_3 == _8_3 || hitLen_3 == _8L))
        {
            if (hitLen == _8_3 || hitLen_3 == _8_3)
            {
                type = LengthType._8_3;
                rest = duration - _8_3;
            }
            else if (hitLen == _8L || hitLen_3 == _8L)
            {
                type = LengthType._8L;
                rest = duration - _8L;
            }
        }
        else if (duration == _4_3 && hitLen_3 == _8_3)
        {
            type = LengthType._8_3;
            rest = duration - _8_3;
        }
        else if (duration >= _1L && setionRest >= _1L)
        {
            type = LengthType._1L;
            rest = duration - _1L;
        }
        else if (duration >= _2_F && setionRest >= _2_F && !isRest)
        {
            type = LengthType._2_F;
            rest = duration - _2_F;
        }
        else if (duration >= _2L && setionRest >= _2L)
        {
            type = LengthType._2L;
            rest = duration - _2L;
        }
        else if (duration >= _4_F && setionRest >= _4_F && !isRest)
        {
            type = LengthType._4_F;
            rest = duration - _4_F;
        }
        else if (duration == _2_3 && setionRest >= _2_3)
        {
            type = LengthType._2_3;
            rest = duration - _2_3;
        }
        else if (duration >= _4L && setionRest >= _4L)
        {
            type = LengthType._4L;
            rest = duration - _4L;
        }
        else if (duration >= _8_F && setionRest >= _8_F && !isRest)
        {
            type = LengthType._8_F;
            rest = duration - _8_F;
        }
        else if (duration == _4_3 && setionRest >= _4_3)
        {
            type = LengthType._4_3;
            rest = duration - _4_3;
        }
        else if (duration >= _8L && setionRest >= _8L)
        {
            type = LengthType._8L;
            rest = duration - _8L;
        }
        else if (duration >= _16_F && setionRest >= _16_F && !isRest)
        {
            type = LengthType._16_F;
            rest = duration - _16_F;
        }
        else if (duration == _8_3 && setionRest >= _8_3)
        {
            type = LengthType._8_3;
            rest = duration - _8_3;
        }
        else if (duration >= _16L && setionRest >= _16L)
        {
            type = LengthType._16L;
            rest = duration - _16L;
        }
        else if (duration == _16_3 && setionRest >= _16_3)
        {
            type = LengthType._16_3;
            rest = duration - _16_3;
        }
        else if (duration >= _32L && setionRest >= _32L)
        {
            type = LengthType._32L;
            rest = duration - _32L;
        }
        else
        {
            rest = 0;
            Debug.LogError("[DurationCoculationV3] GetType error duration = " + duration+" i = "+noteIndex);
        }
        
        // Only ticks actually placed are taken from the bar.
        curSetionRest -= duration - rest;

        return type;
    }

    /// <summary>
    /// Copies the display and hit fields; StartTick, setionPos and id are not copied.
    /// </summary>
    private NoteItem CloneItem(NoteItem origin)
    {
        return new NoteItem()
        {
            isForce = origin.isForce,
            isRest = origin.isRest,
            length = origin.length,
            direction = origin.direction,
            time = origin.time,
            connectLine = origin.connectLine,
            connectLineType = origin.connectLineType,
            isRoll = origin.isRoll
        };
    }

    /// <summary>
    /// Marks the end of a bar with null and starts a new, empty one.
    /// </summary>
    private void AddSetionLine()
    {
        data.Add(null);
        curSetionRest = setionLength;
    }
}
