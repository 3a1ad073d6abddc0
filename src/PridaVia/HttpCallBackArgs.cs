using System;

namespace PridaVia
{
    public delegate void HttpSendDataCallBack(HttpCallBackArgs args);

    /// <summary>
    /// Result of one request: on success Value is the raw reply body, on error a readable message.
    /// </summary>
    public class HttpCallBackArgs
    {
        public bool HasError;
        public string Value;
    }

    public static class HttpCallBackArgsExt
    {
        /// <summary>
        /// The same as RetValue.Pass, called on the args.
        /// </summary>
        public static void Pass(this HttpCallBackArgs args, Action<string> onComplete, Action onFailed = null)
        {
            RetValue.Pass(args, onComplete, onFailed);
        }
    }
}
