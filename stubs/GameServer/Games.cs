// Stand-in for the game's web server: the personal courses' exclusive music.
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

    public partial class Catalog
    {
        public List<ExclusiveCourse> ExclusiveMusic { get; set; } = new List<ExclusiveCourse>();
    }
}
