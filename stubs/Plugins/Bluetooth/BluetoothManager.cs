// Stand-in for the BLE plug-in layer: a virtual "小嗨" metronome device. A scan finds it, connect
// and subscribe succeed, and a metronome frame written to it is answered by a notification that
// carries the device's new state. Callbacks arrive on a later frame, as from the radio.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PridaVia
{
    public class BluetoothManager : IDisposable
    {
        private const string DeviceAddress = "5A:48:00:00:00:01";
        private const string DeviceName = "小嗨节拍器";
        private const string Service = "28DF0001-1E08-40D4-A9BF-BE735AD51816";
        private const string WriteCharacteristicId = "28DF0002-1E08-40D4-A9BF-BE735AD51816";
        private const string NotifyCharacteristicId = "28DF0003-1E08-40D4-A9BF-BE735AD51816";

        private static readonly List<Action> mPending = new List<Action>();
        private static bool mTicking;

        private bool mScanning;
        private bool mConnected;
        private Action<byte[]> mOnNotify;

        /// <summary>The device's setting: meter, note, bpm</summary>
        private readonly byte[] mSetting = new byte[] { 3, 0, 60 };

        public BluetoothManager()
        {
            if (!mTicking)
            {
                mTicking = true;
                EngineHost.AddFrameCallback(() =>
                {
                    Action[] actions = mPending.ToArray();
                    mPending.Clear();
                    foreach (Action action in actions)
                    {
                        action();
                    }
                });
            }
        }

        public void ScanBluetoothDevice(Action<string, string> onFound, string[] nameFilter, Action<string, string> onFinished)
        {
            mScanning = true;
            if (nameFilter == null || nameFilter.Any((filter) => DeviceName.Contains(filter)))
            {
                mPending.Add(() =>
                {
                    if (mScanning)
                    {
                        onFound?.Invoke(DeviceAddress, DeviceName);
                    }
                });
            }
        }

        public void StopScan()
        {
            mScanning = false;
        }

        public void ConnectCurrentSearchedBluetoothDevice(string address, Action<string, string, string> onConnected)
        {
            if (address != DeviceAddress)
            {
                return;
            }
            mPending.Add(() =>
            {
                mConnected = true;
                onConnected?.Invoke(address, Service, WriteCharacteristicId);
                onConnected?.Invoke(address, Service, NotifyCharacteristicId);
            });
        }

        public void SubscribeBluetoothCharacteristicWithDeviceAddress(string address, string service, string characteristic, Action<byte[]> onData)
        {
            if (mConnected && address == DeviceAddress && characteristic.Equals(NotifyCharacteristicId, StringComparison.OrdinalIgnoreCase))
            {
                mOnNotify = onData;
            }
        }

        public void DisconnectCurrentBluetooth(Action<string> onDone)
        {
            mPending.Add(() =>
            {
                mConnected = false;
                mOnNotify = null;
                onDone?.Invoke(DeviceAddress);
            });
        }

        /// <summary>
        /// A metronome setting frame (0xCF, meter, note, bpm, 0) changes the device's setting; a
        /// control frame (0xD0, control, 0) is echoed. The device notifies either frame back.
        /// </summary>
        public void WriteCharacteristic(string address, string service, string characteristic, byte[] data, bool withResponse, Action<string> onWritten)
        {
            if (!mConnected || address != DeviceAddress)
            {
                return;
            }
            mPending.Add(() =>
            {
                onWritten?.Invoke(characteristic);
                if (data.Length >= 4 && data[0] == 0xCF)
                {
                    Array.Copy(data, 1, mSetting, 0, 3);
                    mOnNotify?.Invoke(new byte[] { 0xCF, mSetting[0], mSetting[1], mSetting[2], 0x00 });
                }
                else if (data.Length >= 2 && data[0] == 0xD0)
                {
                    mOnNotify?.Invoke(new byte[] { 0xD0, data[1], 0x00 });
                }
            });
        }

        public void Dispose()
        {
            mScanning = false;
            mConnected = false;
            mOnNotify = null;
        }
    }
}
