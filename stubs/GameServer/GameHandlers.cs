// Stand-in for the game's web server: the exclusive-music list of the personal courses, game records and their rankings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;

static partial class Handlers
{
    /// <summary>
    /// The personal courses of a category, narrowed by level, tier (courseLevel) and courseId when
    /// they are sent: one row per course, or, when Type is sent (0 Basic, 1 Practice), one row per
    /// song of that type.
    /// </summary>
    public static Reply ExclusiveMusic(Call c)
    {
        int? gameType = c.Int("gameType");
        int? level = c.Int("level");
        int? courseLevel = c.Int("courseLevel");
        int? courseId = c.Int("courseId");
        int? type = c.Int("Type");
        if (gameType == null || (type != null && type != 0 && type != 1))
        {
            return Reply.Error(Codes.BadParameter);
        }
        var courses = c.Store.Catalog.ExclusiveMusic
            .Where(k => k.GameType == gameType && (level == null || k.Level == level)
                && (courseLevel == null || k.CourseLevel == courseLevel) && (courseId == null || k.CourseId == courseId))
            .OrderBy(k => k.Level).ThenBy(k => k.CourseLevel).ThenBy(k => k.Order)
            .ToList();
        var rows = new List<JsonObject>();
        foreach (var course in courses)
        {
            if (type == null)
            {
                rows.Add(ExclusiveRow(c, course, null, -1));
                continue;
            }
            foreach (int musicId in type == 0 ? course.Basic : course.Practice)
            {
                rows.Add(ExclusiveRow(c, course, c.Store.FindSong(musicId), type.Value));
            }
        }
        var payload = new JsonObject { ["size"] = rows.Count };
        for (int i = 0; i < rows.Count; i++)
        {
            payload[i.ToString(CultureInfo.InvariantCulture)] = rows[i];
        }
        return Reply.Ok(payload);
    }

    /// <summary>Stores one result of a PK or personal-course round; the client ignores the reply.</summary>
    public static Reply AddGameRecord(Call c)
    {
        var account = c.Caller();
        int? courseType = c.Int("courseType");
        int? gameType = c.Int("gameType");
        int? fraction = c.Int("fraction");
        if (account == null || courseType == null || gameType == null || fraction == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        double.TryParse(c.Str("bpm"), NumberStyles.Float, CultureInfo.InvariantCulture, out double bpm);
        c.Store.AddGameRecord(new GameRecord
        {
            UserId = account.UserId,
            CourseType = courseType.Value,
            GameType = gameType.Value,
            Level = c.Int("level") ?? 0,
            CourseId = c.Int("courseId") ?? 0,
            MusicId = c.Int("musicId") ?? 0,
            Fraction = Math.Max(0, fraction.Value),
            PassRate = Math.Clamp(c.Int("passRate") ?? 0, 0, 100),
            Time = Math.Max(0, c.Int("time") ?? 0),
            Bpm = bpm,
            Hit = Math.Max(0, c.Int("hit") ?? 0),
        });
        return Reply.Ok(new JsonObject { ["IsSuccess"] = "1" });
    }

    /// <summary>
    /// A board of game records (levelId 0: every level; musicId absent: every song): the caller's
    /// own row first (rankPosition 0 and onRank false when the caller has no record there, or ranks
    /// below the limit), then the first limit rows (limit 0: all).
    /// </summary>
    public static Reply RankList(Call c)
    {
        var account = c.Caller();
        int? courseType = c.Int("courseType");
        int? gameType = c.Int("gameType");
        if (account == null || courseType == null || gameType == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        int levelId = c.Int("levelId") ?? 0;
        int limit = c.Int("limit") ?? 0;
        var ranking = c.Store.GameRanking(courseType.Value, gameType.Value, levelId == 0 ? null : levelId, c.Int("musicId"));
        int own = ranking.FindIndex(e => e.UserId == account.UserId);
        var rankList = new JsonArray
        {
            own < 0 ? RankRow(c, new RankEntry { UserId = account.UserId }, 0) : RankRow(c, ranking[own], own + 1),
        };
        for (int i = 0; i < ranking.Count && (limit <= 0 || i < limit); i++)
        {
            rankList.Add(RankRow(c, ranking[i], i + 1));
        }
        return Reply.Ok(new JsonObject
        {
            ["size"] = rankList.Count,
            ["onRank"] = own >= 0 && (limit <= 0 || own < limit),
            ["rankList"] = rankList,
        });
    }

    private static JsonObject ExclusiveRow(Call c, ExclusiveCourse course, Song song, int type)
    {
        return new JsonObject
        {
            ["courseId"] = course.CourseId,
            ["level"] = course.Level,
            ["courseLevelName"] = course.CourseLevelName,
            ["courseName"] = course.CourseName,
            ["musicName"] = song?.MusicName ?? "",
            ["midiFileUrl"] = c.FileUrl(song?.Chart),
            ["musicFileUrl"] = c.FileUrl(song?.Audio),
            ["img"] = "",
            ["md5"] = "",
            ["desc"] = "",
            ["order"] = course.Order,
            ["type"] = type,
            ["musicId"] = song?.MusicId ?? 0,
            ["cover"] = "",
            ["lyricsFileUrl"] = "",
        };
    }

    private static JsonObject RankRow(Call c, RankEntry entry, int position)
    {
        var account = c.Store.FindById(entry.UserId);
        return new JsonObject
        {
            ["maxCourse"] = entry.MaxLevel,
            ["fraction"] = entry.Fraction,
            ["vip"] = account.Vip,
            ["userId"] = entry.UserId,
            ["rankPosition"] = position,
            ["userName"] = account.NickName,
            ["courseName"] = c.Store.CourseName(entry.CourseId),
        };
    }
}
