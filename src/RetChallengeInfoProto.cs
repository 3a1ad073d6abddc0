/*
 * Reads a challenge's details from the reply, where any field may be missing or null: numeric
 * fields fall back to 0 and text fields to an empty string. A parsed reply therefore never leaves
 * a URL or name null, but an empty body skips parsing and leaves them null. The callback runs
 * either way.
 */
using PridaVia;
using LitJson;
using UnityEngine;

public struct RetChallengeInfoProto
{
    public int Level;
    public int CourseId;
    public int CourseType;
    public int MusicId;
    public int GameType;
    public string MidiFileUrl;
    public string MusicFileUrl;
    public string MusicName;
    public int TimeUnit;
    public int Id;


    public static void GetEntity(string value, BaseAction<RetChallengeInfoProto> onComplete)
    {
        RetChallengeInfoProto info = new RetChallengeInfoProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // Both checks are needed, since ContainsKey covers an absent key and the null test
            // covers a key whose JSON value is null. A present value must read as an integer for
            // int.Parse.
            info.CourseId = data.ContainsKey("courseId") && data["courseId"] != null ? int.Parse(data["courseId"].ToString()) : 0;
            info.CourseType = data.ContainsKey("courseType") && data["courseType"] != null ? int.Parse(data["courseType"].ToString()) : 0;
            info.GameType = data.ContainsKey("gameType") && data["gameType"] != null ? int.Parse(data["gameType"].ToString()) : 0;
            info.Level = data.ContainsKey("level") && data["level"] != null ? int.Parse(data["level"].ToString()) : 0;
            info.MusicId = data.ContainsKey("musicId") && data["musicId"] != null ? int.Parse(data["musicId"].ToString()) : 0;
            info.MidiFileUrl = data.ContainsKey("midiFileUrl") && data["midiFileUrl"] != null ? data["midiFileUrl"].ToString() : "";
            info.MusicFileUrl = data.ContainsKey("musicFileUrl") && data["musicFileUrl"] != null ? data["musicFileUrl"].ToString() : "";
            info.MusicName = data.ContainsKey("musicName") && data["musicName"] != null ? data["musicName"].ToString() : "";
            info.TimeUnit = data.ContainsKey("timeUnit") && data["timeUnit"] != null ? int.Parse(data["timeUnit"].ToString()) : 0;
            info.Id = data.ContainsKey("id") && data["id"] != null ? int.Parse(data["id"].ToString()) : 0;


        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
