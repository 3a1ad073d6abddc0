/// <summary>
/// Request structs for the game's web API, each holding the fields of one call and a Send that
/// builds its URL by appending the Api path to GameEntry.Http.RealWebAccount. Body calls take a
/// Dictionary from GameEntry.Pool, clear it, fill it under the server's key names and hand it to
/// SendData or SendDataNoneBlocking. Query calls format their fields into the URL instead. Some
/// fields are left out of the request when they hold a sentinel such as 0, -1 or an empty string. A
/// caller sets the fields, calls Send, and gets the reply through the callback.
/// </summary>
public struct AccountDeleteProto : WebProto {
    /// <summary>
    /// 用户删除账户
    /// </summary>
    public const string Api = "/yg/game/v2/user/delete";

    public string Pwd;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        // string.Format receives the already-joined URL as its format string, so here the result
        // is simply RealWebAccount followed by Api.
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + Api);
        // A pooled dictionary may still hold keys from an earlier request, so Clear must run
        // before filling it, or stale fields could be sent along.
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // Sends the lower-case MD5 of Pwd, the same form the login request sends when it has no
        // saved hash.
        dic["pwd"] = EncryptUtil.Md5(this.Pwd).ToLower();
        PridaVia.GameEntry.Http.SendData(uri, callback, true, false, dic);
    }
}
public struct AccountLogonProto : WebProto {
    /// <summary>
    /// 用户登录
    /// </summary>
    public const string Api = "/yg/game/account/login";
    /// <summary>
    /// 手机号
    /// </summary>
    public string Mobile;
    /// <summary>
    /// 密码
    /// </summary>
    public string Pwd;
    /// <summary>
    /// The saved password's MD5 (lower-case hex), sent as it is in place of Pwd's
    /// </summary>
    public string PwdMd5;
    /// <summary>
    /// Sent under "appleId" exactly as set, which puts a null value in the body when it is left
    /// unset.
    /// </summary>
    public string AppleId;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + AccountLogonProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        dic["mobile"] = this.Mobile;
        // The ?? operator tests only for null: a non-null PwdMd5, even an empty string, is sent
        // unchanged and Pwd is ignored. Only a null PwdMd5 falls back to hashing Pwd into
        // lower-case hex.
        dic["pwd"] = this.PwdMd5 ?? EncryptUtil.Md5(this.Pwd).ToLower();
        dic["appleId"] = this.AppleId;
        PridaVia.GameEntry.Http.SendData(uri, callback, true, false, dic);
    }
}
public struct AccountRegProto : WebProto {
    /// <summary>
    /// 用户注册接口
    /// </summary>
    public const string Api = "/yg/game/account/reg";
    /// <summary>
    /// 渠道ID
    /// </summary>
    public ushort ChannelId;
    /// <summary>
    /// 手机号
    /// </summary>
    public string Mobile;
    /// <summary>
    /// 密码
    /// </summary>
    public string Pwd;
    /// <summary>
    /// 昵称
    /// </summary>
    public string NickName;
    public string SmsCode;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + AccountRegProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // ChannelId is a ushort here, so the dictionary holds a boxed ushort, whereas InitProto
        // puts an int under the same key.
        dic["channelId"] = this.ChannelId;
        dic["mobile"] = this.Mobile;
        // Pwd is sent exactly as set; unlike the login and delete requests, this method applies no
        // hashing.
        dic["pwd"] = this.Pwd;
        dic["nickName"] = this.NickName;
        dic["smsCode"] = this.SmsCode;
        PridaVia.GameEntry.Http.SendData(uri, callback, true, false, dic);
    }
}
public struct AccountResetProto : WebProto {
    /// <summary>
    /// 用户找回密码
    /// </summary>
    public const string Api = "/yg/game/account/reset";
    public string Mobile;
    public string SmsCode;
    public string Pwd;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + AccountResetProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        dic["mobile"] = this.Mobile;
        dic["smsCode"] = this.SmsCode;
        // As in registration, the password is placed in the body as set, alongside the mobile
        // number and SMS code.
        dic["pwd"] = this.Pwd;
        PridaVia.GameEntry.Http.SendData(uri, callback, true, false, dic);
    }
}
public struct AddChallengeRecordProto : WebProto {
    /// <summary>
    /// 增加挑战记录
    /// </summary>
    public const string Api = "/yg/game/v2/addChallengeRecord";
    public int GameType;
    public int Level;
    public int CourseType;
    public int CourseId;
    public int MusicId;
    public int Id;
    public int Fraction;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + AddChallengeRecordProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // Every field is sent, zeros included; unlike ChallengeQRCodeProto, nothing here is
        // dropped when it is 0.
        dic["courseType"] = this.CourseType;
        dic["gameType"] = this.GameType;
        dic["level"] = this.Level;
        dic["courseId"] = this.CourseId;
        dic["musicId"] = this.MusicId;
        dic["id"] = this.Id;
        dic["fraction"] = this.Fraction;
        // Record uploads such as this one use the six-argument SendData overload. Keep that
        // argument order, since it differs from the five-argument form used by login and search.
        PridaVia.GameEntry.Http.SendData(uri, callback, false, true, false, dic);
    }
}
public struct AddGameRecordProto : WebProto {
    /// <summary>
    /// 增加游戏记录
    /// </summary>
    public const string Api = "/yg/game/v2/addGameRecord";
    public int CourseType;
    public int GameType;
    public int Level;
    public int CourseId;
    public int MusicId;
    public int Fraction;
    public int PassRate;
    public int Time;
    public float Bpm;
    public int Hit;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + AddGameRecordProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        dic["courseType"] = this.CourseType;
        dic["gameType"] = this.GameType;
        dic["level"] = this.Level;
        dic["courseId"] = this.CourseId;
        dic["musicId"] = this.MusicId;
        dic["fraction"] = this.Fraction;
        dic["passRate"] = this.PassRate;
        dic["time"] = this.Time;
        // Bpm is a float, so the dictionary holds a boxed float while every other value in this
        // body is an int.
        dic["bpm"] = this.Bpm;
        dic["hit"] = this.Hit;
        PridaVia.GameEntry.Http.SendData(uri, callback, false, true, false, dic);
    }
}
public struct AddHitNailRecordProto : WebProto {
    /// <summary>
    /// 打钉子增加游戏记录
    /// </summary>
    public const string Api = "/yg/game/v2/addRecordStyleCurriculum";
    /// <summary>
    /// StyleCurriculumId and Fraction are long and Bpm is double, wider than the int and float used
    /// by the other record requests.
    /// </summary>
    public long StyleCurriculumId;
    public long Fraction;
    public int PassRate;
    public int Time;
    public double Bpm;
    public int Hits;
    public int Type;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + AddHitNailRecordProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // Keys here start with capitals, unlike most requests in this file. They go out exactly as
        // written, so keep the casing when editing.
        dic["StyleCurriculumId"] = this.StyleCurriculumId;
        dic["Fraction"] = this.Fraction;
        dic["PassRate"] = this.PassRate;
        dic["Time"] = this.Time;
        dic["Bpm"] = this.Bpm;
        dic["Hits"] = this.Hits;
        dic["Type"] = this.Type;
        PridaVia.GameEntry.Http.SendData(uri, callback, false, true, false, dic);
    }
}
public struct ChallengeInfoProto : WebProto {
    /// <summary>
    /// 挑战结果分享页面详情
    /// </summary>
    public const string Api = "/yg/game/v2/getChallengeRecordInfo";
    public int Id;
    public string Url;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        // A non-empty Url is used verbatim in place of the built URL, and Id is then ignored. A
        // null or empty Url falls back to the API path with the id query.
        if (!string.IsNullOrEmpty(Url)) {
            PridaVia.GameEntry.Http.SendDataNoneBlocking(Url, callback);
        } else {
            string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + ChallengeInfoProto.Api);

            // With Id 42 the request goes to RealWebAccount +
            // "/yg/game/v2/getChallengeRecordInfo?id=42".
            PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?id={1}", uri, this.Id), callback);
        }
    }
}
public struct ChallengeProto : WebProto {
    /// <summary>
    /// 挑战历史记录接口
    /// </summary>
    public const string Api = "/yg/game/v2/challengeRecordList";
    public int GameType;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + ChallengeProto.Api);
        // The game type rides in the query string; the call has no body and goes through
        // SendDataNoneBlocking.
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?gameType={1}", uri, this.GameType), callback);
    }
}
public struct ChallengeQRCodeProto : WebProto {
    /// <summary>
    /// 生成挑战分享页面的二维码
    /// </summary>
    public const string Api = "/yg/game/v2/activity/create/activity-code";
    public int GameType;
    public int Level;
    public int CourseType;
    public int CourseId;
    public int MusicId;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + ChallengeQRCodeProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        dic["gameType"] = this.GameType;
        dic["level"] = this.Level;
        dic["courseType"] = this.CourseType;
        dic["courseId"] = this.CourseId;
        // A MusicId of 0 leaves "musicId" out of the body, so 0 cannot be sent as a real id. The
        // other four fields are always sent.
        if (this.MusicId != 0) {
            dic["musicId"] = this.MusicId;
        }
        PridaVia.GameEntry.Http.SendData(uri, callback, false, true, false, dic);
    }
}
public struct ChallengeRankProto : WebProto {
    /// <summary>
    /// 获取好友榜/全球榜的列表
    /// </summary>
    public const string Api = "/yg/game/v2/challengeRecord/list";
    public int GameType;
    public int CourseType;
    public string DateType;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + ChallengeRankProto.Api);
        // The three fields are formatted into the query without escaping, and the body argument is
        // null. A null DateType formats as an empty string: GameType 1, CourseType 2 and DateType
        // null give "?gameType=1&courseType=2&dateType=".
        PridaVia.GameEntry.Http.SendData(string.Format("{0}?gameType={1}&courseType={2}&dateType={3}", uri, GameType, CourseType, DateType), callback, false, false, null);
    }
}
public struct ChallengeResultInfoProto : WebProto {
    /// <summary>
    /// 挑战分享页面详情
    /// </summary>
    public const string Api = "/yg/game/v2/getChallengeRecordInfo";
    public int Id;
    /// <summary>
    /// Same path and query as ChallengeInfoProto but without the Url override, so this request
    /// always targets RealWebAccount.
    /// </summary>
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + ChallengeResultInfoProto.Api);
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?id={1}", uri, this.Id), callback);
    }
}
public struct CourseLevelProto : WebProto {
    public const string Api = "/yg/game/course/level/list";
    public int UserId;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + CourseLevelProto.Api);
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?userId={1}", uri, this.UserId), callback);
    }
}
public struct CourseListProto : WebProto {
    /// <summary>
    /// 课程列表
    /// </summary>
    public const string Api = "/yg/game/course/list";
    public int UserId;
    public int CourseLevelId;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + CourseListProto.Api);
        // Query keys here are capitalized, unlike CourseLevelProto's "userId", and are sent as
        // written. With UserId 7 and CourseLevelId 3 the query is "?UserId=7&CourseLevelId=3".
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?UserId={1}&CourseLevelId={2}", uri, this.UserId, this.CourseLevelId), callback);
    }
}
public struct FindFAQProto : WebProto {
    /// <summary>
    /// 游戏搜索 聊天列表
    /// </summary>
    public const string Api = "/yg/game/v2/faq/find";
    /// <summary>
    /// 类型 1:游戏玩法 2:谱线生成 3:预约助教 4:乐理学习 5:练琴技巧
    /// </summary>
    public int Type;
    /// <summary>
    /// 搜索关键字
    /// </summary>
    public string Search;
    /// <summary>
    /// 当前页(默认第1页)
    /// </summary>
    public int Page;
    /// <summary>
    /// 每页最大数
    /// </summary>
    public int Limit;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + FindFAQProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // limit is always sent, even when Limit is 0. type and page are added only when non-zero,
        // and search only when non-empty, so default values leave those keys out.
        dic["limit"] = this.Limit;
        if (this.Type != 0) {
            dic["type"] = this.Type;
        }
        if (!string.IsNullOrEmpty(this.Search)) {
            dic["search"] = this.Search;
        }
        if (this.Page != 0) {
            dic["page"] = this.Page;
        }
        PridaVia.GameEntry.Http.SendData(uri, callback, true, false, dic);
    }
}
public struct GameRecordProto : WebProto {
    /// <summary>
    /// 我的课程训练/挑战数据统计
    /// </summary>
    public const string Api = "/yg/game/myStatistics";
    public int UserId;
    public int Count;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + GameRecordProto.Api);
        // Only userId goes in the query; it is sent through SendData with a null body rather than
        // through the non-blocking variant.
        PridaVia.GameEntry.Http.SendData(string.Format("{0}?userId={1}", uri, this.UserId), callback, false, false, null);
    }
}
public struct GameRecordTotalProto : WebProto {
    /// <summary>
    /// 我的总成绩统计
    /// </summary>
    public const string Api = "/yg/game/myTotalStatistics";
    public int UserId;
    public int Count;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + GameRecordTotalProto.Api);
        // Same shape as GameRecordProto; only the path differs.
        PridaVia.GameEntry.Http.SendData(string.Format("{0}?userId={1}", uri, this.UserId), callback, false, false, null);
    }
}
public struct GetExclusiveMusicProto : WebProto {
    /// <summary>
    /// 曲库列表接口
    /// </summary>
    public const string Api = "/yg/game/v2/exclusiveMusic/list";
    public int GameType;
    public int Level;
    public int CourseId;
    public int CourseLevel;
    public int Type;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + GetExclusiveMusicProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // gameType is always sent, while level, courseId and courseLevel are dropped when they are
        // 0.
        dic["gameType"] = this.GameType;
        if (this.Level != 0) {
            dic["level"] = this.Level;
        }
        if (this.CourseId != 0) {
            dic["courseId"] = this.CourseId;
        }
        if (this.CourseLevel != 0) {
            dic["courseLevel"] = this.CourseLevel;
        }
        // Type uses -1 rather than 0 as its absent value, so a default-initialized struct sends
        // Type 0; set it to -1 to leave the key out. The key is capitalized, unlike the others in
        // this body.
        if (this.Type != -1) {
            dic["Type"] = this.Type;
        }
        PridaVia.GameEntry.Http.SendData(uri, callback, true, false, dic);
    }
}
public struct GetPersonDetailByTypeProto : WebProto {
    /// <summary>
    /// 最近挑战记录
    /// </summary>
    public const string Api = "/yg/game/v2/getOwnType";
    public int CourseType;
    public int GameType;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + GetPersonDetailByTypeProto.Api);
        // Both values are formatted into the query, and SendData gets a null body.
        PridaVia.GameEntry.Http.SendData(string.Format("{0}?courseType={1}&gameType={2}", uri, this.CourseType, this.GameType), callback, false, false, null);
    }
}
public struct GetPkDetailByTypeProto : WebProto {
    /// <summary>
    /// 好友/全球排行榜
    /// </summary>
    public const string Api = "/yg/game/v2/getPkDetailByType";
    public int CourseType;
    public int GameType;
    public int GameLevel;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + GetPkDetailByTypeProto.Api);
        // gameLevel joins the query only when it is non-zero. CourseType 1, GameType 2 and
        // GameLevel 0 give "?courseType=1&gameType=2"; a GameLevel of 3 appends "&gameLevel=3".
        if (this.GameLevel != 0) {
            PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?courseType={1}&gameType={2}&gameLevel={3}", uri, this.CourseType, this.GameType, this.GameLevel), callback);
        } else {
            PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?courseType={1}&gameType={2}", uri, this.CourseType, this.GameType), callback);
        }
    }
}
public struct GetVersionProto : WebProto {
    public const string Api = "/yg/game/getVersion";
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + GetVersionProto.Api);
        // Formatting with "{0}" returns uri unchanged, so the request carries no parameters.
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}", uri), callback);
    }
}
public struct HitNailListProto : WebProto {
    public const string Api = "/yg/game/v2/StyleCurriculumList";
    public int Type;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + HitNailListProto.Api);
        // Type is the only parameter and is always sent, 0 included.
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?type={1}", uri, this.Type), callback);
    }
}
public struct HitNailRankProto : WebProto {
    /// <summary>
    /// 风格课程排行榜 唱游风格课内分别用Type 1 和 2 区分
    /// </summary>
    public const string Api = "/yg/game/v2/curriculum/rank/list";
    public int Type;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + HitNailRankProto.Api);
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?type={1}", uri, this.Type), callback);
    }
}
public struct HitNailResultProto : WebProto {
    /// <summary>
    /// 风格结果
    /// </summary>
    public const string Api = "/yg/game/v2/StyleCurriculumRank";
    public long MusicId;
    public long UserId;
    public int Type;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + HitNailResultProto.Api);
        // The query order is userId, musicId, type, which differs from the field order; both ids
        // are long and are printed in full.
        PridaVia.GameEntry.Http.SendData(string.Format("{0}?userId={1}&musicId={2}&type={3}", uri, this.UserId, this.MusicId, this.Type), callback, false, false, null);
    }
}
public struct InitProto : WebProto {
    public const string Api = "/yg/game/init";
    public int ChannelId;
    public int InnerVersion;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + InitProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // Both values are always sent, through the six-argument SendData like the record uploads.
        dic["channelId"] = this.ChannelId;
        dic["innerVersion"] = this.InnerVersion;
        PridaVia.GameEntry.Http.SendData(uri, callback, false, true, false, dic);
    }
}
public struct MessageContactwayProto : WebProto {
    /// <summary>
    /// 工作人员联系方式
    /// </summary>
    public const string Api = "/yg/game/v2/message/contactway";
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + MessageContactwayProto.Api);
        // The call takes no parameters: the bare API URL goes to SendData with a null body.
        PridaVia.GameEntry.Http.SendData(uri, callback, false, false, null);
    }
}
public struct MidiSettingGetProto : WebProto {
    /// <summary>
    /// Shares its path with MidiSettingSetProto. This struct reads the setting by putting userId in
    /// the query, with no body.
    /// </summary>
    public const string Api = "/yg/game/midi/config";

    public int UserId;

    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + MidiSettingGetProto.Api);
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?userId={1}", uri, this.UserId), callback);
    }
}
public struct MidiSettingSetProto : WebProto {
    public const string Api = "/yg/game/midi/config";

    public int UserId;

    public int DelayValue;

    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + MidiSettingSetProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // The user id goes under "uid" here, while the matching read sends "userId" in the query
        // string.
        dic["uid"] = this.UserId;
        dic["delayValue"] = this.DelayValue;
        // Unlike most body requests, this one passes the dictionary to SendDataNoneBlocking rather
        // than to SendData.
        PridaVia.GameEntry.Http.SendDataNoneBlocking(uri, callback, true, false, dic);
    }
}
public struct MusicListProto : WebProto {
    public const string Api = "/yg/game/course/music/list";
    public bool IsSuccess;
    public int UserId;
    public int Type;
    public int CourseId;
    public int CourseLevelId;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + MusicListProto.Api);
        // All four ids are formatted into the query with capitalized keys, zeros included. UserId
        // 7, Type 1, CourseId 5 and CourseLevelId 2 give
        // "?UserId=7&Type=1&CourseId=5&CourseLevelId=2".
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?UserId={1}&Type={2}&CourseId={3}&CourseLevelId={4}", uri, this.UserId, this.Type, this.CourseId, this.CourseLevelId), callback);
    }
}
public struct MusicRankProto : WebProto {
    public const string Api = "/yg/game/course/music/rank";
    public int UserId;
    public int MusicId;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + MusicRankProto.Api);
        // musicId comes before userId in the query, the reverse of the field order.
        PridaVia.GameEntry.Http.SendDataNoneBlocking(string.Format("{0}?musicId={1}&userId={2}", uri, this.MusicId, this.UserId), callback);
    }
}
public struct MusicRecordingProto : WebProto {
    /// <summary>
    /// 数据填入
    /// </summary>
    public const string Api = "/yg/game/v2/addRecord";
    public int UserId;
    public int MusicId;
    public int CourseId;
    public int Fraction;
    public int PassRate;
    public int Type;
    public int CourseLevelId;
    public float Bpm;
    public int Time;
    public int Hits;
    public void Send(PridaVia.HttpSendDataCallBack callback) {
        string uri = string.Format(PridaVia.GameEntry.Http.RealWebAccount + MusicRecordingProto.Api);
        var dic = PridaVia.GameEntry.Pool.DequeueClassObject<System.Collections.Generic.Dictionary<string, object>>();
        dic.Clear();
        // Keys here start with capitals and all ten fields are sent, zeros included. Unlike
        // AddGameRecordProto, this body also carries the user id.
        dic["UserId"] = this.UserId;
        dic["MusicId"] = this.MusicId;
        dic["CourseId"] = this.CourseId;
        dic["Fraction"] = this.Fraction;
        dic["PassRate"] = this.PassRate;
        dic["Type"] = this.Type;
        dic["CourseLevelId"] = this.CourseLevelId;
        dic["Bpm"] = this.Bpm;
        dic["Time"] = this.Time;
        dic["Hits"] = this.Hits;
        PridaVia.GameEntry.Http.SendData(uri, callback, false, true, false, dic);
    }
}
