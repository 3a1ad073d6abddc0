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
}
