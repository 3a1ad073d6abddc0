/// <summary>
/// One printable piece of a chart note. A null entry in a note list marks a bar line.
/// </summary>
public class NoteItem
{
    /// <summary>Index in its list; bar markers count</summary>
    public int id;
    /// <summary>Start in seconds from the chart's first note</summary>
    public float time;
    /// <summary>Start in ticks (480 a quarter) from the chart's first note</summary>
    public int StartTick;
    public LengthType length;
    /// <summary>Start in ticks within its bar</summary>
    public int setionPos;
    public bool isRest;
    public bool isRoll;
    public bool isForce;
    public NoteDirection direction;
    public ConnectLine connectLine;
    public ConnectLineType connectLineType;
}

/// <summary>
/// A written note value; the value is its length in ticks (480 a quarter).
/// </summary>
public enum LengthType
{
    None = 0,
    _1L = 1920,
    _2_F = 1440,
    _2L = 960,
    _4_F = 720,
    _2_3 = 640,
    _4L = 480,
    _8_F = 360,
    _4_3 = 320,
    _8L = 240,
    _16_F = 180,
    _8_3 = 160,
    _16L = 120,
    _16_3 = 80,
    _32L = 60
}

public enum NoteDirection
{
    None,
    Left,
    Right
}

public enum ConnectLine
{
    Start = 1,
    End
}

/// <summary>
/// A tie (None, also called _1 and NoteConnect) or a triplet bracket (_3).
/// </summary>
public enum ConnectLineType
{
    None = 0,
    _1 = 0,
    NoteConnect = 0,
    _3 = 1
}
