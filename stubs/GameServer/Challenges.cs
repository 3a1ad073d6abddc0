// Stand-in for the game's web server: friend challenges (activity-code, challengeRecordList, getChallengeRecordInfo,
// addChallengeRecord) and their QR images (QRCoder), which hold the challenge-info URL.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Microsoft.AspNetCore.Http;
using QRCoder;

namespace GameServer
{
    /// <summary>A PK song that one player (the initiator) sets and one other player (the challenger) answers;
    /// a score of 0 or none counts as not played yet.</summary>
    public class Challenge
    {
        public int Id { get; set; }
        public int InitiatorId { get; set; }
        /// <summary>0 until another player sends a round.</summary>
        public int ChallengerId { get; set; }
        public int GameType { get; set; }
        public int Level { get; set; }
        public int CourseId { get; set; }
        public int MusicId { get; set; }
        public int InitiatorFraction { get; set; }
        public int? Fraction { get; set; }

        /// <summary>"0" while either side has not played, then "1" the initiator won, "2" the challenger won, "3" a draw.</summary>
        public string Results
        {
            get
            {
                if (InitiatorFraction == 0 || (Fraction ?? 0) == 0)
                {
                    return "0";
                }
                return InitiatorFraction > Fraction ? "1" : InitiatorFraction < Fraction ? "2" : "3";
            }
        }
    }

    public partial class Catalog
    {
        public List<Challenge> Challenges { get; set; } = new List<Challenge>();
    }
}

static partial class Handlers
{
    /// <summary>A new challenge of the caller on a PK speed or rhythm song; its QR image holds the challenge-info URL.</summary>
    public static Reply CreateChallenge(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        int gameType = c.Int("gameType") ?? 0;
        int courseId = c.Int("courseId") ?? 0;
        if (gameType != 2 && gameType != 3)
        {
            return Reply.Error(Codes.BadParameter);
        }
        var item = c.Store.Catalog.PkItems.FirstOrDefault(p => p.GameType == gameType && p.CourseId == courseId);
        if (item == null)
        {
            return Reply.Error(Codes.UnknownGoods);
        }
        var challenges = c.Store.Catalog.Challenges;
        var challenge = new Challenge
        {
            Id = challenges.Count == 0 ? 1 : challenges.Max(x => x.Id) + 1,
            InitiatorId = account.UserId,
            GameType = gameType,
            Level = c.Int("level") ?? item.GameLevel,
            CourseId = courseId,
            MusicId = item.MusicId,
        };
        challenges.Add(challenge);
        return Reply.Ok(new JsonObject { ["qrCode"] = c.BaseUrl + "/qr/challenge" + challenge.Id + ".png", ["id"] = challenge.Id });
    }

    /// <summary>The caller's challenges of one game type (started or answered), oldest first, under keys "0".."size-1".</summary>
    public static Reply ChallengeRecordList(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        int gameType = c.Int("gameType") ?? 0;
        var rows = c.Store.Catalog.Challenges
            .Where(x => x.GameType == gameType && (x.InitiatorId == account.UserId || x.ChallengerId == account.UserId))
            .OrderBy(x => x.Id).ToList();
        var payload = new JsonObject { ["size"] = rows.Count };
        for (int i = 0; i < rows.Count; i++)
        {
            payload[i.ToString()] = new JsonObject
            {
                ["id"] = rows[i].Id,
                ["results"] = rows[i].Results,
                ["name"] = c.Store.FindById(rows[i].ChallengerId)?.NickName ?? "",
                ["fraction"] = rows[i].Fraction,
                ["initiator"] = c.Store.FindById(rows[i].InitiatorId)?.NickName ?? "",
                ["initiatorFraction"] = rows[i].InitiatorFraction,
            };
        }
        return Reply.Ok(payload);
    }

    /// <summary>What the client needs to play a challenge: its song and files; an unknown id gives an empty payload
    /// (courseId 0).</summary>
    public static Reply ChallengeInfo(Call c)
    {
        var challenge = c.Store.Catalog.Challenges.FirstOrDefault(x => x.Id == c.Int("id"));
        var item = challenge == null ? null
            : c.Store.Catalog.PkItems.FirstOrDefault(p => p.GameType == challenge.GameType && p.CourseId == challenge.CourseId);
        if (item == null)
        {
            return Reply.Ok(new JsonObject());
        }
        return Reply.Ok(new JsonObject
        {
            ["id"] = challenge.Id,
            ["courseId"] = challenge.CourseId,
            ["courseType"] = 2,
            ["gameType"] = challenge.GameType,
            ["level"] = challenge.Level,
            ["musicId"] = challenge.MusicId,
            ["midiFileUrl"] = item.Chart.Length > 0 ? c.FileUrl(item.Chart) : "",
            ["musicFileUrl"] = c.FileUrl(item.Audio),
            ["musicName"] = item.MusicName,
            ["timeUnit"] = item.TimeUnit,
        });
    }

    /// <summary>The caller's round of a challenge: the initiator's score, or the challenger's (the first other player
    /// to send one becomes the challenger); the round also counts on its PK board (course/rank/list).</summary>
    public static Reply AddChallengeRecord(Call c)
    {
        var account = c.Caller();
        if (account == null)
        {
            return Reply.Error(Codes.NotLoggedOn);
        }
        var challenge = c.Store.Catalog.Challenges.FirstOrDefault(x => x.Id == c.Int("id"));
        int? fraction = c.Int("fraction");
        if (challenge == null || fraction == null
            || (challenge.InitiatorId != account.UserId && challenge.ChallengerId != 0 && challenge.ChallengerId != account.UserId))
        {
            return Reply.Error(Codes.BadParameter);
        }
        if (challenge.InitiatorId == account.UserId)
        {
            challenge.InitiatorFraction = fraction.Value;
        }
        else
        {
            challenge.ChallengerId = account.UserId;
            challenge.Fraction = fraction;
        }
        c.Store.GameRecords.Add(new GameRecord
        {
            Seq = c.Store.GameRecords.Count + 1,
            UserId = account.UserId,
            CourseType = c.Int("courseType") ?? 2,
            GameType = challenge.GameType,
            Level = c.Int("level") ?? 0,
            CourseId = challenge.CourseId,
            MusicId = challenge.MusicId,
            Fraction = fraction.Value,
            Hit = fraction.Value,
            At = System.DateTime.UtcNow,
        });
        c.Store.ChallengeRecords.Add(new ChallengeRecord
        {
            Seq = c.Store.ChallengeRecords.Count + 1,
            UserId = account.UserId,
            GameType = challenge.GameType,
            ChallengeId = challenge.Id,
            Fraction = fraction.Value,
            At = System.DateTime.UtcNow,
        });
        return Reply.Ok(new JsonObject { ["IsSuccess"] = "1", ["results"] = challenge.Results });
    }

    /// <summary>The QR image of a challenge: a PNG holding its challenge-info URL on the request's own host.</summary>
    public static IResult ChallengeQrImage(HttpContext context, Store store, int id)
    {
        lock (store.Sync)
        {
            if (!store.Catalog.Challenges.Any(x => x.Id == id))
            {
                return Results.NotFound();
            }
        }
        string url = $"{context.Request.Scheme}://{context.Request.Host}/yg/game/v2/getChallengeRecordInfo?id={id}";
        using (var generator = new QRCodeGenerator())
        using (QRCodeData data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.M))
        {
            return Results.Bytes(new PngByteQRCode(data).GetGraphic(8), "image/png");
        }
    }
}
