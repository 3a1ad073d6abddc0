using System;

/// <summary>
/// One tier of a personal-course level, shown by its name.
/// </summary>
public class UIPersonCourseLevelItem : UINamedItem<RetGetExclusiveMusicProto.ExclusiveMusicItem>
{
    public void Init(RetGetExclusiveMusicProto.ExclusiveMusicItem item, Action<RetGetExclusiveMusicProto.ExclusiveMusicItem> onClick, int index)
    {
        Show(item, onClick, item.courseLevelName);
    }
}
