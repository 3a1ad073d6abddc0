/*
 * Starts the USB hardware interface when the manager is constructed and de-initialises it on
 * Dispose.
 */
using System;
using UnityEngine;

namespace PridaVia
{
    public class UsbManager : ManagerBase, IDisposable
    {
        public UsbManager()
        {
            InitUsb();
        }
        public void Dispose()
        {
            DisconnectCurrentUsb();
        }
        public void InitUsb()
        {
            UsbHardwareInterface.Initialize();
        }

        /// <summary>
        /// Dispose also calls this.
        /// </summary>
        public void DisconnectCurrentUsb()
        {
            UsbHardwareInterface.DeInitialize();
        }
    }
}
