/*
 * Reads FAQ entries from an object keyed "0" through size minus one and numbers each by its
 * position before passing the list to the callback.
 */
using PridaVia;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public struct RetFindFAQProto {
    public int MsgCode;
    public int Size;
    public List<RetFindFAQProto.FAQItem> FAQList;

    [System.Serializable]
    public struct FAQItem {
        public int FAQId;
        public int type;
        public string typeName;
        public string answer;
        public string question;
    }

    public static void GetEntity(string value, BaseAction<RetFindFAQProto> onComplete) {
        RetFindFAQProto info = new RetFindFAQProto();
        if (!string.IsNullOrEmpty(value)) {
            JsonData data = JsonMapper.ToObject(value);
            // A body that is not an object leaves Size 0 and FAQList null.
            if (data.IsObject) {
                info.Size = int.Parse(data["size"].ToString());
                info.FAQList = new List<FAQItem>();
                for (int i = 0; i < info.Size; i++) {
                    FAQItem faqItem = new FAQItem();
                    faqItem = JsonMapper.ToObject<FAQItem>(data[i.ToString()].ToJson());
                    // FAQId is set from the loop index, replacing any mapped value, so with size 3
                    // the ids are 0, 1 and 2 in reply order.
                    faqItem.FAQId = i;
                    info.FAQList.Add(faqItem);
                }
            }
        }
        if (onComplete != null) {
            onComplete(info);
        }
    }
}
