/*
 * Forwards Unity's OnDestroy to a virtual OnBeforeDestroy hook that subclasses can override.
 */
using UnityEngine;

namespace PridaVia
{
    public abstract class ADOtherComponent : ADComponent
    {
        private void OnDestroy()
        {
            OnBeforeDestroy();
        }

        protected virtual void OnBeforeDestroy()
        {

        }
    }
}
