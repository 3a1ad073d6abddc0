/*
 * Pooled float holder: Alloc dequeues from GameEntry.Pool, stores the value and calls Retain once;
 * it converts implicitly to float for arithmetic.
 */
namespace PridaVia
{
	public class VarFloat : Variable<float>
	{
	    public static VarFloat Alloc(float value = 0f)
        {
            VarFloat varObj = GameEntry.Pool.DequeueVarObject<VarFloat>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }
        
        public static implicit operator float(VarFloat value)
        {
            return value.Value;
        }
    }
}
