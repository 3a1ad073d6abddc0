/*
 * Reads per-platform version numbers and download URLs from entries keyed "0" up to totalSize
 * minus one into a single VersionItem.
 */
using PridaVia;
using LitJson;
using UnityEngine;

public struct RetGetVersionProto
{
    [System.Serializable]
    public struct VersionItem
    {
        public string androidVersion;
        public string androidUrl;
        public string pcVersion;
        public string pcUrl;
        public string iosVersion;
        public string iosUrl;
        public string macVersion;
        public string macUrl;
        public string jshVersion;
        public string jshUrl;
    }
    public VersionItem item;
    public static void GetEntity(string value, BaseAction<RetGetVersionProto> onComplete)
    {
        RetGetVersionProto info = new RetGetVersionProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // The count is read from totalSize here, not from size as in the list replies.
            int totalSize = int.Parse(data["totalSize"].ToString());
            for (int i = 0; i < totalSize; i++)
            {
                // Each pass replaces item, so only the last entry is kept: with totalSize 3 item
                // holds data["2"], and with totalSize 0 it stays default.
                info.item = JsonMapper.ToObject<VersionItem>(data[i.ToString()].ToJson());

            }
        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
