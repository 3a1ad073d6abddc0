using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One song of a PK level: its name; a click hands the song to the form.
/// </summary>
public class UIPkCourseItem : UIItemBase
{
    [SerializeField] protected Text TxtName;

    private RetGetPkDetailByTypeProto.PkDetailByTypeItem mItem;
    private Action<RetGetPkDetailByTypeProto.PkDetailByTypeItem> mOnClick;

    public void Init(RetGetPkDetailByTypeProto.PkDetailByTypeItem item, Action<RetGetPkDetailByTypeProto.PkDetailByTypeItem> onClick, int gameType, int index)
    {
        mItem = item;
        mOnClick = onClick;
        TxtName.SetText(item.musicName);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }
}
