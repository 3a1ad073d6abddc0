using System;
using PridaVia;
using UnityEngine.UI;

/// <summary>
/// A found Bluetooth device in UIBlueToothForm's list; a click connects it.
/// </summary>
public class UIBlueToothItem : UIItemBase
{
    private string mAddress;
    private string mName;
    private Action<string, string> mOnConnect;

    public void Init(string address, string name, Action<string, string> onConnect)
    {
        mAddress = address;
        mName = name;
        mOnConnect = onConnect;
        GetComponentInChildren<Text>().SetText(name);
    }

    protected override void OnBtnClick()
    {
        base.OnBtnClick();
        mOnConnect?.Invoke(mAddress, mName);
    }
}
