using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list item that shows a name; a click hands its data to the list.
/// </summary>
public abstract class UINamedItem<T> : UIItemBase
{
    [SerializeField] private Text TxtName;

    private T mItem;
    private Action<T> mOnClick;

    protected void Show(T item, Action<T> onClick, string name)
    {
        mItem = item;
        mOnClick = onClick;
        TxtName.SetText(name);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }
}
