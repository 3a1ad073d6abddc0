// Stand-in for the game's web server: the game records of PK and personal rounds (addGameRecord) and the
// rankings computed from them (course/rank/list).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;

namespace GameServer
{
    /// <summary>One submitted round (addGameRecord); Seq orders equal scores by who got there first.</summary>
    public class GameRecord
    {
        public int Seq;
        public int UserId;
        public int CourseType;
        public int GameType;
        public int Level;
        public int CourseId;
        public int MusicId;
        public int Fraction;
        public int PassRate;
        public int Time;
        public double Bpm;
        public int Hit;
        public DateTime At;
    }

    public partial class Store
    {
        public readonly List<GameRecord> GameRecords = new List<GameRecord>();

        /// <summary>Each user's best round of a board (courseType, gameType, and the level and the song when given), best first.</summary>
        public List<GameRecord> GameRanking(int courseType, int gameType, int level, int musicId)
        {
            return GameRecords.Where(r => r.CourseType == courseType && r.GameType == gameType && (level == 0 || r.Level == level)
                    && (musicId == 0 || r.MusicId == musicId) && FindById(r.UserId) != null)
                .GroupBy(r => r.UserId)
                .Select(g => g.OrderByDescending(r => r.Fraction).ThenBy(r => r.Seq).First())
                .OrderByDescending(r => r.Fraction).ThenBy(r => r.Seq)
                .ToList();
        }
    }
}

static partial class Handlers
{
    public static Reply AddGameRecord(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        var record = new GameRecord
        {
            Seq = c.Store.GameRecords.Count + 1,
            UserId = account.UserId,
            CourseType = c.Int("courseType") ?? 2,
            GameType = c.Int("gameType") ?? 0,
            Level = c.Int("level") ?? 0,
            CourseId = c.Int("courseId") ?? 0,
            MusicId = c.Int("musicId") ?? 0,
            Fraction = c.Int("fraction") ?? 0,
            PassRate = c.Int("passRate") ?? 0,
            Time = c.Int("time") ?? 0,
            Bpm = double.TryParse(c.Str("bpm"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double bpm) ? bpm : 0,
            Hit = c.Int("hit") ?? 0,
            At = DateTime.UtcNow,
        };
        c.Store.GameRecords.Add(record);
        return Reply.Ok(new JsonObject { ["IsSuccess"] = "1" });
    }
}
