/*
 * Pooled Vector3 holder: Alloc dequeues from GameEntry.Pool, copies the struct into Value and
 * retains once; it converts implicitly back, again as a copy.
 */
using UnityEngine;
namespace PridaVia
{
	public class VarVector3 : Variable<Vector3>
	{
	    public static VarVector3 Alloc(Vector3 value = default(Vector3))
        {
            VarVector3 varObj = GameEntry.Pool.DequeueVarObject<VarVector3>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator Vector3(VarVector3 value)
        {
            return value.Value;
        }
    }
}
