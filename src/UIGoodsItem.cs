using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One background or pet of the home setting list: its name and thumbnail; a click hands the
/// goods to the form.
/// </summary>
public class UIGoodsItem : UIItemBase, ILoadSprite
{
    [SerializeField] private Image ImgThumb;
    [SerializeField] private Text TxtName;

    private RetUserPackageProto.GoodsItem mItem;
    private Action<RetUserPackageProto.GoodsItem> mOnClick;

    public void Init(RetUserPackageProto.GoodsItem item, Action<RetUserPackageProto.GoodsItem> onClick)
    {
        mItem = item;
        mOnClick = onClick;
        TxtName.SetText(item.goodsName);
        this.LoadSprite(ImgThumb, item.goodsThumb);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }
}
