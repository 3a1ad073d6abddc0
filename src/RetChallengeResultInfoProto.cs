/*
 * Pulls only the id out of a challenge-result reply, using 0 when the key is missing or null, and
 * always hands the record to the callback.
 */
using PridaVia;
using LitJson;
using UnityEngine;

public struct RetChallengeResultInfoProto {
    public int Id;

    public static void GetEntity(string value, BaseAction<RetChallengeResultInfoProto> onComplete) {
        RetChallengeResultInfoProto info = new RetChallengeResultInfoProto();
        if (!string.IsNullOrEmpty(value)) {
            JsonData data = JsonMapper.ToObject(value);
            info.Id = data.ContainsKey("id") && data["id"] != null ? int.Parse(data["id"].ToString()) : 0;
        }
        if (onComplete != null) {
            onComplete(info);
        }
    }
}
