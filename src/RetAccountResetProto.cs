/*
 * Parses the account-reset reply into a success flag and, only on failure, a message code, then
 * always calls back, with defaults when the body is empty.
 */
using PridaVia;
using LitJson;
using UnityEngine;


public struct RetAccountResetProto {
    public bool IsSuccess;
    public int MsgCode;

    public static void GetEntity(string value, BaseAction<RetAccountResetProto> onComplete) {
        RetAccountResetProto info = new RetAccountResetProto();
        if (!string.IsNullOrEmpty(value)) {
            JsonData data = JsonMapper.ToObject(value);
            // Only the text "1" counts as success.
            info.IsSuccess = data["IsSuccess"].ToString() == "1";
            if (!info.IsSuccess) {
                info.MsgCode = int.Parse(data["MsgCode"].ToString());

            }
        }

        if (onComplete != null) {
            onComplete(info);
        }
    }
}
