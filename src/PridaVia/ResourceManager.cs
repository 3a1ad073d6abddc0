/*
 * Loads assets through pooled ResourceLoaderRoutine instances that run as coroutines on
 * GameEntry.Resource.
 */
using System;
using PridaVia.Manager;
using LitJson;
using Spine.Unity;
using TMPro;
using UnityEngine;

using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace PridaVia
{
    public class ResourceManager : ManagerBase
    {
        internal void LoadAsset<T>(ResourceCategory category, string name,BaseAction<T> onComplete) where T : Object
        {
            ResourceLoaderRoutine routine = GameEntry.Pool.DequeueClassObject<ResourceLoaderRoutine>();
            GameEntry.Resource.StartCoroutine(routine.LoadAsset<T>(category, name, (asset,finishedRoutine) =>
            {
                // The routine goes back to the pool before the caller's callback runs, once the
                // load has completed.
                GameEntry.Pool.EnqueueClassObject(finishedRoutine);
                onComplete?.Invoke(asset);
            }));
        }
    }
}
