using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace PridaVia
{
    /// <summary>
    /// Reads data/Localization/&lt;language&gt;.json of the current language when first asked, since
    /// it is created before the language is known. A missing key gives the key itself.
    /// </summary>
    public class LocalizationManager : ManagerBase
    {
        private Dictionary<string, string> mStrings;
        private Language mLoadedLanguage;

        public string GetString(string key, params object[] args)
        {
            Language language = GameEntry.Localization.CurrLanguage;
            if (mStrings == null || mLoadedLanguage != language)
            {
                mLoadedLanguage = language;
                mStrings = new Dictionary<string, string>();
                string path = Path.Combine(AppContext.BaseDirectory, "data", "Localization", language + ".json");
                JsonData data = JsonMapper.ToObject(File.ReadAllText(path));
                foreach (string k in data.Keys)
                {
                    mStrings[k] = data[k].ToString();
                }
            }
            string value;
            if (!mStrings.TryGetValue(key, out value))
            {
                return key;
            }
            return args != null && args.Length > 0 ? string.Format(value, args) : value;
        }
    }
}
