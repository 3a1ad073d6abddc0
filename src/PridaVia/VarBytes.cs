/*
 * Pooled byte-array holder: Alloc dequeues, stores the array by reference without copying and
 * retains once; it converts implicitly back.
 */
namespace PridaVia
{
	public class VarBytes : Variable<byte[]>
	{
	    public static VarBytes Alloc(byte[] value = null)
        {
            VarBytes varObj = GameEntry.Pool.DequeueVarObject<VarBytes>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator byte[](VarBytes value)
        {
            return value.Value;
        }
    }
}
