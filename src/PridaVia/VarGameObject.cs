/*
 * Pooled GameObject holder: Alloc dequeues from GameEntry.Pool, keeps a reference to the object,
 * and retains once; it converts implicitly back to GameObject.
 */
using UnityEngine;

namespace PridaVia
{
	public class VarGameObject : Variable<GameObject>
	{
	    public static VarGameObject Alloc(GameObject value = null)
        {
            VarGameObject varObj = GameEntry.Pool.DequeueVarObject<VarGameObject>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator GameObject(VarGameObject value)
        {
            return value.Value;
        }
    }
}
