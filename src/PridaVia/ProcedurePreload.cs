/*
 * Preload procedure that loads all data tables while driving a smoothed progress value for
 * PreloadProgress listeners. The value climbs at 40 units per second but is held near 99 until
 * every table has reported in and a timer raises the target to 100. On reaching 100 it returns the
 * pooled params and dispatches PreloadComplete. It then moves to log-on unless the cached
 * quick-login flag is set. Listeners added in OnEnter are removed in OnLeave.
 */
using PridaVia.Manager;
using UnityEngine;

namespace PridaVia
{
    public class ProcedurePreload:ProcedureBase
    {
        private float mTargetProgress;
        private float mCurrProgress;
        private bool mLoadCompleted = false;
        private BaseParams mPreloadParams = null;
        public override void OnEnter()
        {
            base.OnEnter();
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.LoadOneDataTableComplete,OnLoadOneDataTabelComplete);
            GameEntry.Event.CommonEvent.AddEventListener(CommonEventId.LoadDataTableComplete,OnLoadDataTableComplete);
            GameEntry.Log(LogCategory.NORMAL,"预加载开始");
            mPreloadParams = GameEntry.Pool.DequeueClassObject<BaseParams>();
            mPreloadParams.Reset();
            GameEntry.Event.CommonEvent.Dispatch(CommonEventId.PreloadStart);
            // 99 is the cap while tables load; only OnLoadDataTableComplete lifts it to 100.
            mTargetProgress = 99;
            GameEntry.DataTable.LoadDataTableAsync();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // Progress increments while it is at or below the target, so it can overshoot
            // slightly. For example, 98.9 plus 0.8 gives 99.7, which then waits in the else branch
            // until the target becomes 100.
            if (mCurrProgress <= mTargetProgress)
            {
                mCurrProgress +=Time.deltaTime*40;
                mPreloadParams.FloatParam1 = mCurrProgress;
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.PreloadProgress,mPreloadParams);
            }
            else
            {
                // Clamps the overshoot back to exactly 100 before the final progress event.
                if (mCurrProgress >= 100)
                {
                    mCurrProgress = 100;
                    mPreloadParams.FloatParam1 = mCurrProgress;
                    GameEntry.Event.CommonEvent.Dispatch(CommonEventId.PreloadProgress,mPreloadParams);
                    GameEntry.Log(LogCategory.NORMAL,"预加载完毕");
                    GameEntry.Pool.EnqueueClassObject(mPreloadParams);
                    GameEntry.Event.CommonEvent.Dispatch(CommonEventId.PreloadComplete);
                    if (!GameEntry.Data.Cache.IsQuickLogin)
                    {
                        GameEntry.Procedure.ChangeState(ProcedureState.LogOn);
                    }
                }
            }
        }

        public override void OnLeave()
        {
            base.OnLeave();
            GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.LoadOneDataTableComplete,OnLoadOneDataTabelComplete);
            GameEntry.Event.CommonEvent.RemoveEventListenr(CommonEventId.LoadDataTableComplete,OnLoadDataTableComplete);
        }

        private void OnLoadOneDataTabelComplete(object userData)
        {
            GameEntry.Log(LogCategory.RESOURCE,"表格=>{0} 加载完毕",userData);
            GameEntry.DataTable.DataTableManager.CurrLoadTableCount++;
            // Completion is found by comparing the shared counter with TotalTableCount, so the
            // counter must start from zero for each preload.
            if (GameEntry.DataTable.DataTableManager.CurrLoadTableCount==GameEntry.DataTable.DataTableManager.TotalTableCount)
            {
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.LoadDataTableComplete);
            }
        }

        private void OnLoadDataTableComplete(object userData)
        {
            GameEntry.Log(LogCategory.NORMAL,"加载所有表完毕");
            //创建计时器 延迟一秒
            GameEntry.Time.CreateTimeAction().Init(1, 0, 0, null, null, () =>
            {
                mTargetProgress = 100;
            }).Run();
        }
    }
}
