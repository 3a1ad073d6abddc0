/*
 * Pooled bool holder: Alloc takes an instance from GameEntry.Pool, sets Value and retains it once;
 * it converts implicitly to bool.
 */
namespace PridaVia
{
    public class VarBool : Variable<bool>
    {
        public static VarBool Alloc(bool value = false)
        {
            VarBool varObj = GameEntry.Pool.DequeueVarObject<VarBool>();
            varObj.Value = value;
            varObj.Retain();
            return varObj;
        }

        public static implicit operator bool(VarBool value)
        {
            return value.Value;
        }
    }
}
