/*
 * Launch procedure that asks the server for channel configuration and moves to the preload
 * procedure once the reply is applied. The init request carries the local channel id and inner
 * version. OnWebAccountInit unwraps the RetValue and RetInitProto layers and copies server time,
 * source URL, store address, TD settings and inner version into the current channel config. A
 * transport error, an error flag or an exception while parsing hides the launch panel and resends
 * the request after three seconds, with no limit on attempts.
 */
using System;
using System.Collections;
using PridaVia;
using PridaVia.Manager;
using UnityEngine;

namespace PridaVia
{
    public class ProcedureLaunch:ProcedureBase
    {
        public override void OnEnter()
        {
            base.OnEnter();
            SendInitRequest();
        }

        private void SendInitRequest()
        {
            GameEntry.Http.SendProto(new InitProto()
            {
                ChannelId = GameEntry.Data.ChannelId,
                InnerVersion = GameEntry.Data.InnerVersion,
            }, OnWebAccountInit);
        }

        private void OnWebAccountInit(HttpCallBackArgs args)
        {
            if (!args.HasError)
            {
                try
                {
                    // Exceptions thrown while parsing fall into the catch below and take the same
                    // retry path as a server error.
                    RetValue retValue = RetValue.GetEntity(args.Value);
                    if (!retValue.HasError)
                    {
                        RetInitProto.GetEntity(retValue.Value, (proto) =>
                        {
                            GameEntry.Data.Sys.CurrChannelConfig.ServerTime =proto.ServerTime;
                            GameEntry.Data.Sys.ServerTime = proto.ServerTime;
                            GameEntry.Data.Sys.CurrChannelConfig.SourceUrl = proto.SourceUrl;
                            GameEntry.Data.Sys.CurrChannelConfig.StoreAddress = proto.StoreAddress;
                            GameEntry.Data.Sys.CurrChannelConfig.TDAppId = proto.TDAppId;
                            GameEntry.Data.Sys.CurrChannelConfig.IsOpenTD =proto.IsOpenTD;
                            GameEntry.Data.Sys.CurrChannelConfig.InnerVersion =proto.InnerVersion;
                            // The channel id is taken from local data, not from the server reply.
                            GameEntry.Data.Sys.CurrChannelConfig.ChannelId = GameEntry.Data.ChannelId;
                            GameEntry.Log(LogCategory.RESOURCE,"RealSourceUrl=>"+GameEntry.Data.Sys.CurrChannelConfig.RealSourceUrl);
                            // The state change is the last step, so the preload procedure starts
                            // with the config already filled in.
                            GameEntry.Procedure.ChangeState(ProcedureState.Preload);
                        });
                    }
                    else
                    {
                        GameEntry.Event.CommonEvent.Dispatch(CommonEventId.HideLaunchPanel);
                        StartRetryCoroutine();
                    }
                }
                catch (Exception e)
                {
                    GameEntry.LogError(e.StackTrace);
                    GameEntry.Event.CommonEvent.Dispatch(CommonEventId.HideLaunchPanel);
                    StartRetryCoroutine(); // 启动延迟重试
                }
            }
            else
            {
                GameEntry.Event.CommonEvent.Dispatch(CommonEventId.HideLaunchPanel);
                StartRetryCoroutine(); // 启动延迟重试
            }
        }

        private void StartRetryCoroutine()
        {
            // The retry runs on GameEntry.Http's coroutine host, and each failure schedules one
            // new attempt.
            GameEntry.Http.StartCoroutine(RetryAfterDelay(3f));
        }

        private IEnumerator RetryAfterDelay(float delaySeconds)
        {
            yield return new WaitForSeconds(delaySeconds);
            SendInitRequest();
        }
    }
}
