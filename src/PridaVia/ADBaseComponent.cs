/*
 * Core components register themselves with GameEntry during Awake and must supply a ShutDown
 * method.
 */
using UnityEngine;

namespace PridaVia
{
    public abstract class ADBaseComponent : ADComponent
    {
        public abstract void ShutDown();

        protected override void OnAwake()
        {
            base.OnAwake();
            GameEntry.RegisterBaseComponent(this);
        }
    }
}
