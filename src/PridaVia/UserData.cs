/*
 * Holds the logged-on account's id and one AccountEntity of profile fields, which
 * AccountEntity.Update overwrites all at once; Dispose releases nothing.
 */
using System;

namespace PridaVia
{
    /// <summary>
    /// The logged-on account.
    /// </summary>
    public class UserData : IDisposable
    {
        public int AccountId;

        /// <summary>
        /// The entity is created with the data object and kept; the setter is private, so callers
        /// change it only through Update.
        /// </summary>
        public AccountEntity AccountEntity { get; private set; } = new AccountEntity();

        public void Dispose()
        {
        }
    }

    public class AccountEntity
    {
        public int UserId;
        public string OpenId;
        public string Mobile;
        public string NickName;
        public string ImgHead;
        public int Score;
        public bool IsBind;
        public string DeviceId;
        public string ImgBg;
        public string ImgPet;
        public int Vip;
        public int ChallengeType;

        /// <summary>
        /// Every field is replaced, so a caller must pass the current value of any field it does
        /// not mean to change.
        /// </summary>
        public void Update(int userId, string openId, string mobile, string nickName, string imgHead, int score, bool isBind, string deviceId, string imgBg, string imgPet, int vip, int challengeType)
        {
            UserId = userId;
            OpenId = openId;
            Mobile = mobile;
            NickName = nickName;
            ImgHead = imgHead;
            Score = score;
            IsBind = isBind;
            DeviceId = deviceId;
            ImgBg = imgBg;
            ImgPet = imgPet;
            Vip = vip;
            ChallengeType = challengeType;
        }
    }
}
