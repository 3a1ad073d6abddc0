/*
 * Pooled string holder: Alloc dequeues from GameEntry.Pool, stores the reference (null by default)
 * and retains once; it converts implicitly to string.
 */
namespace PridaVia
{
	public class VarString : Variable<string>
	{
	    public static VarString Alloc(string value = null)
        {
            VarString varObj = GameEntry.Pool.DequeueVarObject<VarString>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator string(VarString value)
        {
            return value.Value;
        }
    }
}
