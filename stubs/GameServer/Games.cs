// Stand-in for the game's web server: the personal courses' exclusive music and the game records behind the rankings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>One course of the exclusive music: its place (category, level, tier) and its songs by type.</summary>
    public class ExclusiveCourse
    {
        /// <summary>The category, sent as gameType (5 Champion, 6 Master, 7 Organization, 8 Grade, 9 Hanqi).</summary>
        public int GameType { get; set; }
        public int Level { get; set; }
        public string CourseLevelName { get; set; } = "";
        /// <summary>The tier 1..4 (Initiation, Primary, Middle, High).</summary>
        public int CourseLevel { get; set; }
        public int CourseId { get; set; }
        public string CourseName { get; set; } = "";
        public int Order { get; set; }
        public List<int> Basic { get; set; } = new List<int>();
        public List<int> Practice { get; set; } = new List<int>();
    }

    /// <summary>One submitted result (addGameRecord).</summary>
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

    /// <summary>A user's place on a board: the sum of their best score on each song that matches.</summary>
    public class RankEntry
    {
        public int UserId;
        public int Fraction;
        public int MaxLevel;
        public int CourseId;
        public int ReachedSeq;
    }

    public partial class Catalog
    {
        public List<ExclusiveCourse> ExclusiveMusic { get; set; } = new List<ExclusiveCourse>();
    }

    public partial class Store
    {
        private readonly List<GameRecord> gameRecords = new List<GameRecord>();

        public void AddGameRecord(GameRecord record)
        {
            record.Seq = gameRecords.Count + 1;
            record.At = DateTime.UtcNow;
            gameRecords.Add(record);
        }

        /// <summary>
        /// The board of one course type and game type, narrowed to a level and a song when they are
        /// given: each user's best record per song (score, then pass rate, then first), summed; best
        /// first, equal sums by who reached theirs first.
        /// </summary>
        public List<RankEntry> GameRanking(int courseType, int gameType, int? level, int? musicId)
        {
            return gameRecords.Where(r => r.CourseType == courseType && r.GameType == gameType
                    && (level == null || r.Level == level) && (musicId == null || r.MusicId == musicId) && FindById(r.UserId) != null)
                .GroupBy(r => r.UserId)
                .Select(user =>
                {
                    var bests = user.GroupBy(r => r.MusicId)
                        .Select(song => song.OrderByDescending(r => r.Fraction).ThenByDescending(r => r.PassRate).ThenBy(r => r.Seq).First())
                        .ToList();
                    var top = bests.OrderByDescending(r => r.Fraction).ThenBy(r => r.Seq).First();
                    return new RankEntry
                    {
                        UserId = user.Key,
                        Fraction = bests.Sum(r => r.Fraction),
                        MaxLevel = user.Max(r => r.Level),
                        CourseId = top.CourseId,
                        ReachedSeq = bests.Max(r => r.Seq),
                    };
                })
                .OrderByDescending(e => e.Fraction).ThenBy(e => e.ReachedSeq)
                .ToList();
        }

        /// <summary>The name of a lesson or an exclusive-music course, "" when there is none.</summary>
        public string CourseName(int courseId)
        {
            return Catalog.Courses.FirstOrDefault(k => k.CourseId == courseId)?.CourseName
                ?? Catalog.ExclusiveMusic.FirstOrDefault(k => k.CourseId == courseId)?.CourseName
                ?? "";
        }
    }
}
