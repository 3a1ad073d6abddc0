/*
 * Manages one Bluetooth device connection through a BluetoothManager created in OnStart. On start
 * it scans with a name filter and connects to the first device reported. Once connected, scanning
 * stops. If the reported characteristic is the receive one, its notifications become
 * BluetoothEvent dispatches keyed by their first byte. Outgoing frames are written to the send
 * characteristic of the fixed service at the stored address. The metronome helpers build those
 * frames, and after a settings write they record the values in the data cache.
 */
using System;
using UnityEngine;

namespace PridaVia
{
    public class BluetoothComponent : ADBaseComponent
    {
        public bool IsConnected;

        [HideInInspector]
        public string BluetoothName;
        [HideInInspector]
        public string BluetoothAddress;
        public string BluetoothService => "28DF0001-1E08-40D4-A9BF-BE735AD51816";

        public string BluetoothSendCharacteristic => "28DF0002-1E08-40D4-A9BF-BE735AD51816";

        public string BluetoothReceiveCharacteristic => "28DF0003-1E08-40D4-A9BF-BE735AD51816";

        public string FliterName => "小嗨";

        private BluetoothManager mBluetoothManager;

        protected override void OnStart()
        {
            base.OnStart();
            mBluetoothManager = new BluetoothManager();
            // The main form hides the Bluetooth list, where the device was picked, so the first
            // device the filtered scan finds is connected here.
            Scan((address, name) =>
            {
                BluetoothName = name;
                BluetoothAddress = address;
                Connect(null);
            });
        }

        /// <summary>
        /// 关闭无线管理器
        /// </summary>
        public override void ShutDown()
        {
            mBluetoothManager.Dispose();
        }

        public void Scan(Action<string, string> action)
        {
            // The action is wrapped so a null action is allowed; the name filter is the only
            // filter passed.
            mBluetoothManager.ScanBluetoothDevice(((address, name) => { action?.Invoke(address, name);}), new string[]{FliterName}, null);
        }

        public void StopScan()
        {
            mBluetoothManager.StopScan();
        }

        public void Connect(Action<string, string> action)
        {
            
            GameEntry.LogError($"-------- 0");
            // The whole connect is skipped while IsConnected is true, and in that case action is
            // never invoked.
            if (!IsConnected)
            {
                GameEntry.LogError($"-------- 1");
                this.mBluetoothManager.ConnectCurrentSearchedBluetoothDevice(BluetoothAddress, (address, serviceUuid, characteristicUuid) =>
                {
                    //已经连接上设备了
                    StopScan();
                    // Arguments go out as name then address, the reverse of the address-then-name
                    // order of the Scan callback.
                    action?.Invoke(BluetoothName, BluetoothAddress);
                    GameEntry.LogError(serviceUuid + "||||" + characteristicUuid);
                    //获取到通讯服务
                    if (!string.IsNullOrEmpty(serviceUuid) && !string.IsNullOrEmpty(characteristicUuid) && characteristicUuid
                        .Equals(BluetoothReceiveCharacteristic, StringComparison.OrdinalIgnoreCase))
                    {
                        GameEntry.LogError($"-------- 3");

                        this.mBluetoothManager.SubscribeBluetoothCharacteristicWithDeviceAddress(address, serviceUuid,
                            characteristicUuid, (data) =>
                            {
                                GameEntry.LogError($"收到新消息");

                                // The first byte of each notification is the event id, and the
                                // whole array is the payload.
                                GameEntry.Event.BluetoothEvent.Dispatch(data[0], data);
                            });
                    }
                });
            }
        }

        public void DisConnect(Action<string> action = null)
        {
            mBluetoothManager.DisconnectCurrentBluetooth((mes) =>
            {
                action?.Invoke(mes);
            });
        }

        public void Send(byte[] data, bool withResponse = true,Action<string> action = null)
        {
            mBluetoothManager.WriteCharacteristic(BluetoothAddress, BluetoothService, BluetoothSendCharacteristic,
                data, withResponse, action);
        }


        public void MetronomeCtrl(ConrolByte conrol, Action action = null, bool withResponse = true)
        {
            // Three-byte frame: the 0xd0 header, the control value cast to byte, and a zero byte.
            Send(new byte[]{0xd0, (byte) conrol,0x00},withResponse, value =>
            {
                action?.Invoke();
            });
        }

        public void MetronomeSet(Meter meter, Note note, int bpm, Action action = null, bool withResponse = true)
        {
            // Bpm is cast to byte, so in an unchecked context 300 is sent as 44, while the cache
            // below stores 300. Meter and note are sent as their byte values.
            Send(new byte[] {0xcf, (byte) meter, (byte) note, (byte) bpm,0x00}, withResponse, value =>
            {
                // The cache fields change only when the write callback runs, which happens after
                // the send, not when it is issued.
                GameEntry.Data.Cache.Meter = meter;
                GameEntry.Data.Cache.Note = note;
                GameEntry.Data.Cache.Bpm = bpm;
                action?.Invoke();
                GameEntry.Event.BluetoothEvent.Dispatch(6666);
            });
        }
    }
}
