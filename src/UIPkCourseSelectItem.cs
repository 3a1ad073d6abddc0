using System;

/// <summary>
/// One level of a PK mode: its name; a click hands the level to the form.
/// </summary>
public class UIPkCourseSelectItem : UIPkCourseItem
{
    public void Init(RetGetPkDetailByTypeProto.PkDetailByTypeItem item, Action<RetGetPkDetailByTypeProto.PkDetailByTypeItem> onClick, PkCourse gameType, int index)
    {
        Init(item, onClick, (int)gameType, index);
        TxtName.SetText(item.levelName);
    }
}
