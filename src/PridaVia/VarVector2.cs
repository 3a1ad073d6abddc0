/*
 * Pooled Vector2 holder: Alloc dequeues from GameEntry.Pool, copies the struct into Value and
 * retains once; it converts implicitly back, again as a copy.
 */
using UnityEngine;
namespace PridaVia
{
	public class VarVector2 : Variable<Vector2>
	{
	    public static VarVector2 Alloc(Vector2 value = default(Vector2))
        {
            VarVector2 varObj = GameEntry.Pool.DequeueVarObject<VarVector2>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator Vector2(VarVector2 value)
        {
            return value.Value;
        }
    }
}
