// Stand-in for the game's web server: the hit-nail endpoints (style list, style records, style ranking).
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;

static partial class Handlers
{
    /// <summary>The styles of one mode (1 ear training, 2 sight reading) by id, locked and passed for the caller.</summary>
    public static Reply StyleList(Call c)
    {
        var account = c.Caller();
        int? type = c.Int("type");
        if (account == null || (type != 1 && type != 2))
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        var styles = c.Store.Catalog.Styles.Where(s => s.Type == type).OrderBy(s => s.Id).ToList();
        var payload = new JsonObject { ["size"] = styles.Count };
        for (int i = 0; i < styles.Count; i++)
        {
            payload[i.ToString(CultureInfo.InvariantCulture)] = new JsonObject
            {
                ["id"] = styles[i].Id,
                ["styleName"] = styles[i].StyleName,
                ["pass"] = c.Store.StylePassed(account.UserId, styles[i].Id),
                ["unlock"] = c.Store.StyleUnlocked(account.UserId, styles[i]),
                ["jsonUrl"] = c.FileUrl(styles[i].Chart),
                ["mp3Url"] = c.FileUrl(styles[i].Audio),
            };
        }
        return Reply.Ok(payload);
    }

    /// <summary>Stores one style result; Type must be the style's mode. The client ignores the reply.</summary>
    public static Reply AddStyleRecord(Call c)
    {
        var account = c.Caller();
        int? id = c.Int("StyleCurriculumId");
        int? fraction = c.Int("Fraction");
        if (account == null || id == null || fraction == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        var style = c.Store.FindStyle(id.Value);
        if (style == null || c.Int("Type") != style.Type)
        {
            return Reply.Error(style == null ? Codes.UnknownGoods : Codes.BadParameter);
        }
        c.Store.AddStyleRecord(RecordOf(c, account.UserId, style.Id, fraction.Value));
        return Reply.Ok(new JsonObject { ["IsSuccess"] = "1" });
    }

    /// <summary>Best result per user of one style, best first: the first rows, then the caller's own when it is further down.</summary>
    public static Reply StyleRank(Call c)
    {
        var account = c.Caller();
        int? id = c.Int("musicId");
        if (account == null || id == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        var style = c.Store.FindStyle(id.Value);
        if (style == null || c.Int("type") != style.Type)
        {
            return Reply.Error(style == null ? Codes.UnknownGoods : Codes.BadParameter);
        }
        var ranking = c.Store.StyleRanking(style.Id);
        var rows = RankedRows(ranking, account.UserId);
        var payload = new JsonObject { ["size"] = rows.Count };
        for (int i = 0; i < rows.Count; i++)
        {
            var record = ranking[rows[i]];
            payload[i.ToString(CultureInfo.InvariantCulture)] = new JsonObject
            {
                ["uid"] = record.UserId,
                ["name"] = c.Store.FindById(record.UserId).NickName,
                ["maxCarnetValue"] = 0,
                ["rankPosition"] = rows[i] + 1,
                ["fraction"] = record.Fraction,
                ["levelId"] = style.Id,
                ["curriculumName"] = style.StyleName,
            };
        }
        return Reply.Ok(payload);
    }
}
