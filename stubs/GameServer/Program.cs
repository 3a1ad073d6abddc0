// Stand-in for the game's web server: routes and replies in the {"HasError","ErrorCode","Value"} envelope.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
var store = Store.Load(dataDir);
string pcVersion = builder.Configuration["pcVersion"];
if (pcVersion != null)
{
    foreach (var version in store.Catalog.Versions)
    {
        version["pcVersion"] = pcVersion;
    }
}

var app = builder.Build();
app.Use(async (context, next) =>
{
    Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
    await next();
});
app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(store.FilesDir), RequestPath = "/files" });

string[] getPost = { "GET", "POST" };

void Api(string path, string[] methods, Func<Call, Reply> handler)
{
    app.MapMethods(path, methods, async (HttpContext context) =>
    {
        var call = await Call.Read(context, store);
        lock (store.Sync)
        {
            Reply reply;
            try
            {
                reply = handler(call);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error in {context.Request.Path}: {ex}");
                reply = Reply.Error(Codes.Internal);
            }
            return Results.Text(reply.ToJson(), "application/json; charset=utf-8", Encoding.UTF8, 200);
        }
    });
}

void Page(string path, string file)
{
    app.MapGet(path, () => Results.Text(File.ReadAllText(Path.Combine(store.FilesDir, file)), "text/html; charset=utf-8", Encoding.UTF8));
}

Api("/yg/game/init", getPost, Handlers.Init);
Api("/yg/game/account/quickLogin", getPost, Handlers.QuickLogin);
Api("/yg/game/account/login", getPost, Handlers.Login);
Api("/yg/game/account/reg", getPost, Handlers.Register);
Api("/yg/game/account/reset", getPost, Handlers.Reset);
Api("/yg/game/sms/send", getPost, c => Handlers.SendSms(c, "reg"));
Api("/yg/game/sms/reset", getPost, c => Handlers.SendSms(c, "reset"));
Api("/yg/game/v2/user/delete", getPost, Handlers.DeleteAccount);
Api("/yg/game/v2/user/package", getPost, Handlers.Package);
Api("/yg/game/v2/user/updateInfo", getPost, Handlers.UpdateInfo);
Api("/yg/game/v2/user/upgradeVip", getPost, Handlers.UpgradeVip);
Api("/yg/game/getVersion", getPost, Handlers.GetVersion);
Api("/yg/game/midi/config", new[] { "GET" }, Handlers.GetMidi);
Api("/yg/game/midi/config", new[] { "POST" }, Handlers.SetMidi);
Api("/yg/game/course/level/list", getPost, Handlers.CourseLevels);
Api("/yg/game/course/list", getPost, Handlers.Courses);
Api("/yg/game/course/music/list", getPost, Handlers.CourseMusic);
Api("/yg/game/v2/addRecord", getPost, Handlers.AddRecord);
Api("/yg/game/course/music/rank", getPost, Handlers.MusicRank);
Api("/yg/game/v2/getPkDetailByType", getPost, Handlers.PkDetailByType);
Api("/yg/game/v2/exclusiveMusic/list", getPost, Handlers.ExclusiveMusic);
Api("/yg/game/v2/addGameRecord", getPost, Handlers.AddGameRecord);
Api("/yg/game/v2/activity/create/activity-code", getPost, Handlers.CreateChallenge);
Api("/yg/game/v2/challengeRecordList", getPost, Handlers.ChallengeRecordList);
Api("/yg/game/v2/getChallengeRecordInfo", getPost, Handlers.ChallengeInfo);
Api("/yg/game/v2/addChallengeRecord", getPost, Handlers.AddChallengeRecord);
app.MapGet("/qr/challenge{id:int}.png", (HttpContext context, int id) => Handlers.ChallengeQrImage(context, store, id));
Api("/yg/game/v2/course/rank/list", getPost, Handlers.CourseRank);
Api("/yg/game/v2/challengeRecord/list", getPost, Handlers.ChallengeRank);
Api("/yg/game/v2/curriculum/rank/list", getPost, Handlers.CurriculumRank);
Api("/yg/game/v2/singleMusic/list", getPost, Handlers.SingleMusicList);
Api("/yg/game/v2/singleMusic/rank/list", getPost, Handlers.SingleMusicRank);
Api("/yg/game/myStatistics", getPost, Handlers.Statistics);
Api("/yg/game/myTotalStatistics", getPost, Handlers.TotalStatistics);
Api("/yg/game/v2/faq/find", getPost, Handlers.FindFaq);
Api("/yg/game/v2/StyleCurriculumList", getPost, Handlers.StyleList);
Api("/yg/game/v2/addRecordStyleCurriculum", getPost, Handlers.AddStyleRecord);
Api("/yg/game/v2/StyleCurriculumRank", getPost, Handlers.StyleRank);
Page("/yg/game/app/agreement", "agreement.html");
Page("/yg/game/app/privacy", "privacy.html");

Console.WriteLine($"Game server stand-in: data from {dataDir}");
app.Run();

/// <summary>Error codes sent as ErrorCode (envelope) or MsgCode (payload); README.md lists their texts.</summary>
static class Codes
{
    public const int Internal = 1000;
    public const int BadParameter = 1001;
    public const int NoAccount = 1002;
    public const int WrongPassword = 1003;
    public const int AlreadyRegistered = 1004;
    public const int WrongSmsCode = 1005;
    public const int ShortPassword = 1006;
    public const int NotLoggedOn = 1007;
    public const int UnknownGoods = 1008;
    public const int GoodsNotOwned = 1009;
    public const int LongNickName = 1010;
    public const int BadMobile = 1011;
}

/// <summary>A reply: the envelope with the payload JSON double-encoded in Value.</summary>
class Reply
{
    public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public bool HasError;
    public int ErrorCode;
    public JsonNode Payload;

    public static Reply Ok(JsonNode payload)
    {
        return new Reply { Payload = payload };
    }

    public static Reply Error(int code)
    {
        return new Reply { HasError = true, ErrorCode = code };
    }

    public string ToJson()
    {
        var envelope = new JsonObject
        {
            ["HasError"] = HasError,
            ["ErrorCode"] = ErrorCode,
            ["Value"] = Payload == null ? "" : Payload.ToJsonString(JsonOptions),
        };
        return envelope.ToJsonString(JsonOptions);
    }
}

/// <summary>One request: its parameters (query, form or JSON body; names case-insensitive) and the state.</summary>
class Call
{
    public HttpRequest Request;
    public Store Store;
    public Dictionary<string, string> Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public string BaseUrl => $"{Request.Scheme}://{Request.Host}";

    public static async Task<Call> Read(HttpContext context, Store store)
    {
        var call = new Call { Request = context.Request, Store = store };
        foreach (var pair in context.Request.Query)
        {
            call.Params[pair.Key] = pair.Value.ToString();
        }
        if (context.Request.HasFormContentType)
        {
            var form = await context.Request.ReadFormAsync();
            foreach (var pair in form)
            {
                call.Params[pair.Key] = pair.Value.ToString();
            }
        }
        else
        {
            string body = (await new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEndAsync()).Trim();
            if (body.StartsWith("{"))
            {
                try
                {
                    using var document = JsonDocument.Parse(body);
                    foreach (var property in document.RootElement.EnumerateObject())
                    {
                        var kind = property.Value.ValueKind;
                        if (kind != JsonValueKind.Null)
                        {
                            call.Params[property.Name] = kind == JsonValueKind.String ? property.Value.GetString()
                                : kind == JsonValueKind.True ? "true" : kind == JsonValueKind.False ? "false" : property.Value.GetRawText();
                        }
                    }
                }
                catch (JsonException)
                {
                }
            }
            else if (body.Length > 0)
            {
                foreach (var pair in QueryHelpers.ParseQuery(body))
                {
                    call.Params[pair.Key] = pair.Value.ToString();
                }
            }
        }
        return call;
    }

    /// <summary>The parameter's text, or null when it is absent or blank.</summary>
    public string Str(string name)
    {
        return Params.TryGetValue(name, out var value) && !string.IsNullOrWhiteSpace(value) ? value.Trim() : null;
    }

    /// <summary>The parameter as an integer (integral decimals too), or null when absent or not a number.</summary>
    public int? Int(string name)
    {
        string text = Str(name);
        if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
            && number == Math.Floor(number) && number >= int.MinValue && number <= int.MaxValue)
        {
            return (int)number;
        }
        return null;
    }

    /// <summary>The caller: the Authorization token, else a userId/uid parameter, else the last user who logged on.</summary>
    public Account Caller()
    {
        string auth = Request.Headers.Authorization.ToString().Trim();
        if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            auth = auth.Substring(7).Trim();
        }
        var account = Store.FindByToken(auth);
        foreach (string name in new[] { "userId", "uid" })
        {
            if (account == null && Int(name) is int id && id > 0)
            {
                account = Store.FindById(id);
            }
        }
        return account ?? Store.FindById(Store.LastUserId);
    }

    /// <summary>A file of data/files/ as an absolute URL on the request's own host; absolute values pass through.</summary>
    public string FileUrl(string name)
    {
        if (string.IsNullOrEmpty(name) || name.Contains("://"))
        {
            return name ?? "";
        }
        return BaseUrl + "/files/" + name.TrimStart('/');
    }
}

/// <summary>The endpoint handlers, each computing its payload from the request and the state.</summary>
static partial class Handlers
{
    private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    private static readonly Regex PhonePattern = new Regex(@"^\+?\d{11,}$");
    private const int MaxNickName = 20;
    private const int MinPassword = 6;

    public static Reply Init(Call c)
    {
        return Reply.Ok(new JsonObject
        {
            ["innerVersion"] = c.Store.Catalog.InnerVersion,
            ["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["sourceUrl"] = c.BaseUrl + "/files/",
            ["tDAppId"] = "",
            ["isOpenTD"] = "0",
            ["payServerNo"] = 0,
        });
    }

    public static Reply QuickLogin(Call c)
    {
        string uuid = c.Str("uuid");
        if (uuid == null)
        {
            return Reply.Error(Codes.BadParameter);
        }
        string nickName = c.Str("nickName");
        var account = c.Store.FindByUuid(uuid);
        if (account == null)
        {
            account = c.Store.Create("", "", nickName);
            account.Uuid = uuid;
        }
        else if (nickName != null)
        {
            account.NickName = nickName;
        }
        return Reply.Ok(AccountPayload(c, account));
    }

    public static Reply Login(Call c)
    {
        string mobile = c.Str("mobile");
        Account account;
        if (mobile != null)
        {
            account = c.Store.FindByLogin(mobile);
            if (account == null)
            {
                return Reply.Error(Codes.NoAccount);
            }
            string pwd = c.Str("pwd");
            if (account.Password.Length == 0 || pwd == null || !string.Equals(Store.Md5(account.Password), pwd, StringComparison.OrdinalIgnoreCase))
            {
                return Reply.Error(Codes.WrongPassword);
            }
        }
        else
        {
            // Sign in with Apple is not rebuilt: a log-on with only an appleId is refused.
            return Reply.Error(Codes.BadParameter);
        }
        return Reply.Ok(AccountPayload(c, account));
    }

    public static Reply Register(Call c)
    {
        string mobile = c.Str("mobile");
        string pwd = c.Params.TryGetValue("pwd", out var p) ? p : null;
        string nickName = c.Str("nickName");
        int code = mobile == null || nickName == null ? Codes.BadParameter
            : !IsMobileOrEmail(mobile) ? Codes.BadMobile
            : c.Store.FindByLogin(mobile) != null ? Codes.AlreadyRegistered
            : nickName.Length > MaxNickName ? Codes.LongNickName
            : pwd == null || pwd.Length < MinPassword ? Codes.ShortPassword
            : !c.Store.CheckSmsCode("reg", mobile, c.Str("smsCode")) ? Codes.WrongSmsCode
            : 0;
        if (code != 0)
        {
            return Reply.Ok(new JsonObject { ["MsgCode"] = code });
        }
        c.Store.ConsumeSmsCode("reg", mobile);
        var account = c.Store.Create(mobile, pwd, nickName);
        account.ChannelId = c.Int("channelId") ?? 0;
        return Reply.Ok(AccountPayload(c, account));
    }

    public static Reply Reset(Call c)
    {
        string mobile = c.Str("mobile");
        string pwd = c.Params.TryGetValue("pwd", out var p) ? p : null;
        var account = mobile == null ? null : c.Store.FindByLogin(mobile);
        int code = mobile == null ? Codes.BadParameter
            : account == null ? Codes.NoAccount
            : !c.Store.CheckSmsCode("reset", mobile, c.Str("smsCode")) ? Codes.WrongSmsCode
            : pwd == null || pwd.Length < MinPassword ? Codes.ShortPassword
            : 0;
        if (code != 0)
        {
            return Reply.Ok(new JsonObject { ["IsSuccess"] = "0", ["MsgCode"] = code });
        }
        c.Store.ConsumeSmsCode("reset", mobile);
        account.Password = pwd;
        return Reply.Ok(new JsonObject { ["IsSuccess"] = "1" });
    }

    public static Reply SendSms(Call c, string purpose)
    {
        string mobile = c.Str("mobile");
        int code = mobile == null ? Codes.BadParameter
            : !IsMobileOrEmail(mobile) ? Codes.BadMobile
            : purpose == "reg" && c.Store.FindByLogin(mobile) != null ? Codes.AlreadyRegistered
            : purpose == "reset" && c.Store.FindByLogin(mobile) == null ? Codes.NoAccount
            : 0;
        if (code != 0)
        {
            return Reply.Ok(new JsonObject { ["smsCode"] = null, ["MsgCode"] = code });
        }
        string smsCode = c.Store.NewSmsCode(purpose, mobile);
        // The code is only written to the server console and returned in the reply's smsCode
        // field; no text message goes out, unlike a live SMS endpoint, which delivers the code to
        // the phone.
        Console.WriteLine($"SMS code for {mobile}: {smsCode}");
        return Reply.Ok(new JsonObject { ["smsCode"] = int.Parse(smsCode, CultureInfo.InvariantCulture) });
    }

    public static Reply DeleteAccount(Call c)
    {
        var account = c.Caller();
        string pwd = c.Str("pwd");
        // An account without a password (quick login) cannot prove one; the client sends md5(null) there.
        int code = account == null ? Codes.NotLoggedOn
            : account.Password.Length > 0 && (pwd == null || !string.Equals(Store.Md5(account.Password), pwd, StringComparison.OrdinalIgnoreCase)) ? Codes.WrongPassword
            : 0;
        if (code != 0)
        {
            return Reply.Ok(new JsonObject { ["IsSuccess"] = "0", ["MsgCode"] = code });
        }
        c.Store.Delete(account);
        return Reply.Ok(new JsonObject { ["IsSuccess"] = "1" });
    }

    public static Reply Package(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        var items = new JsonArray();
        foreach (var goods in c.Store.Catalog.Goods)
        {
            items.Add(new JsonObject
            {
                ["goodsId"] = goods.GoodsId,
                ["goodsType"] = goods.GoodsType,
                ["goodsName"] = goods.GoodsName,
                ["goodsDesc"] = goods.GoodsDesc,
                ["goodsThumb"] = c.FileUrl(goods.GoodsThumb),
                ["goodsImg"] = c.FileUrl(goods.GoodsImg),
                ["goodsOwned"] = account.Vip >= goods.Vip,
            });
        }
        return Reply.Ok(new JsonObject { ["goodsCount"] = items.Count, ["goodsData"] = items });
    }

    public static Reply UpdateInfo(Call c)
    {
        var account = c.Caller();
        string nickName = c.Str("nickName");
        int bgId = c.Int("bgId") ?? 0;
        int petId = c.Int("petId") ?? 0;
        var background = bgId == 0 ? null : c.Store.FindGoods(bgId, Store.BackgroundType);
        var pet = petId == 0 ? null : c.Store.FindGoods(petId, Store.PetType);
        int code = account == null ? Codes.NotLoggedOn
            : nickName != null && nickName.Length > MaxNickName ? Codes.LongNickName
            : (bgId != 0 && background == null) || (petId != 0 && pet == null) ? Codes.UnknownGoods
            : (background != null && background.Vip > account.Vip) || (pet != null && pet.Vip > account.Vip) ? Codes.GoodsNotOwned
            : 0;
        if (code != 0)
        {
            return Reply.Ok(new JsonObject { ["imgHead"] = null, ["MsgCode"] = code });
        }
        account.NickName = nickName ?? account.NickName;
        account.BgId = background?.GoodsId ?? account.BgId;
        account.PetId = pet?.GoodsId ?? account.PetId;
        account.ImgHead = c.Str("imgHead") ?? account.ImgHead;
        return Reply.Ok(new JsonObject { ["imgHead"] = c.FileUrl(account.ImgHead) });
    }

    public static Reply UpgradeVip(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        int vip = c.Int("vip") ?? 0;
        if (vip <= 0)
        {
            return Reply.Ok(new JsonObject { ["IsSuccess"] = null });
        }
        account.Vip = Math.Max(account.Vip, vip);
        return Reply.Ok(new JsonObject { ["IsSuccess"] = 1 });
    }

    public static Reply GetVersion(Call c)
    {
        var versions = c.Store.Catalog.Versions;
        var payload = new JsonObject { ["totalSize"] = versions.Count };
        for (int i = 0; i < versions.Count; i++)
        {
            var entry = new JsonObject();
            foreach (var pair in versions[i])
            {
                entry[pair.Key] = pair.Key.EndsWith("Url") && !string.IsNullOrEmpty(pair.Value) ? c.FileUrl(pair.Value) : pair.Value ?? "";
            }
            payload[i.ToString(CultureInfo.InvariantCulture)] = entry;
        }
        return Reply.Ok(payload);
    }

    public static Reply GetMidi(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        return Reply.Ok(new JsonObject { ["delayValue"] = c.Store.GetMidiDelay(account.UserId) });
    }

    public static Reply SetMidi(Call c)
    {
        var account = c.Caller();
        int? delay = c.Int("delayValue");
        if (account == null || delay == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        c.Store.SetMidiDelay(account.UserId, Math.Clamp(delay.Value, -2000, 2000));
        return Reply.Ok(new JsonObject { ["delayValue"] = c.Store.GetMidiDelay(account.UserId) });
    }

    /// <summary>The account as the log-on, registration and quick-login parsers read it, with a new token.</summary>
    private static JsonObject AccountPayload(Call c, Account account)
    {
        return new JsonObject
        {
            ["userId"] = account.UserId,
            ["openId"] = "U" + account.UserId.ToString("D4", CultureInfo.InvariantCulture),
            ["appleId"] = account.AppleId,
            ["mobile"] = account.Mobile,
            ["nickName"] = account.NickName,
            ["imgHead"] = c.FileUrl(account.ImgHead),
            ["score"] = account.Score,
            ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ["isBind"] = account.Mobile.Length > 0 ? "1" : "0",
            ["deviceId"] = account.Uuid,
            ["imgBg"] = c.FileUrl(c.Store.FindGoods(account.BgId, Store.BackgroundType)?.GoodsImg),
            ["imgPet"] = c.FileUrl(c.Store.FindGoods(account.PetId, Store.PetType)?.GoodsImg),
            ["vip"] = account.Vip,
            ["challengeType"] = account.ChallengeType,
            ["authorization"] = c.Store.IssueToken(account),
        };
    }

    private static bool IsMobileOrEmail(string text)
    {
        return text.Contains('@') ? EmailPattern.IsMatch(text) : PhonePattern.IsMatch(text);
    }
}
