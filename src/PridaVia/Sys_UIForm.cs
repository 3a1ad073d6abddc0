/*
 * Parses each JSON row of the UI form table into an entity naming the prefab, its group and two
 * integer flags for layering and locking.
 */
using LitJson;

namespace PridaVia
{
    public class Sys_UIFormEntity
    {
        public int Id;
        /// <summary>Prefab name under ResourceComponent.UIFormPath</summary>
        public string Name;
        public byte UIGroupId;
        /// <summary>1: the sorting order is not managed</summary>
        public int DisableUILayer;
        /// <summary>1: never destroyed by CloseAllForm</summary>
        public int IsLock;
    }

    public class Sys_UIForm : DataTableBase<Sys_UIFormEntity>
    {
        protected override Sys_UIFormEntity ParseRow(JsonData row)
        {
            // UIGroupId goes through byte.Parse, which throws for values outside 0..255.
            return new Sys_UIFormEntity()
            {
                Id = int.Parse(row["Id"].ToString()),
                Name = row["Name"].ToString(),
                UIGroupId = byte.Parse(row["UIGroupId"].ToString()),
                DisableUILayer = int.Parse(row["DisableUILayer"].ToString()),
                IsLock = int.Parse(row["IsLock"].ToString())
            };
        }
    }
}
