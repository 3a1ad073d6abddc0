using System;

namespace PridaVia
{
    /// <summary>
    /// Channel settings from the server and the texts of the server's error codes.
    /// </summary>
    public class SysData : IDisposable
    {
        public ChannelConfig CurrChannelConfig { get; private set; } = new ChannelConfig();

        public long ServerTime;

        /// <summary>
        /// The text of a server error code in the current language, from the Sys_Code table; the
        /// code itself when the table has no row for it.
        /// </summary>
        public string GetSysCodeContent(int sysCode)
        {
            Sys_CodeEntity entity = GameEntry.DataTable.DataTableManager.Sys_Code.Get(sysCode);
            if (entity == null)
            {
                return sysCode.ToString();
            }
            return GameEntry.Localization.CurrLanguage == Language.English ? entity.English : entity.Chinese;
        }

        public void Dispose()
        {
        }
    }

    public class ChannelConfig
    {
        public ushort ChannelId;
        public ushort InnerVersion;
        public long ServerTime;
        public string SourceUrl;
        public string StoreAddress;
        public string TDAppId;
        public bool IsOpenTD;

        /// <summary>
        /// SourceUrl ending with a slash, because paths are joined to it with no separator.
        /// </summary>
        public string RealSourceUrl
        {
            get { return string.IsNullOrEmpty(SourceUrl) || SourceUrl.EndsWith("/") ? SourceUrl : SourceUrl + "/"; }
        }
    }
}
