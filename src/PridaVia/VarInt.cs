/*
 * Pooled int holder: Alloc dequeues from GameEntry.Pool, stores the value and calls Retain once;
 * converting a null VarInt to int throws.
 */
namespace PridaVia
{
	public class VarInt : Variable<int>
	{
	    public static VarInt Alloc(int value = 0)
        {
            VarInt varObj = GameEntry.Pool.DequeueVarObject<VarInt>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator int(VarInt value)
        {
            return value.Value;
        }
    }
}
