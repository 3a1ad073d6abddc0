// Stand-in for the game's web server: the hit-nail styles and their submitted records.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A hit-nail style of one mode (Type 1 ear training, 2 sight reading) with its chart and audio.</summary>
    public class Style
    {
        public int Id { get; set; }
        public int Type { get; set; }
        public string StyleName { get; set; } = "";
        public string Chart { get; set; } = "";
        public string Audio { get; set; } = "";
        /// <summary>A style the caller must have passed before this one unlocks (0: none).</summary>
        public int After { get; set; }
    }

    public partial class Catalog
    {
        public List<Style> Styles { get; set; } = new List<Style>();
    }

    public partial class Store
    {
        /// <summary>Style results (addRecordStyleCurriculum), kept as song records with MusicId = the style id.</summary>
        private readonly List<SongRecord> styleRecords = new List<SongRecord>();

        /// <summary>The style results, also behind the ranking form's hit-nail boards and the practice statistics.</summary>
        public IReadOnlyList<SongRecord> StyleRecords => styleRecords;

        public Style FindStyle(int id)
        {
            return Catalog.Styles.FirstOrDefault(s => s.Id == id);
        }

        public SongRecord AddStyleRecord(SongRecord record)
        {
            return Add(styleRecords, record);
        }

        public bool StylePassed(int userId, int id)
        {
            return Passed(styleRecords, userId, id);
        }

        public bool StyleUnlocked(int userId, Style style)
        {
            return style.After == 0 || StylePassed(userId, style.After);
        }

        public List<SongRecord> StyleRanking(int id)
        {
            return Best(styleRecords.Where(r => r.MusicId == id));
        }
    }
}
