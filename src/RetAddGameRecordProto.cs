/*
 * Reads nothing from the reply: empty body or not, the callback always receives a default record
 * that has no fields.
 */
using PridaVia;
using LitJson;
using UnityEngine;


public struct RetAddGameRecordProto
{
    public static void GetEntity(string value, BaseAction<RetAddGameRecordProto> onComplete)
    {
        RetAddGameRecordProto entity = new RetAddGameRecordProto();
        if (!string.IsNullOrEmpty(value))
        {

        }
        if (onComplete != null)
        {
            onComplete(entity);
        }
    }
}
