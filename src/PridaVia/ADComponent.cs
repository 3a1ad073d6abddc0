/*
 * Caches the Unity instance id in Awake before calling the OnAwake hook, so subclasses can read
 * InstanceId there; Start forwards to OnStart.
 */
using UnityEngine;

namespace PridaVia
{
    public class ADComponent : MonoBehaviour
    {
        public int InstanceId { get; private set; }
        private void Awake()
        {
            InstanceId = GetInstanceID();
            OnAwake();
        }

        void Start()
        {
            OnStart();
        }
        protected virtual void OnAwake()
        {
           
        }

        protected virtual void OnStart()
        {

        }
    }
}
