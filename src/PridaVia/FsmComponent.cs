/*
 * Creates and destroys state machines through one FsmManager built in OnAwake and disposed in
 * ShutDown.
 */
namespace PridaVia
{
    /// <summary>
    /// 有限状态机组件
    /// </summary>
    public class FsmComponent : ADBaseComponent
    {
        private FsmManager mFsmManager;

        /// <summary>
        /// The next id handed to Create. It starts at 0 and only increases, so the first machine
        /// gets 0 and the second gets 1, and ids are not reused after DestroyFsm.
        /// </summary>
        private int mTmpFsmId;

        protected override void OnAwake()
        {
            base.OnAwake();
            mFsmManager = new FsmManager();
        }

        /// <summary>
        /// 创建一个完整的状态机
        /// </summary>
        /// <typeparam name="T">所有者类型</typeparam>
        /// <param name="states">状态集合</param>
        /// <param name="owner">所有者实例</param>
        /// <returns></returns>
        public Fsm<T> Create<T>(T owner, FsmState<T>[] states) where T : class
        {
            return mFsmManager.Create(mTmpFsmId++, owner, states);
        }

        /// <summary>
        /// 销毁指定有限状态机
        /// </summary>
        /// <param name="fsmId">指定有限状态机Id</param>
        public void DestroyFsm(int fsmId)
        {
            mFsmManager.DestroyFsm(fsmId);
        }

        public override void ShutDown()
        {
            mFsmManager.Dispose();
        }
    }
}
