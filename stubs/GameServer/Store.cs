// Stand-in for the game's web server: its in-memory state (accounts, tokens, SMS codes, MIDI delays) loaded from data/catalog.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public class Account
    {
        public int UserId { get; set; }
        public string Mobile { get; set; } = "";
        public string Password { get; set; } = "";
        public string NickName { get; set; } = "";
        public string ImgHead { get; set; } = "";
        public int BgId { get; set; }
        public int PetId { get; set; }
        public int Score { get; set; }
        public int Vip { get; set; }
        public int ChallengeType { get; set; }
        public string AppleId { get; set; } = "";
        public string Uuid { get; set; } = "";
        public int ChannelId { get; set; }
    }

    public class Goods
    {
        public int GoodsId { get; set; }
        public int GoodsType { get; set; }
        public string GoodsName { get; set; } = "";
        public string GoodsDesc { get; set; } = "";
        public string GoodsThumb { get; set; } = "";
        public string GoodsImg { get; set; } = "";
        public int Vip { get; set; }
    }

    public class NewAccountDefaults
    {
        public string ImgHead { get; set; } = "";
        public int BgId { get; set; }
        public int PetId { get; set; }
    }

    public partial class Catalog
    {
        public int InnerVersion { get; set; } = 1;
        public NewAccountDefaults NewAccount { get; set; } = new NewAccountDefaults();
        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Goods> Goods { get; set; } = new List<Goods>();
        public List<Dictionary<string, string>> Versions { get; set; } = new List<Dictionary<string, string>>();
    }

    public partial class Store
    {
        public const int PetType = 1;
        public const int BackgroundType = 2;
        public static readonly TimeSpan SmsLifetime = TimeSpan.FromMinutes(10);

        public readonly object Sync = new object();
        public Catalog Catalog { get; private set; }
        public string FilesDir { get; private set; }
        public List<Account> Accounts { get; private set; }
        public int LastUserId { get; private set; }

        private readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
        private readonly Dictionary<string, (string Code, DateTime Issued)> smsCodes = new Dictionary<string, (string, DateTime)>();
        private readonly Dictionary<int, int> midiDelays = new Dictionary<int, int>();

        public static Store Load(string dataDir)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            var catalog = JsonSerializer.Deserialize<Catalog>(File.ReadAllText(Path.Combine(dataDir, "catalog.json")), options);
            return new Store { Catalog = catalog, FilesDir = Path.Combine(dataDir, "files"), Accounts = catalog.Accounts };
        }

        public Account FindById(int userId)
        {
            return Accounts.FirstOrDefault(a => a.UserId == userId);
        }

        public Account FindByLogin(string mobile)
        {
            return Accounts.FirstOrDefault(a => a.Mobile.Length > 0 && string.Equals(a.Mobile, mobile.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public Account FindByUuid(string uuid)
        {
            return Accounts.FirstOrDefault(a => a.Uuid.Length > 0 && a.Uuid == uuid);
        }

        public Goods FindGoods(int goodsId, int goodsType)
        {
            return Catalog.Goods.FirstOrDefault(g => g.GoodsId == goodsId && g.GoodsType == goodsType);
        }

        public Account Create(string mobile, string password, string nickName)
        {
            int id = Accounts.Count == 0 ? 1 : Accounts.Max(a => a.UserId) + 1;
            var account = new Account
            {
                UserId = id,
                Mobile = mobile ?? "",
                Password = password ?? "",
                NickName = string.IsNullOrWhiteSpace(nickName) ? "Player" + id : nickName.Trim(),
                ImgHead = Catalog.NewAccount.ImgHead,
                BgId = Catalog.NewAccount.BgId,
                PetId = Catalog.NewAccount.PetId,
            };
            Accounts.Add(account);
            return account;
        }

        public void Delete(Account account)
        {
            Accounts.Remove(account);
            foreach (var token in tokens.Where(t => t.Value == account.UserId).Select(t => t.Key).ToList())
            {
                tokens.Remove(token);
            }
            midiDelays.Remove(account.UserId);
            records.RemoveAll(r => r.UserId == account.UserId);
            GameRecords.RemoveAll(r => r.UserId == account.UserId);
            ChallengeRecords.RemoveAll(r => r.UserId == account.UserId);
            styleRecords.RemoveAll(r => r.UserId == account.UserId);
            if (LastUserId == account.UserId)
            {
                LastUserId = 0;
            }
        }

        public string IssueToken(Account account)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokens[token] = account.UserId;
            LastUserId = account.UserId;
            return token;
        }

        public Account FindByToken(string token)
        {
            return token != null && tokens.TryGetValue(token, out int id) ? FindById(id) : null;
        }

        public string NewSmsCode(string purpose, string mobile)
        {
            int digits = RandomNumberGenerator.GetInt32(4, 7);
            int low = (int)Math.Pow(10, digits - 1);
            string code = RandomNumberGenerator.GetInt32(low, low * 10).ToString();
            smsCodes[SmsKey(purpose, mobile)] = (code, DateTime.UtcNow);
            return code;
        }

        public bool CheckSmsCode(string purpose, string mobile, string code)
        {
            return code != null && smsCodes.TryGetValue(SmsKey(purpose, mobile), out var issued)
                && issued.Code == code.Trim() && DateTime.UtcNow - issued.Issued <= SmsLifetime;
        }

        public void ConsumeSmsCode(string purpose, string mobile)
        {
            smsCodes.Remove(SmsKey(purpose, mobile));
        }

        public int GetMidiDelay(int userId)
        {
            return midiDelays.TryGetValue(userId, out int delay) ? delay : 0;
        }

        public void SetMidiDelay(int userId, int delay)
        {
            midiDelays[userId] = delay;
        }

        public static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text ?? ""))).ToLowerInvariant();
        }

        private static string SmsKey(string purpose, string mobile)
        {
            return purpose + ":" + mobile.Trim().ToLowerInvariant();
        }
    }
}
