/*
 * Owns the DataTableManager: it is created in OnAwake, disposed in ShutDown, and
 * LoadDataTableAsync forwards to it. AudioComponent reads its Sys_Sound table when playing an
 * effect by id.
 */
using UnityEngine;

namespace PridaVia
{
    /// <summary>
    /// 数据表组件
    /// </summary>
    public class DataTableComponent : ADBaseComponent
    {
        [Header("本地数据表路径路径")]
        public string LocalFilePath;

        /// <summary>
        /// 数据表管理器
        /// </summary>
        public DataTableManager DataTableManager { get; private set; }

        protected override void OnAwake()
        {
            base.OnAwake();
            this.DataTableManager = new DataTableManager();
        }

        public override void ShutDown()
        {
            this.DataTableManager.Dispose();
        }

        public void LoadDataTableAsync()
        {
            this.DataTableManager.LoadDataTableAsync();
        }

    }
}
