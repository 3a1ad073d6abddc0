// Stand-in for the game's web server: the course catalogue (levels, lessons, songs) and the submitted song records.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class CourseLevel
    {
        public int LevelId { get; set; }
        public int Vip { get; set; }
    }

    public class Course
    {
        public int CourseId { get; set; }
        public int CourseLevelId { get; set; }
        public string CourseName { get; set; } = "";
        public int SerialNumber { get; set; }
        public int Vip { get; set; }
        public List<int> Basic { get; set; } = new List<int>();
        public List<int> Practice { get; set; } = new List<int>();
    }

    public class Song
    {
        public int MusicId { get; set; }
        public string MusicName { get; set; } = "";
        public string Chart { get; set; } = "";
        public string Audio { get; set; } = "";
        /// <summary>A song the caller must have passed before this one unlocks (0: none).</summary>
        public int After { get; set; }
    }

    /// <summary>One submitted result (addRecord); Seq orders equal results by who got there first.</summary>
    public class SongRecord
    {
        public int Seq;
        public int UserId;
        public int MusicId;
        public int CourseId;
        public int CourseLevelId;
        public int Type;
        public int Fraction;
        public int PassRate;
        public double Bpm;
        public int Time;
        public int Hits;
        public DateTime At;
    }

    public partial class Catalog
    {
        public List<CourseLevel> CourseLevels { get; set; } = new List<CourseLevel>();
        public List<Course> Courses { get; set; } = new List<Course>();
        public List<Song> Songs { get; set; } = new List<Song>();
    }

    public partial class Store
    {
        /// <summary>The pass line of the result screen: a song is passed at this pass rate or more.</summary>
        public const int PassLine = 90;

        private readonly List<SongRecord> records = new List<SongRecord>();

        public Song FindSong(int musicId)
        {
            return Catalog.Songs.FirstOrDefault(s => s.MusicId == musicId);
        }

        /// <summary>The VIP level a lesson needs: its own or its level's, whichever is higher.</summary>
        public int VipFor(Course course)
        {
            int levelVip = Catalog.CourseLevels.FirstOrDefault(l => l.LevelId == course.CourseLevelId)?.Vip ?? 0;
            return Math.Max(levelVip, course.Vip);
        }

        public SongRecord AddRecord(SongRecord record)
        {
            return Add(records, record);
        }

        public bool Passed(int userId, int musicId)
        {
            return Passed(records, userId, musicId);
        }

        public bool SongUnlocked(int userId, Song song)
        {
            return song.After == 0 || Passed(userId, song.After);
        }

        /// <summary>Each user's best record of the song (score, then pass rate, then first), best first.</summary>
        public List<SongRecord> Ranking(int musicId)
        {
            return Best(records.Where(r => r.MusicId == musicId));
        }

        private static SongRecord Add(List<SongRecord> list, SongRecord record)
        {
            record.Seq = list.Count + 1;
            record.At = DateTime.UtcNow;
            list.Add(record);
            return record;
        }

        private static bool Passed(List<SongRecord> list, int userId, int id)
        {
            return list.Any(r => r.UserId == userId && r.MusicId == id && r.PassRate >= PassLine);
        }

        /// <summary>Each user's best of the records (score, then pass rate, then first), best first.</summary>
        private List<SongRecord> Best(IEnumerable<SongRecord> list)
        {
            return list.Where(r => FindById(r.UserId) != null)
                .GroupBy(r => r.UserId)
                .Select(g => g.OrderByDescending(r => r.Fraction).ThenByDescending(r => r.PassRate).ThenBy(r => r.Seq).First())
                .OrderByDescending(r => r.Fraction).ThenByDescending(r => r.PassRate).ThenBy(r => r.Seq)
                .ToList();
        }
    }
}
