/*
 * Reads nothing from the reply: for any body, empty or not, the callback always receives a default
 * record with no fields.
 */
using PridaVia;
using LitJson;
using UnityEngine;


public struct RetAddHitNailRecordProto
{
    public static void GetEntity(string value, BaseAction<RetAddHitNailRecordProto> onComplete)
    {
        RetAddHitNailRecordProto entity = new RetAddHitNailRecordProto();
        if (!string.IsNullOrEmpty(value))
        {

        }
        if (onComplete != null)
        {
            onComplete(entity);
        }
    }
}
