using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PridaVia
{
    /// <summary>
    /// Loads the data tables, one a frame, from JSON files under DataTableComponent.LocalFilePath
    /// (relative to the program folder), and dispatches LoadOneDataTableComplete with the table
    /// name after each.
    /// </summary>
    public class DataTableManager : ManagerBase, IDisposable
    {
        public Sys_UIForm Sys_UIForm { get; private set; } = new Sys_UIForm();

        public Sys_Sound Sys_Sound { get; private set; } = new Sys_Sound();

        public Sys_Code Sys_Code { get; private set; } = new Sys_Code();

        public FlappyBird FlappyBird { get; private set; } = new FlappyBird();

        public int CurrLoadTableCount { get; set; }

        public int TotalTableCount
        {
            get { return AllTables().Length; }
        }

        private DataTableBase[] AllTables()
        {
            return new DataTableBase[] { Sys_UIForm, Sys_Sound, Sys_Code, FlappyBird };
        }

        public void LoadDataTableAsync()
        {
            GameEntry.DataTable.StartCoroutine(LoadDataTables());
        }

        private IEnumerator LoadDataTables()
        {
            foreach (DataTableBase table in AllTables())
            {
                yield return null;
                string path = Path.Combine(AppContext.BaseDirectory, GameEntry.DataTable.LocalFilePath, table.TableName + ".json");
                table.Load(JsonMapper.ToObject(File.ReadAllText(path)));
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.LoadOneDataTableComplete, table.TableName);
            }
        }

        public void Dispose()
        {
            foreach (DataTableBase table in AllTables())
            {
                table.Clear();
            }
        }
    }

    public abstract class DataTableBase
    {
        public abstract string TableName { get; }

        internal abstract void Load(JsonData rows);

        internal abstract void Clear();
    }

    /// <summary>
    /// A table of rows by Id; each row is a JSON object whose keys are the entity's fields.
    /// </summary>
    public abstract class DataTableBase<T> : DataTableBase where T : class
    {
        private Dictionary<int, T> mEntities = new Dictionary<int, T>();

        public override string TableName
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// Null when the table has no row with the id.
        /// </summary>
        public T Get(int id)
        {
            T entity;
            mEntities.TryGetValue(id, out entity);
            return entity;
        }

        internal override void Load(JsonData rows)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                mEntities[int.Parse(rows[i]["Id"].ToString())] = ParseRow(rows[i]);
            }
        }

        internal override void Clear()
        {
            mEntities.Clear();
        }

        /// <summary>
        /// The rows in the order of the file.
        /// </summary>
        protected IEnumerable<T> Entities
        {
            get { return mEntities.Values; }
        }

        protected abstract T ParseRow(JsonData row);
    }
}
