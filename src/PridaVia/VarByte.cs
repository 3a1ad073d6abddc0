/*
 * Pooled byte holder: Alloc dequeues from GameEntry.Pool, stores the value and calls Retain once;
 * it converts implicitly to byte.
 */
namespace PridaVia
{
	public class VarByte : Variable<byte>
	{
	    public static VarByte Alloc(byte value = 0)
        {
            VarByte varObj = GameEntry.Pool.DequeueVarObject<VarByte>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator byte(VarByte value)
        {
            return value.Value;
        }
    }
}
