/*
 * A bag of int, float, string and callback slots that a sender fills and a receiver reads by slot
 * name. Each setter writes its whole group at once, so unnamed slots in that group go back to 0 or
 * null.
 */
namespace PridaVia
{
    /// <summary>
    /// Pooled parameter bag passed to forms and events. Every setter returns the bag itself.
    /// </summary>
    public class BaseParams
    {
        public int IntParam1;
        public int IntParam2;
        public int IntParam3;
        public int IntParam4;
        public int IntParam5;
        public float FloatParam1;
        public string StringParam1;
        public string StringParam2;
        public string StringParam3;
        public string StringParam4;
        public string StringParam5;
        public BaseAction ActionParam1;
        public BaseAction ActionParam2;

        public BaseParams Reset()
        {
            // Reset returns the bag, so a chain such as Reset().SetInt(3).SetString(name) starts
            // from empty slots.
            IntParam1 = IntParam2 = IntParam3 = IntParam4 = IntParam5 = 0;
            FloatParam1 = 0;
            StringParam1 = StringParam2 = StringParam3 = StringParam4 = StringParam5 = null;
            ActionParam1 = ActionParam2 = null;
            return this;
        }

        /// <summary>
        /// SetInt(7) sets IntParam1 to 7 and IntParam2 to IntParam5 to 0, dropping any values they
        /// held before.
        /// </summary>
        public BaseParams SetInt(int p1, int p2 = 0, int p3 = 0, int p4 = 0, int p5 = 0)
        {
            IntParam1 = p1;
            IntParam2 = p2;
            IntParam3 = p3;
            IntParam4 = p4;
            IntParam5 = p5;
            return this;
        }

        public BaseParams SetFloat(float p1)
        {
            FloatParam1 = p1;
            return this;
        }

        /// <summary>
        /// Strings left out become null, so SetString(a) also clears StringParam2 to StringParam5.
        /// </summary>
        public BaseParams SetString(string p1, string p2 = null, string p3 = null, string p4 = null, string p5 = null)
        {
            StringParam1 = p1;
            StringParam2 = p2;
            StringParam3 = p3;
            StringParam4 = p4;
            StringParam5 = p5;
            return this;
        }

        /// <summary>
        /// Passing one action clears ActionParam2.
        /// </summary>
        public BaseParams SetAction(BaseAction action, BaseAction action2 = null)
        {
            ActionParam1 = action;
            ActionParam2 = action2;
            return this;
        }
    }
}
