/*
 * Wraps an HttpManager as an updatable core component. Awake registers it for updates and creates
 * the manager, OnUpdate passes each tick to the manager, and ShutDown removes the update
 * registration again. The three SendData variants all reach the same manager call and differ only
 * in the loading-indicator flag: caller's choice, forced on, or forced off. SendProto bypasses the
 * manager and lets the proto object send itself. RealWebAccount chooses between the two inspector
 * URLs by the test flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PridaVia
{
    public class HttpComponent : ADBaseComponent, IUpdateComponent
    {
        [SerializeField]
        [Header("正式账号服务器url")]
        private string WebAccountUrl;

        [SerializeField]
        [Header("测试账号服务器url")]
        private string TestWebAccountUrl;

        [SerializeField]
        [Header("是否测试环境")]
        private bool IsTest = false;

        /// <summary>
        /// Returns TestWebAccountUrl when IsTest is checked in the inspector, otherwise
        /// WebAccountUrl; nothing else in this class reads either URL.
        /// </summary>
        public string RealWebAccount
        {
            get
            {
                if (IsTest)
                {
                    return TestWebAccountUrl;
                }
                else
                {
                    return WebAccountUrl;
                }
            }
        }

        private HttpManager mHttpManager;

        protected override void OnAwake()
        {
            base.OnAwake();
            // Pairs with RemoveUpdateComponent in ShutDown.
            GameEntry.RegisterUpdateComponent(this);
            // Every send method and OnUpdate dereference mHttpManager, so they rely on Awake
            // having run first.
            mHttpManager = new HttpManager();
        }
        public void SendData(string url, HttpSendDataCallBack callBack, bool isShowLoading = false, bool isPost = false, bool isGetData = false, Dictionary<string, object> dict = null)
        {
            mHttpManager.SendData(url, callBack, isShowLoading, isPost, isGetData, dict);
        }

        /// <summary>
        /// Calls without an explicit loading flag land here and always pass true, so the loading
        /// indicator is shown.
        /// </summary>
        public void SendData(string url, HttpSendDataCallBack callBack, bool isPost = false, bool isGetData = false, Dictionary<string, object> dict = null)
        {
            mHttpManager.SendData(url, callBack, true, isPost, isGetData, dict);
        }
        /// <summary>
        /// Same request with the loading indicator off; without the flags it is a GET.
        /// </summary>
        public void SendDataNoneBlocking(string url, HttpSendDataCallBack callBack, bool isPost = false, bool isGetData = false, Dictionary<string, object> dict = null)
        {
            mHttpManager.SendData(url, callBack, false, isPost, isGetData, dict);
        }

        /// <summary>
        /// Does not touch mHttpManager or the loading flag; the proto object sends itself with the
        /// given callback.
        /// </summary>
        public void SendProto(WebProto webProto, HttpSendDataCallBack callback)
        {
            webProto.Send(callback);
        }

        public override void ShutDown()
        {
            GameEntry.RemoveUpdateComponent(this);
        }

        /// <summary>
        /// Passes the tick straight to the manager, which needs it to make progress between calls.
        /// </summary>
        public void OnUpdate()
        {
            mHttpManager.OnUpdate();
        }
    }
}
