using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One lesson of a course list: its name, a lock when it cannot be played, and a mark while it is
/// the selected lesson; a click hands the lesson to the list.
/// </summary>
public class UICourseItem : UIItemBase
{
    [SerializeField] private Text TxtName;
    [SerializeField] private GameObject ImgLock;
    [SerializeField] private GameObject ImgSelected;

    private RetCourseListPackageProto.CourseItem mItem;
    private Action<RetCourseListPackageProto.CourseItem> mOnClick;

    public void Init(RetCourseListPackageProto.CourseItem item, Action<RetCourseListPackageProto.CourseItem> onClick)
    {
        mItem = item;
        mOnClick = onClick;
        TxtName.SetText(item.courseName);
        ImgLock.SetActive(!item.canPlay);
        ImgSelected.SetActive(false);
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.CourseSelect, OnCourseSelect);
    }

    private void OnCourseSelect(object userData)
    {
        ImgSelected.SetActive((userData as BaseParams).IntParam1 == mItem.courseId);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.CourseSelect, OnCourseSelect);
    }
}
