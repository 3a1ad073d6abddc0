namespace PridaVia
{
    /// <summary>
    /// Game level procedure, entered while a song is played. Entering and leaving only run the
    /// base behaviour.
    /// </summary>
    public class ProcedureGameLevel : ProcedureBase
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
