// Stand-in for the game's web server: the course endpoints (levels, lessons, songs, records, song ranking).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;

static partial class Handlers
{
    /// <summary>Rows of a song ranking before the caller's own row is added below them.</summary>
    private const int RankRows = 10;

    public static Reply CourseLevels(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        var levels = c.Store.Catalog.CourseLevels.OrderBy(l => l.LevelId).ToList();
        var payload = new JsonObject { ["size"] = levels.Count };
        for (int i = 0; i < levels.Count; i++)
        {
            payload[i.ToString(CultureInfo.InvariantCulture)] = new JsonObject
            {
                ["levelId"] = levels[i].LevelId,
                ["unlock"] = account.Vip >= levels[i].Vip,
            };
        }
        return Reply.Ok(payload);
    }

    public static Reply Courses(Call c)
    {
        var account = c.Caller();
        int? levelId = c.Int("CourseLevelId");
        if (account == null || levelId == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        var courses = c.Store.Catalog.Courses.Where(k => k.CourseLevelId == levelId).OrderBy(k => k.SerialNumber).ToList();
        var payload = new JsonObject { ["size"] = courses.Count };
        for (int i = 0; i < courses.Count; i++)
        {
            bool open = account.Vip >= c.Store.VipFor(courses[i]);
            payload[i.ToString(CultureInfo.InvariantCulture)] = new JsonObject
            {
                ["courseLevelId"] = courses[i].CourseLevelId,
                ["courseName"] = courses[i].CourseName,
                ["serialNumber"] = courses[i].SerialNumber,
                ["courseId"] = courses[i].CourseId,
                ["canPlay"] = open,
                ["unlock"] = open,
            };
        }
        return Reply.Ok(payload);
    }

    /// <summary>The songs of one lesson and type (0 Basic, 1 Practice); an unknown lesson has none.</summary>
    public static Reply CourseMusic(Call c)
    {
        var account = c.Caller();
        int? courseId = c.Int("CourseId");
        int? type = c.Int("Type");
        if (account == null || courseId == null || (type != 0 && type != 1))
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        var course = c.Store.Catalog.Courses.FirstOrDefault(k => k.CourseId == courseId);
        var songIds = course == null ? new List<int>() : type == 0 ? course.Basic : course.Practice;
        var payload = new JsonObject { ["size"] = songIds.Count };
        for (int i = 0; i < songIds.Count; i++)
        {
            var song = c.Store.FindSong(songIds[i]);
            payload[i.ToString(CultureInfo.InvariantCulture)] = new JsonObject
            {
                ["midiFileUrl"] = c.FileUrl(song.Chart),
                ["musicFileUrl"] = c.FileUrl(song.Audio),
                ["musicId"] = song.MusicId,
                ["musicName"] = song.MusicName,
                ["sort"] = i + 1,
                ["unlock"] = c.Store.SongUnlocked(account.UserId, song),
                ["pass"] = c.Store.Passed(account.UserId, song.MusicId),
            };
        }
        return Reply.Ok(payload);
    }

    /// <summary>Stores one result; the client ignores the reply, which tells the caller's best so far.</summary>
    public static Reply AddRecord(Call c)
    {
        var account = c.Caller();
        int? musicId = c.Int("MusicId");
        int? fraction = c.Int("Fraction");
        if (account == null || musicId == null || fraction == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        if (c.Store.FindSong(musicId.Value) == null)
        {
            return Reply.Error(Codes.UnknownGoods);
        }
        c.Store.AddRecord(RecordOf(c, account.UserId, musicId.Value, fraction.Value));
        var ranking = c.Store.Ranking(musicId.Value);
        int position = ranking.FindIndex(r => r.UserId == account.UserId);
        return Reply.Ok(new JsonObject
        {
            ["IsSuccess"] = "1",
            ["fraction"] = ranking[position].Fraction,
            ["passRate"] = ranking[position].PassRate,
            ["rankPosition"] = position + 1,
            ["pass"] = c.Store.Passed(account.UserId, musicId.Value),
        });
    }

    /// <summary>Best result per user, best first: the first rows, then the caller's own row when it is further down.</summary>
    public static Reply MusicRank(Call c)
    {
        var account = c.Caller();
        int? musicId = c.Int("musicId");
        if (account == null || musicId == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        if (c.Store.FindSong(musicId.Value) == null)
        {
            return Reply.Error(Codes.UnknownGoods);
        }
        var ranking = c.Store.Ranking(musicId.Value);
        var rows = RankedRows(ranking, account.UserId);
        var payload = new JsonObject { ["size"] = rows.Count };
        for (int i = 0; i < rows.Count; i++)
        {
            var record = ranking[rows[i]];
            payload[i.ToString(CultureInfo.InvariantCulture)] = new JsonObject
            {
                ["dummy"] = false,
                ["name"] = c.Store.FindById(record.UserId).NickName,
                ["passRate"] = record.PassRate,
                ["rankPosition"] = rows[i] + 1,
                ["uid"] = record.UserId,
                ["fraction"] = record.Fraction,
            };
        }
        return Reply.Ok(payload);
    }

    /// <summary>A submitted result as the record endpoints send it (the pass rate clamped to 0-100).</summary>
    private static SongRecord RecordOf(Call c, int userId, int musicId, int fraction)
    {
        double.TryParse(c.Str("Bpm"), NumberStyles.Float, CultureInfo.InvariantCulture, out double bpm);
        return new SongRecord
        {
            UserId = userId,
            MusicId = musicId,
            CourseId = c.Int("CourseId") ?? 0,
            CourseLevelId = c.Int("CourseLevelId") ?? 0,
            Type = c.Int("Type") ?? 0,
            Fraction = Math.Max(0, fraction),
            PassRate = Math.Clamp(c.Int("PassRate") ?? 0, 0, 100),
            Bpm = bpm,
            Time = Math.Max(0, c.Int("Time") ?? 0),
            Hits = Math.Max(0, c.Int("Hits") ?? 0),
        };
    }

    /// <summary>The places of a ranking that are listed: the first rows, then the caller's own when it is further down.</summary>
    private static List<int> RankedRows(List<SongRecord> ranking, int userId)
    {
        return Enumerable.Range(0, ranking.Count).Where(i => i < RankRows || ranking[i].UserId == userId).ToList();
    }
}
