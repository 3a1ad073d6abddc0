namespace PridaVia
{
    /// <summary>
    /// 流程状态; the order matches the states array of ProcedureComponent.
    /// </summary>
    public enum ProcedureState : byte
    {
        Launch,
        Preload,
        LogOn,
        WorldMap,
        GameLevel
    }

    /// <summary>
    /// Base of every procedure.
    /// </summary>
    public abstract class ProcedureBase : FsmState<ProcedureComponent>
    {
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Log(LogCategory.NORMAL, "进入流程 " + GetType().Name);
        }
    }

    /// <summary>
    /// Runs the procedures as a state machine on the FsmComponent beside it, starting in Launch
    /// once every component has woken.
    /// </summary>
    public class ProcedureComponent : ADBaseComponent, IUpdateComponent
    {
        private Fsm<ProcedureComponent> mProcedureFsm;

        protected override void OnAwake()
        {
            base.OnAwake();
            GameEntry.RegisterUpdateComponent(this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            FsmState<ProcedureComponent>[] states = new FsmState<ProcedureComponent>[]
            {
                new ProcedureLaunch(),
                new ProcedurePreload(),
                new ProcedureLogOn(),
                new ProcedureWorldMap(),
                new ProcedureGameLevel()
            };
            mProcedureFsm = GetComponent<FsmComponent>().Create(this, states);
            ChangeState(ProcedureState.Launch);
        }

        public void ChangeState(ProcedureState state)
        {
            mProcedureFsm.ChangeState((byte)state);
        }

        public void OnUpdate()
        {
            if (mProcedureFsm != null)
            {
                mProcedureFsm.OnUpdate();
            }
        }

        public override void ShutDown()
        {
            GameEntry.RemoveUpdateComponent(this);
        }
    }
}
