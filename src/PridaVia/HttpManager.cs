/*
 * Sends HTTP requests and delivers their results on the main thread. SendData builds the request,
 * returns the argument dictionary to the pool and adds the saved token. It counts loading requests
 * so the net-loading form opens on the first one, then starts the request and queues it. OnUpdate
 * must be called each frame. It polls the queue, closes the loading form when the last loading
 * request ends, disposes each finished request and passes the error text or the reply body to the
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

namespace PridaVia
{
    /// <summary>
    /// Sends requests with UnityWebRequest: GET when not posting (the protos build the query
    /// string), else a form POST of the dictionary. The saved token goes along as the
    /// Authorization header. Callbacks run on the main thread from OnUpdate.
    /// </summary>
    public class HttpManager : ManagerBase
    {
        private class HttpRoutine
        {
            public UnityWebRequest Request;
            public HttpSendDataCallBack CallBack;
            public bool IsShowLoading;
        }

        /// <summary>
        /// Pending requests in send order; a node leaves only when its request is done.
        /// </summary>
        private LinkedList<HttpRoutine> mRoutines = new LinkedList<HttpRoutine>();
        /// <summary>
        /// Number of pending requests that asked for the loading form; the form is meant to be open
        /// while this is above zero.
        /// </summary>
        private int mLoadingCount;

        public void SendData(string url, HttpSendDataCallBack callBack, bool isShowLoading, bool isPost, bool isGetData, Dictionary<string, object> dict)
        {
            UnityWebRequest request;
            if (isPost)
            {
                WWWForm form = new WWWForm();
                if (dict != null)
                {
                    foreach (KeyValuePair<string, object> pair in dict)
                    {
                        // Null values are left out of the form. Other values are written with the
                        // invariant culture, so 1.5 is sent as "1.5" whatever the device locale.
                        if (pair.Value != null)
                        {
                            form.AddField(pair.Key, Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                        }
                    }
                }
                request = UnityWebRequest.Post(url, form);
            }
            else
            {
                request = UnityWebRequest.Get(url);
            }
            if (dict != null)
            {
                // The dictionary goes back to the pool once its values are read, so the caller
                // must not use it after this call.
                GameEntry.Pool.EnqueueClassObject(dict);
            }
            if (PlayerPrefs.HasKey(CommonConst.Authorization))
            {
                request.SetRequestHeader("Authorization", PlayerPrefs.GetString(CommonConst.Authorization));
            }
            // The post-increment compares the old count, so only the request that takes the count
            // from 0 to 1 opens the form.
            if (isShowLoading && mLoadingCount++ == 0)
            {
                // The form opens asynchronously; if every request finished before it appeared, it
                // closes again once it has started.
                GameEntry.UI.OpenUIForm(UIFormId.UINetLoading, null, (form) =>
                {
                    if (mLoadingCount == 0)
                    {
                        GameEntry.Http.StartCoroutine(CloseNetLoading());
                    }
                });
            }
            request.SendWebRequest();
            mRoutines.AddLast(new HttpRoutine() { Request = request, CallBack = callBack, IsShowLoading = isShowLoading });
        }

        private IEnumerator CloseNetLoading()
        {
            yield return null;
            if (mLoadingCount == 0)
            {
                GameEntry.UI.CloseUIForm(UIFormId.UINetLoading);
            }
        }

        public void OnUpdate()
        {
            LinkedListNode<HttpRoutine> node = mRoutines.First;
            while (node != null)
            {
                LinkedListNode<HttpRoutine> next = node.Next;
                HttpRoutine routine = node.Value;
                if (routine.Request.isDone)
                {
                    // Reading next before removing keeps the walk valid. The callback runs after
                    // removal and disposal, so new requests it sends are added at the tail.
                    mRoutines.Remove(node);
                    if (routine.IsShowLoading && --mLoadingCount == 0)
                    {
                        GameEntry.UI.CloseUIForm(UIFormId.UINetLoading);
                    }
                    HttpCallBackArgs args = new HttpCallBackArgs();
                    args.HasError = routine.Request.isNetworkError || routine.Request.isHttpError;
                    // The body is read before the Dispose below, which frees the download handler.
                    args.Value = args.HasError ? routine.Request.error : routine.Request.downloadHandler.text;
                    if (args.HasError)
                    {
                        GameEntry.LogError(routine.Request.url + " " + args.Value);
                    }
                    routine.Request.Dispose();
                    routine.CallBack?.Invoke(args);
                }
                node = next;
            }
        }
    }
}
