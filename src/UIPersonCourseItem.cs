using System;

/// <summary>
/// One category of the personal courses, shown by its name.
/// </summary>
public class UIPersonCourseItem : UINamedItem<RetGetPersonDetailByTypeProto.PersonDetailByTypeItem>
{
    public void Init(RetGetPersonDetailByTypeProto.PersonDetailByTypeItem item, Action<RetGetPersonDetailByTypeProto.PersonDetailByTypeItem> onClick, int index)
    {
        Show(item, onClick, item.courseLevelName);
    }
}
