/// <summary>
/// Turns a JSON reply into an error flag plus either a value string or an error code, and routes
/// HTTP callback results. Pass checks the transport error on args first, then the parsed HasError.
/// On success it hands Value to onComplete. On a parsed error it logs the code, opens a tip form
/// and calls onFailed. On a transport error it shows args.Value as a tip and calls onFailed. An
/// empty reply parses to default, so onComplete then receives null.
/// </summary>
public struct RetValue {
    public bool HasError;
    public int ErrorCode;
    public string Value;
    public static RetValue GetEntity(string value) {
        RetValue ret = default(RetValue);
        if (!string.IsNullOrEmpty(value)) {
            LitJson.JsonData data = LitJson.JsonMapper.ToObject(value);
            ret.HasError = bool.Parse(data["HasError"].ToString());
            if (!ret.HasError) {
                ret.Value = data["Value"].ToString();
            } else {
                ret.ErrorCode = int.Parse(data["ErrorCode"].ToString());
            }
        }
        return ret;
    }
    public static void Pass(PridaVia.HttpCallBackArgs args, System.Action<string> onComplete, System.Action onFailed = null) {
        if (!args.HasError) {
            var val = GetEntity(args.Value);
            if (!val.HasError) {
                if (onComplete != null) {
                    onComplete(val.Value);
                }
            } else {
                PridaVia.GameEntry.LogError(val.ErrorCode.ToString());
                PridaVia.GameEntry.UI.OpenTipFormBySysCode(val.ErrorCode, 1f, null);
                if (onFailed != null) {
                    onFailed();
                }
            }
        } else {
            PridaVia.GameEntry.UI.OpenTipForm(args.Value, 1f, null);
            if (onFailed != null) {
                onFailed();
            }
        }
    }
}
