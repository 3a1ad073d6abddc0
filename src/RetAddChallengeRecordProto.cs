/*
 * Reads nothing from the reply: whether the body is empty or not, the callback always receives a
 * default, field-less record.
 */
using PridaVia;
using LitJson;
using UnityEngine;


public struct RetAddChallengeRecordProto
{
    public static void GetEntity(string value, BaseAction<RetAddChallengeRecordProto> onComplete)
    {
        RetAddChallengeRecordProto entity = new RetAddChallengeRecordProto();
        if (!string.IsNullOrEmpty(value))
        {

        }
        if (onComplete != null)
        {
            onComplete(entity);
        }
    }
}
