/*
 * Reads the two totals, hits and time, as integers from the reply and passes them on; an empty
 * body gives 0 for both.
 */
using PridaVia;
using LitJson;

public struct RetGameRecordTotalProto
{
    public int TotalHits;
    public int TotalTime;

    public static void GetEntity(string value, BaseAction<RetGameRecordTotalProto> onComplete)
    {
        RetGameRecordTotalProto info = new RetGameRecordTotalProto();
        if (!string.IsNullOrEmpty(value))
        {
            JsonData data = JsonMapper.ToObject(value);
            // Both keys must be present and hold integer text.
            info.TotalHits = int.Parse(data["totalHits"].ToString());
            info.TotalTime = int.Parse(data["totalTime"].ToString());
        }
        if (onComplete != null)
        {
            onComplete(info);
        }
    }
}
