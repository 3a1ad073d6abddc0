/*
 * Pooled long holder: Alloc dequeues from GameEntry.Pool, stores the value and calls Retain once;
 * it converts implicitly to long.
 */
namespace PridaVia
{
	public class VarLong : Variable<long>
	{
	    public static VarLong Alloc(long value = 0L)
        {
            VarLong varObj = GameEntry.Pool.DequeueVarObject<VarLong>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator long(VarLong value)
        {
            return value.Value;
        }
    }
}
