/*
 * Lists nearby Bluetooth devices whose names match a filter and connects to the one picked, or
 * shows the saved device when a connection already exists. RefreshBlueTooth decides which panel to
 * show. It runs on open, on the refresh button, after a disconnect and on each MidiCountChange
 * event. Picking an item stores its name and address on GameEntry.Bluetooth before connecting. A
 * successful connection swaps the device list for the connected panel.
 */
using UnityEngine;
using PridaVia;
using UnityEngine.UI;
using Minis;


public class UIBlueToothForm : UIFormBase
{
    [SerializeField]
    private GameObject DeviceList;

    [SerializeField]
    private GameObject Connected;

    [SerializeField]
    private Transform Container;

    [SerializeField]
    private GameObject _Template;

    [SerializeField]
    private Text TxtState;
    
    [SerializeField]
    private Text TxtName;

    private BaseParams baseParams;
    protected override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        baseParams = userData as BaseParams;
        RefreshBlueTooth();
        GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.MidiCountChange, OnMidiCountChange);
    }

    //发现蓝牙
    void RefreshBlueTooth()
    {
        GameEntry.Bluetooth.StopScan(); //发现的时候先重置
        if (!GameEntry.Bluetooth.IsConnected)
        {
            DeviceList.SetActive(true);
            Connected.SetActive(false);

            // Old items are removed before scanning, so a refresh starts with an empty list.
            RemoveAllChild(Container);
            GameEntry.Bluetooth.Scan((address, name) =>
            {
                // Devices whose name lacks the filter text are skipped.
                if (name.Contains(GameEntry.Bluetooth.FliterName))
                {
                    GameObject item = Instantiate(_Template);
                    item.SetActive(true);
                    item.transform.SetParent(Container);
                    // SetParent keeps world scale by default, so the local scale is set back to
                    // one.
                    item.transform.localScale = Vector3.one;
                    item.GetComponent<UIBlueToothItem>().Init(address, name, OnConnectClick);
                }
            });
        }
        else
        {
            string name = PlayerPrefs.GetString(CommonConst.BleName);
            string address = PlayerPrefs.GetString(CommonConst.BleAddress);
            // If either saved value is empty, only a log line is written and the panels stay as
            // they were.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(address))
            {
                Debug.Log("无历史连接蓝牙! ");
            }
            else
            {
                TxtName.SetText(name + "\r\n" + address);
                DeviceList.SetActive(false);
                Connected.SetActive(true);
            }
        }
    }

    private void OnConnectClick(string address, string name)
    {
        // Name and address are stored before Connect is called. On success, the label shows them
        // on two lines.
        GameEntry.Bluetooth.BluetoothName = name;
        GameEntry.Bluetooth.BluetoothAddress = address;
        GameEntry.Bluetooth.Connect(
            (device, deviceAddress) =>
            {
                GameEntry.Bluetooth.StopScan();
                TxtName.SetText(name + "\r\n" +address);
                DeviceList.SetActive(false);
                Connected.SetActive(true);
            });
    }

    void OnBtnRefreshClick()
    {
        RefreshBlueTooth();
    }

    /// <summary>
    /// Closing also stops any scan still running.
    /// </summary>
    void OnCloseClick()
    {
        OnCloseForm();
        GameEntry.Bluetooth.StopScan();
    }

    void OnDisConnectClick()
    {
        // After disconnecting, the refresh finds no connection and scans again.
        GameEntry.Bluetooth.DisConnect(s =>
        {
            RefreshBlueTooth();
        });
    }


    protected override void OnBtnClick(GameObject go)
    {
        base.OnBtnClick(go);
        switch (go.name)
        {
            case "BtnRefresh":
            {
                OnBtnRefreshClick();
                break;
            }
            case "BtnClose":
            {
                OnCloseClick();
                break;
            }
            case "ConnectedItem":
            {
                OnDisConnectClick();
                break;
            }
        }
    }
    
    private void OnMidiCountChange(object userData)
    {
        RefreshBlueTooth();
    }

    protected override void OnClose()
    {
        GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.MidiCountChange, OnMidiCountChange);
        base.OnClose();
    }

    bool VoiceOn = true;
    

    protected override void OnBeforeDestroy()
    {
        base.OnBeforeDestroy();
    }
}
