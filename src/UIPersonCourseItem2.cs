using System;

/// <summary>
/// One level of a personal-course category, shown by its name.
/// </summary>
public class UIPersonCourseItem2 : UINamedItem<RetGetExclusiveMusicProto.ExclusiveMusicItem>
{
    public void Init(RetGetExclusiveMusicProto.ExclusiveMusicItem item, Action<RetGetExclusiveMusicProto.ExclusiveMusicItem> onClick, int gameType, int index)
    {
        Show(item, onClick, item.courseLevelName);
    }
}
