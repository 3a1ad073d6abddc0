/*
 * Parses each JSON row of the error-code table into an entity with its id and both language texts,
 * which SysData.GetSysCodeContent reads.
 */
using LitJson;

namespace PridaVia
{
    /// <summary>
    /// Text of a server error code, in both languages.
    /// </summary>
    public class Sys_CodeEntity
    {
        public int Id;
        public string Chinese;
        public string English;
    }

    public class Sys_Code : DataTableBase<Sys_CodeEntity>
    {
        protected override Sys_CodeEntity ParseRow(JsonData row)
        {
            // int.Parse throws on a non-numeric Id.
            return new Sys_CodeEntity()
            {
                Id = int.Parse(row["Id"].ToString()),
                Chinese = row["Chinese"].ToString(),
                English = row["English"].ToString()
            };
        }
    }
}
