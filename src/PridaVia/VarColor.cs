/*
 * Pooled Color holder: Alloc dequeues, sets Value (default is transparent black, all channels
 * zero) and retains once; it converts implicitly to Color.
 */
using UnityEngine;
namespace PridaVia
{
	public class VarColor : Variable<Color>
	{
	    public static VarColor Alloc(Color value = default(Color))
        {
            VarColor varObj = GameEntry.Pool.DequeueVarObject<VarColor>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator Color(VarColor value)
        {
            return value.Value;
        }
    }
}
