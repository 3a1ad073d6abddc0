/*
 * Chooses the current language once, in Awake, and forwards string lookups to a
 * LocalizationManager. A value saved in PlayerPrefs under CommonConst.Language wins; without one,
 * the device's system language decides. Only English and Chinese can result, and CurrLanguage is
 * read-only to other code.
 */
using UnityEngine;


namespace PridaVia
{
    /// <summary>
    /// 本地化组件，用于语言的读取
    /// </summary>
    public class LocalizationComponent : ADBaseComponent
    {
        /// <summary>
        /// Holds English until Init runs in Awake.
        /// </summary>
        Language currLanguage = Language.English;
        public Language CurrLanguage //当前的语言
        {
            get
            {
                return currLanguage;
            }
        }
        private LocalizationManager mLocalizationManager;
        protected override void OnAwake()
        {
            base.OnAwake();         
            mLocalizationManager = new LocalizationManager();
            Init();
        }

        public override void ShutDown()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Init()
        {
            // No saved choice: an English system language gives English, and any other system
            // language falls back to Chinese.
            if (!PlayerPrefs.HasKey(CommonConst.Language))
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        currLanguage = Language.English;
                        break;
                    default:
                        currLanguage = Language.Chinese;
                        break;
                }
            }
            else
            {
                // Only the exact, case-sensitive string "English" selects English; "english" or
                // any other stored value selects Chinese.
                if (PlayerPrefs.GetString(CommonConst.Language) == "English")
                {
                    currLanguage = Language.English;
                }
                else
                {
                    currLanguage = Language.Chinese;
                }

            }
        }

        /// <summary>
        /// The key and format arguments go to the manager; currLanguage is not passed along here.
        /// </summary>
        public string GetString(string key,params object[] args)
        {
            return mLocalizationManager.GetString(key, args);
        }
    }
}
