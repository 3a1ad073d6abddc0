/*
 * Pooled Transform holder: Alloc dequeues from GameEntry.Pool, keeps a reference to the transform
 * and retains once; it converts implicitly back to Transform.
 */
using UnityEngine;
namespace PridaVia
{
	public class VarTransform : Variable<Transform>
	{
	    public static VarTransform Alloc(Transform value = null)
        {
            VarTransform varObj = GameEntry.Pool.DequeueVarObject<VarTransform>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator Transform(VarTransform value)
        {
            return value.Value;
        }
    }
}
