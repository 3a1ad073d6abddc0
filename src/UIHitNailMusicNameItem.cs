using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One style of the hit-nail list: its name, with a lock when it is not unlocked and a mark when
/// it is passed; a click hands the style to the list.
/// </summary>
public class UIHitNailMusicNameItem : UIItemBase
{
    [SerializeField] private Text TxtName;
    [SerializeField] private GameObject ImgLock;
    [SerializeField] private GameObject ImgPass;

    private RetHitNailListProto.CourseItem mItem;
    private Action<RetHitNailListProto.CourseItem> mOnClick;

    public void Init(RetHitNailListProto.CourseItem item, Action<RetHitNailListProto.CourseItem> onClick)
    {
        mItem = item;
        mOnClick = onClick;
        TxtName.SetText(item.styleName);
        ImgLock.SetActive(!item.unlock);
        ImgPass.SetActive(item.pass);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }
}
