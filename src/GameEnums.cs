/// <summary>
/// 协议类型: the user agreement or the privacy policy
/// </summary>
/// <summary>
/// 商品类型, as the goods' goodsType
/// </summary>
public class ShopType
{
    /// <summary>宠物</summary>
    public const int Spirit = 1;
    /// <summary>主页背景</summary>
    public const int HomeBG = 2;
}

public enum DealType
{
    Agreement,
    Privacy
}

/// <summary>
/// 曲目类型, sent to the server as Type
/// </summary>
public enum MusicType
{
    Basic,
    Practice
}

/// <summary>
/// 课程等级; 1..4 is CacheData.CourseLevelId
/// </summary>
public enum CourseLevel
{
    None,
    Initiation,
    Primary,
    Middle,
    High
}

/// <summary>
/// 课程类型
/// </summary>
public enum Course
{
    CourseTypeCustomsClearance = 1,
    CourseTypePk = 2,
    CourseTypePerson = 3,
    CourseTypeHitNail = 4
}

/// <summary>
/// 游戏模式; ListenMode is another name of GameMode
/// </summary>
public enum MusicMode
{
    GameMode,
    ListenMode = GameMode,
    KingMode,
    SpectrumMode
}

/// <summary>
/// 打钉子模式: ear training or sight reading; the value is sent as Type
/// </summary>
public enum HitNailCourse
{
    Eartrain = 1,
    Sightread = 2
}

/// <summary>
/// PK 玩法; the value is sent as the game type
/// </summary>
public enum PkCourse
{
    Header = 0,
    Speed = 2,
    Rhythm = 3,
    Endurance = 4,
    PkSpeed = 5,
    PkRhythm = 6
}
