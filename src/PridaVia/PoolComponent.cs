/*
 * Reuses objects. Plain class objects are queued by their runtime type, and DequeueClassObject
 * hands one back or creates a new one when the queue is empty. Variable objects share the same
 * queues. Despawned scene instances are hidden, parented under this component and queued by a byte
 * pool id. Shutdown drops every queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PridaVia
{
    /// <summary>
    /// Pools of class objects and reference-counted variables, one queue per type.
    /// </summary>
    public class PoolComponent : ADBaseComponent
    {
        private Dictionary<Type, Queue<object>> mClassPools = new Dictionary<Type, Queue<object>>();
        private Dictionary<byte, Queue<Transform>> mGameObjectPools = new Dictionary<byte, Queue<Transform>>();

        public T DequeueClassObject<T>() where T : class, new()
        {
            Queue<object> queue;
            if (mClassPools.TryGetValue(typeof(T), out queue) && queue.Count > 0)
            {
                return (T)queue.Dequeue();
            }
            return new T();
        }

        public void EnqueueClassObject(object obj)
        {
            Queue<object> queue;
            // The key is the runtime type, so an object enqueued through a base reference comes
            // back only from DequeueClassObject of that exact type.
            if (!mClassPools.TryGetValue(obj.GetType(), out queue))
            {
                queue = new Queue<object>();
                mClassPools[obj.GetType()] = queue;
            }
            queue.Enqueue(obj);
        }

        public T DequeueVarObject<T>() where T : VariableBase, new()
        {
            return DequeueClassObject<T>();
        }

        public void EnqueueVarObject<T>(T obj) where T : VariableBase
        {
            EnqueueClassObject(obj);
        }

        /// <summary>
        /// Hides the instance under this component and keeps it in the queue of its pool.
        /// </summary>
        public void GameObjectDespawn(byte poolId, Transform instance)
        {
            Queue<Transform> queue;
            if (!mGameObjectPools.TryGetValue(poolId, out queue))
            {
                queue = new Queue<Transform>();
                mGameObjectPools[poolId] = queue;
            }
            instance.gameObject.SetActive(false);
            // Passing false keeps the instance's local position, rotation and scale rather than
            // its world ones.
            instance.SetParent(transform, false);
            queue.Enqueue(instance);
        }

        public override void ShutDown()
        {
            mClassPools.Clear();
            mGameObjectPools.Clear();
        }
    }
}
