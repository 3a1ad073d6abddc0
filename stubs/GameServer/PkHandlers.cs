// Stand-in for the game's web server: the PK catalogue (speed, rhythm and endurance songs by level).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;

namespace GameServer
{
    /// <summary>One song of a PK mode: gameType 2 speed (gameLevel in seconds, MP3 only, timeUnit the target hits),
    /// 3 rhythm (gameLevel 1-3), 4 endurance (speed the level).</summary>
    public class PkItem
    {
        public int GameType { get; set; }
        public int GameLevel { get; set; }
        public int CourseId { get; set; }
        public int MusicId { get; set; }
        public string LevelName { get; set; } = "";
        public string MusicName { get; set; } = "";
        public int TimeUnit { get; set; }
        public int Speed { get; set; }
        public string Chart { get; set; } = "";
        public string Audio { get; set; } = "";
    }

    public partial class Catalog
    {
        public List<PkItem> PkItems { get; set; } = new List<PkItem>();
    }
}

static partial class Handlers
{
    /// <summary>The songs of a PK mode, of one level when gameLevel is given.</summary>
    public static Reply PkDetailByType(Call c)
    {
        int? gameType = c.Int("gameType");
        if (gameType == null)
        {
            return Reply.Error(Codes.BadParameter);
        }
        int level = c.Int("gameLevel") ?? 0;
        var items = c.Store.Catalog.PkItems.Where(p => p.GameType == gameType && (level == 0 || p.GameLevel == level));
        var detail = new JsonArray();
        foreach (PkItem item in items)
        {
            detail.Add(new JsonObject
            {
                ["courseId"] = item.CourseId,
                ["timeUnit"] = item.TimeUnit,
                ["limit"] = 0,
                ["musicId"] = item.MusicId,
                ["exerciseCount"] = 0,
                ["levelName"] = item.LevelName,
                ["musicName"] = item.MusicName,
                ["midiFileUrl"] = item.Chart.Length > 0 ? c.FileUrl(item.Chart) : "",
                ["musicFileUrl"] = c.FileUrl(item.Audio),
                ["md5"] = "",
                ["gameLevel"] = item.GameLevel,
                ["speed"] = item.Speed,
            });
        }
        return Reply.Ok(new JsonObject { ["gameType"] = gameType, ["courseType"] = c.Int("courseType") ?? 2, ["gameDetail"] = detail });
    }
}
