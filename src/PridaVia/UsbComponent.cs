/*
 * Creates a UsbManager in Start rather than Awake and disposes it in ShutDown, so ShutDown expects
 * Start to have run.
 */
using DG.Tweening;
using UnityEngine;

namespace PridaVia
{
    public class UsbComponent : ADBaseComponent
    {
        public int count = 0;
        private UsbManager usbManager;

        protected override void OnStart()
        {
            base.OnStart();
            usbManager = new UsbManager();
        }

        public override void ShutDown()
        {
            usbManager.Dispose();
        }
    }
}
