using System;
using PridaVia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One song of a song list: its name, with a lock when it is not unlocked; a click hands the song
/// to the list.
/// </summary>
public class UISongItem : UIItemBase
{
    [SerializeField] private Text TxtName;
    [SerializeField] private GameObject ImgLock;

    private RetMusicListPackageProto.MusicItem mItem;
    private Action<RetMusicListPackageProto.MusicItem> mOnClick;

    public void Init(RetMusicListPackageProto.MusicItem item, Action<RetMusicListPackageProto.MusicItem> onClick)
    {
        mOnClick = onClick;
        SetData(item);
    }

    public void SetData(RetMusicListPackageProto.MusicItem item)
    {
        mItem = item;
        TxtName.SetText(item.musicName);
        ImgLock.SetActive(!item.unlock);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnClick?.Invoke(mItem);
    }
}
