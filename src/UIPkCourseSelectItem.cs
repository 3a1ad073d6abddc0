using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level of a PK mode: its name; a click hands the level to the form.
/// </summary>
public class UIPkCourseSelectItem : UIItemBase
{
    [SerializeField] private Text TxtName;

    private RetGetPkDetailByTypeProto.PkDetailByTypeItem mItem;
    private Action<RetGetPkDetailByTypeProto.PkDetailByTypeItem> mOnClick;

    public void Init(RetGetPkDetailByTypeProto.PkDetailByTypeItem item, Action<RetGetPkDetailByTypeProto.PkDetailByTypeItem> onClick, PkCourse gameType, int index)
    {
        mItem = item;
        mOnClick = onClick;
        TxtName.SetText(item.levelName);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }
}
