using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One song of a category's song list: course type, course level, course name, song type and song
/// name; a click opens that song's ranking.
/// </summary>
public class UIRankingSingleItem : UIItemBase
{
    [SerializeField] private Text TxtCourseType;
    [SerializeField] private Text TxtCourseLevel;
    [SerializeField] private Text TxtCourseName;
    [SerializeField] private Text TxtType;
    [SerializeField] private Text TxtMusic;

    private RetSingleListProto.SingleListItem mItem;
    private RetRankProto.RankProtoItem mSelectItem;
    private Action<RetSingleListProto.SingleListItem, RetRankProto.RankProtoItem> mOnClick;

    public void Init(RetSingleListProto.SingleListItem item, RetRankProto.RankProtoItem selectItem, string courseTypeName, Action<RetSingleListProto.SingleListItem, RetRankProto.RankProtoItem> onClick)
    {
        mItem = item;
        mSelectItem = selectItem;
        mOnClick = onClick;
        TxtCourseType.SetText(courseTypeName);
        TxtCourseLevel.SetText(item.courseLevel);
        TxtCourseName.SetText(item.courseName);
        TxtType.SetText(item.type);
        TxtMusic.SetText(item.musicName);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem, mSelectItem);
    }
}
