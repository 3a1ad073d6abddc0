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

/// <summary>
/// 场景的构建序号
/// </summary>
public class EScene
{
    public const int MusicGame = 1;
}

/// <summary>
/// 挑战的游戏类型, the challenge's gameType (compared with the server's int)
/// </summary>
public class CourseType
{
    /// <summary>手速</summary>
    public const int Speed = 2;
    /// <summary>节奏</summary>
    public const int Rhythm = 3;
}

/// <summary>
/// 协议类型: the user agreement or the privacy policy
/// </summary>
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

/// <summary>
/// 个性化课程类别; the value is the server's game type
/// </summary>
public enum PersonCourse
{
    Champion = 5,
    Master = 6,
    Oganization = 7,
    Grade = 8,
    Hanqi = 9
}
