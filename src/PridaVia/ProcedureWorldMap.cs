/*
 * World-map procedure whose enter and leave steps only run the base implementations.
 */
using PridaVia;

namespace PridaVia
{
    public class ProcedureWorldMap:ProcedureBase
    {
        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void OnLeave()
        {
            base.OnLeave();
        }
    }
}
