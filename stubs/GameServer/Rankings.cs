// Stand-in for the game's web server: the boards of the ranking form (pass courses, score sums, challenges, hit-nail
// styles, songs), the practice statistics and the FAQ, computed from the submitted records.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;

namespace GameServer
{
    public class Faq
    {
        public int Type { get; set; }
        public string TypeName { get; set; } = "";
        public string Question { get; set; } = "";
        public string Answer { get; set; } = "";
    }

    /// <summary>One challenge round (addChallengeRecord); the challenge boards sum each user's best of each challenge.</summary>
    public class ChallengeRecord
    {
        public int Seq;
        public int UserId;
        public int GameType;
        public int ChallengeId;
        public int Fraction;
        public DateTime At;
    }

    /// <summary>A round, or a user's line, on a board: what it counts (Item), the score, when it was reached (Seq),
    /// and the lesson or style beside it (MaxCourse the course level, CourseId, Name).</summary>
    public class BoardRow
    {
        public object Item;
        public int UserId;
        public int Fraction;
        public int Seq;
        public int MaxCourse;
        public int CourseId;
        public string Name = "";
    }

    /// <summary>One round of any kind as the practice statistics count it; Key is the song it was played on.</summary>
    public class Play
    {
        public string Key;
        public int CourseId;
        public string MusicName;
        public int Fraction;
        public int PassRate;
        public double Bpm;
        public int Hits;
        public int Time;
        public DateTime At;
    }

    public partial class Catalog
    {
        public List<Faq> Faq { get; set; } = new List<Faq>();
    }

    public partial class Store
    {
        public readonly List<ChallengeRecord> ChallengeRecords = new List<ChallengeRecord>();

        public IReadOnlyList<SongRecord> SongRecords => records;

        public Course FindCourse(int courseId)
        {
            return Catalog.Courses.FirstOrDefault(k => k.CourseId == courseId);
        }

        /// <summary>A song's name from the course songs or the PK songs ("" when neither has it).</summary>
        public string SongName(int musicId)
        {
            return FindSong(musicId)?.MusicName ?? Catalog.PkItems.FirstOrDefault(p => p.MusicId == musicId)?.MusicName ?? "";
        }

        /// <summary>A course song's record as a round: the song, beside it the lesson it was played in.</summary>
        public BoardRow SongRound(SongRecord r)
        {
            return new BoardRow { Item = r.MusicId, UserId = r.UserId, Fraction = r.Fraction, Seq = r.Seq, MaxCourse = r.CourseLevelId, CourseId = r.CourseId, Name = FindCourse(r.CourseId)?.CourseName ?? "" };
        }

        /// <summary>A PK or personal round: the song of one level.</summary>
        public static BoardRow GameRound(GameRecord r)
        {
            return new BoardRow { Item = (r.Level, r.MusicId), UserId = r.UserId, Fraction = r.Fraction, Seq = r.Seq, CourseId = r.CourseId };
        }

        /// <summary>Each user's best round of each item, summed (Seq: when the sum was reached), with the furthest
        /// lesson or style the user played (highest course level, then id).</summary>
        public List<BoardRow> SumOfBests(IEnumerable<BoardRow> rounds)
        {
            return rounds.Where(r => FindById(r.UserId) != null).GroupBy(r => r.UserId).Select(g =>
            {
                var best = g.GroupBy(r => r.Item).Select(s => s.OrderByDescending(r => r.Fraction).ThenBy(r => r.Seq).First()).ToList();
                var furthest = g.OrderBy(r => r.MaxCourse).ThenBy(r => r.CourseId).Last();
                return new BoardRow { UserId = g.Key, Fraction = best.Sum(r => r.Fraction), Seq = best.Max(r => r.Seq), MaxCourse = furthest.MaxCourse, CourseId = furthest.CourseId, Name = furthest.Name };
            }).ToList();
        }

        /// <summary>Every round the user played: course songs, PK and personal rounds, hit-nail styles.</summary>
        public IEnumerable<Play> Plays(int userId)
        {
            return records.Where(r => r.UserId == userId).Select(r => new Play
            {
                Key = "song " + r.MusicId, CourseId = r.CourseId, MusicName = SongName(r.MusicId), Fraction = r.Fraction,
                PassRate = r.PassRate, Bpm = r.Bpm, Hits = r.Hits, Time = r.Time, At = r.At,
            }).Concat(GameRecords.Where(r => r.UserId == userId).Select(r => new Play
            {
                Key = $"game {r.CourseType} {r.GameType} {r.Level} {r.MusicId}", CourseId = r.CourseId, MusicName = SongName(r.MusicId),
                Fraction = r.Fraction, PassRate = r.PassRate, Bpm = r.Bpm, Hits = r.Hit, Time = r.Time, At = r.At,
            })).Concat(StyleRecords.Where(r => r.UserId == userId).Select(r => new Play
            {
                Key = "style " + r.MusicId, CourseId = r.MusicId, MusicName = FindStyle(r.MusicId)?.StyleName ?? "", Fraction = r.Fraction,
                PassRate = r.PassRate, Bpm = r.Bpm, Hits = r.Hits, Time = r.Time, At = r.At,
            }));
        }
    }
}

static partial class Handlers
{
    /// <summary>course/rank/list: the pass-course board (courseType 1; levelId not used), the score sums (levelId 0, no musicId)
    /// and a level's or a song's board (best round of each user, of one song when musicId is given).</summary>
    public static Reply CourseRank(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        int courseType = c.Int("courseType") ?? 2;
        int gameType = c.Int("gameType") ?? 0;
        int levelId = c.Int("levelId") ?? 0;
        int musicId = c.Int("musicId") ?? 0;
        if (courseType != 1 && (levelId != 0 || musicId != 0))
        {
            var best = c.Store.GameRanking(courseType, gameType, levelId, musicId)
                .Select(r => new BoardRow { UserId = r.UserId, Fraction = r.Fraction, Seq = r.Seq, MaxCourse = r.Level });
            return Board(c, account, best.ToList(), c.Int("limit") ?? 0);
        }
        var rounds = courseType == 1 ? c.Store.SongRecords.Select(c.Store.SongRound)
            : c.Store.GameRecords.Where(r => r.CourseType == courseType && r.GameType == gameType).Select(Store.GameRound);
        return Board(c, account, c.Store.SumOfBests(rounds), c.Int("limit") ?? 0);
    }

    /// <summary>challengeRecord/list: the challenge rounds of a game type this week (dateType 1), month (2) or season (3).</summary>
    public static Reply ChallengeRank(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        int gameType = c.Int("gameType") ?? 0;
        int dateType = c.Int("dateType") ?? 1;
        DateTime today = DateTime.UtcNow.Date;
        DateTime from = dateType == 1 ? today.AddDays(-(((int)today.DayOfWeek + 6) % 7))
            : dateType == 2 ? new DateTime(today.Year, today.Month, 1)
            : new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
        var rounds = c.Store.ChallengeRecords.Where(r => r.GameType == gameType && r.At >= from)
            .Select(r => new BoardRow { Item = r.ChallengeId, UserId = r.UserId, Fraction = r.Fraction, Seq = r.Seq });
        return Board(c, account, c.Store.SumOfBests(rounds), 0);
    }

    /// <summary>curriculum/rank/list: the hit-nail styles of a type (1 ear training, 2 sight reading).</summary>
    public static Reply CurriculumRank(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        int type = c.Int("type") ?? 1;
        var rounds = c.Store.StyleRecords.Where(r => r.Type == type)
            .Select(r => new BoardRow { Item = r.MusicId, UserId = r.UserId, Fraction = r.Fraction, Seq = r.Seq, CourseId = r.MusicId, Name = c.Store.FindStyle(r.MusicId)?.StyleName ?? "" });
        return Board(c, account, c.Store.SumOfBests(rounds), 0);
    }

    /// <summary>singleMusic/list: the songs of a category that have records (gameType 1: the course songs), by course
    /// level, lesson and song; page from 1, limit songs a page.</summary>
    public static Reply SingleMusicList(Call c)
    {
        int gameType = c.Int("gameType") ?? 1;
        int page = Math.Max(1, c.Int("page") ?? 1);
        int limit = c.Int("limit") is int l && l > 0 ? l : int.MaxValue;
        var songs = gameType == 1
            ? c.Store.SongRecords.Select(r => (r.MusicId, Level: r.CourseLevelId, r.CourseId, CourseName: c.Store.FindCourse(r.CourseId)?.CourseName ?? "", r.Type))
            : c.Store.GameRecords.Where(r => r.CourseType == 2 && r.GameType == gameType).Select(r => (r.MusicId, r.Level, r.CourseId, CourseName: "", Type: 0));
        var rows = songs.GroupBy(s => s.MusicId).Select(g => g.First()).OrderBy(s => s.Level).ThenBy(s => s.CourseId).ThenBy(s => s.MusicId)
            .Skip((int)Math.Min(int.MaxValue, (long)(page - 1) * limit)).Take(limit)
            .Select(s => new JsonObject
            {
                ["courseLevel"] = s.Level,
                ["courseName"] = s.CourseName,
                ["musicName"] = c.Store.SongName(s.MusicId),
                ["courseTypeName"] = "",
                ["refId"] = s.MusicId,
                ["type"] = s.Type,
            });
        return Reply.Ok(Indexed(rows));
    }

    /// <summary>singleMusic/rank/list: each user's best on one song (refId), of the course songs (courseType 1) or of
    /// a game type's rounds.</summary>
    public static Reply SingleMusicRank(Call c)
    {
        var account = c.Caller();
        int? refId = c.Int("refId");
        if (account == null || refId == null)
        {
            return Reply.Error(account == null ? Codes.NotLoggedOn : Codes.BadParameter);
        }
        int courseType = c.Int("courseType") ?? 1;
        int gameType = c.Int("gameType") ?? 0;
        var rounds = courseType == 1 ? c.Store.SongRecords.Where(r => r.MusicId == refId).Select(c.Store.SongRound)
            : c.Store.GameRecords.Where(r => r.CourseType == courseType && r.GameType == gameType && r.MusicId == refId).Select(Store.GameRound);
        return Board(c, account, c.Store.SumOfBests(rounds.Select(r => { r.Item = 0; return r; })), 0);
    }

    /// <summary>myStatistics: one row a song the caller played, in the order first played.</summary>
    public static Reply Statistics(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        var rows = c.Store.Plays(account.UserId).GroupBy(p => p.Key).OrderBy(g => g.Min(p => p.At)).Select(g => new JsonObject
        {
            ["bpm"] = (int)Math.Round(g.OrderBy(p => p.At).Last().Bpm),
            ["count"] = g.Count(),
            ["courseId"] = g.OrderBy(p => p.At).Last().CourseId,
            ["fraction"] = g.Max(p => p.Fraction),
            ["hits"] = g.Sum(p => p.Hits),
            ["musicName"] = g.First().MusicName,
            ["passRate"] = g.Max(p => p.PassRate),
            ["time"] = g.Sum(p => p.Time),
        });
        return Reply.Ok(Indexed(rows));
    }

    /// <summary>myTotalStatistics: the caller's hits and seconds over every round.</summary>
    public static Reply TotalStatistics(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        var plays = c.Store.Plays(account.UserId).ToList();
        return Reply.Ok(new JsonObject { ["totalHits"] = plays.Sum(p => p.Hits), ["totalTime"] = plays.Sum(p => p.Time) });
    }

    /// <summary>faq/find: the catalogue's questions, the first limit of them (all when limit is absent or 0).</summary>
    public static Reply FindFaq(Call c)
    {
        int limit = c.Int("limit") is int l && l > 0 ? l : int.MaxValue;
        return Reply.Ok(Indexed(c.Store.Catalog.Faq.Take(limit).Select(f => new JsonObject
        {
            ["type"] = f.Type,
            ["typeName"] = f.TypeName,
            ["question"] = f.Question,
            ["answer"] = f.Answer,
        })));
    }

    /// <summary>The caller's own row first (rankPosition 0 when not on the board), then the board best first (score,
    /// then who got there first), all rows when limit is 0; size counts the rows.</summary>
    private static Reply Board(Call c, Account account, List<BoardRow> rows, int limit)
    {
        var ranking = rows.OrderByDescending(r => r.Fraction).ThenBy(r => r.Seq).ToList();
        int own = ranking.FindIndex(r => r.UserId == account.UserId);
        var list = new JsonArray { BoardJson(c, own >= 0 ? ranking[own] : new BoardRow { UserId = account.UserId }, own + 1) };
        for (int i = 0; i < ranking.Count && (limit == 0 || i < limit); i++)
        {
            list.Add(BoardJson(c, ranking[i], i + 1));
        }
        return Reply.Ok(new JsonObject { ["size"] = list.Count, ["onRank"] = own >= 0, ["rankList"] = list });
    }

    /// <summary>One board row with the keys of every board's parser (each skips the keys it lacks).</summary>
    private static JsonObject BoardJson(Call c, BoardRow row, int position)
    {
        var account = c.Store.FindById(row.UserId);
        return new JsonObject
        {
            ["maxCourse"] = row.MaxCourse,
            ["courseId"] = row.CourseId,
            ["fraction"] = row.Fraction,
            ["vip"] = account.Vip,
            ["userId"] = row.UserId,
            ["rankPosition"] = position,
            ["userName"] = account.NickName,
            ["courseName"] = row.Name,
            ["curriculumName"] = row.Name,
        };
    }

    /// <summary>Items under the keys "0".."size-1" beside "size".</summary>
    private static JsonObject Indexed(IEnumerable<JsonObject> items)
    {
        var payload = new JsonObject();
        int size = 0;
        foreach (var item in items)
        {
            payload[(size++).ToString(CultureInfo.InvariantCulture)] = item;
        }
        payload["size"] = size;
        return payload;
    }
}
