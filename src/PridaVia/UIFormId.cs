namespace PridaVia
{
    /// <summary>
    /// 窗体Id
    /// </summary>
    public class UIFormId
    {
        /// <summary>
        /// 新手教程
        /// </summary>
        public const int Test = 0;
        /// <summary>
        /// 进度条
        /// </summary>
        public const int UILoading = 1;
        /// <summary>
        /// 网络请求Loading
        /// </summary>
        public const int UINetLoading = 2;
        /// <summary>
        /// 通用提示
        /// </summary>
        public const int UITip = 3;
        /// <summary>
        /// 提示框
        /// </summary>
        public const int UIDialog = 4;
        /// <summary>
        /// 更新
        /// </summary>
        public const int UILaunch = 5;
        /// <summary>
        /// 登录页面
        /// </summary>
        public const int UILogOn = 6;
        /// <summary>
        /// 网页
        /// </summary>
        public const int UIWeb = 7;
        /// <summary>
        /// 手机号登录
        /// </summary>
        public const int UIPhoneLogOn = 8;
        /// <summary>
        /// 注册
        /// </summary>
        public const int UIReg = 9;
        /// <summary>
        /// 忘记密码
        /// </summary>
        public const int UIForget = 10;
        /// <summary>
        /// 主页面
        /// </summary>
        public const int UIMain = 11;
        /// <summary>
        /// 排行榜
        /// </summary>
        public const int UIRanking = 12;
        /// <summary>
        /// 蓝牙列表
        /// </summary>
        public const int UIBluetooth = 13;
        /// <summary>
        /// 联系我们
        /// </summary>
        public const int UIContact = 14;
        /// <summary>
        /// 帮助
        /// </summary>
        public const int UIHelp = 15;
        /// <summary>
        /// 个人信息
        /// </summary>
        public const int UIUserInfo = 16;
        /// <summary>
        /// 演奏记录视频
        /// </summary>
        public const int UIVideo = 17;
        /// <summary>
        /// 最近演奏
        /// </summary>
        public const int UIRecord = 18;
        /// <summary>
        /// 节拍器
        /// </summary>
        public const int UIMetronome = 19;
        /// <summary>
        /// 节拍器弹窗
        /// </summary>
        public const int UIMetronomePause = 20;
        /// <summary>
        /// 节拍器设置
        /// </summary>
        public const int UIMetronomeSetting = 21;
        /// <summary>
        /// 成长旅程
        /// </summary>
        public const int UIGrowthProcess = 22;
        /// <summary>
        /// 游戏选择
        /// </summary>
        public const int UIGameList = 23;
        /// <summary>
        /// 作品
        /// </summary>
        public const int UIWork = 24;
        /// <summary>
        /// 商城
        /// </summary>
        public const int UIStore = 25;
        /// <summary>
        /// 全局设置
        /// </summary>
        public const int UIHomeSetting = 26;
        /// <summary>
        /// 外星合唱
        /// </summary>
        public const int UIAlienStart = 27;
        /// <summary>
        /// 外星合唱对话
        /// </summary>
        public const int UIAlienTalk = 28;
        /// <summary>
        /// 外星合唱屏蔽层
        /// </summary>
        public const int UIAlienMask = 29;
        /// <summary>
        /// 外星合唱大厅
        /// </summary>
        public const int UIAlienMain = 30;
        /// <summary>
        /// 弹窗提示校准信号
        /// </summary>
        public const int UISignalConditioning = 31;
        /// <summary>
        /// 游戏结算页面
        /// </summary>
        public const int UIGameResult = 32;
        /// <summary>
        /// 合奏课程列表弹窗
        /// </summary>
        public const int UICourseSelect = 33;
        /// <summary>
        /// 游戏加载页面
        /// </summary>
        public const int UIGameLoading = 34;
        /// <summary>
        /// 挑战课程选择
		/// </summary>
        public const int UI_PkCourseSelect = 35;
		/// <summary>
		/// 挑战课程列表
		/// </summary>
        public const int UI_PkCourseList = 36;
		/// <summary>
		/// 个人课程选择
		/// </summary>
        public const int UI_PersonCourseSelect = 37;
        /// <summary>
        /// 个人课程列表
        /// </summary>
        public const int UI_PersonCourseList = 38;
        /// <summary>
        /// 个人歌曲列表
        /// </summary>
        public const int UI_PersonSongList = 39;
		/// <summary>
		/// 挑战课程二级界面
		/// </summary>
        public const int UI_PkCourseSelect_Level2 = 40;
		/// <summary>
		/// 手速挑战界面
		/// </summary>
        public const int UI_PkSpeed = 41;
		/// <summary>
		/// 节奏竞速界面
		/// </summary>
        public const int UI_PkRhythm = 42;
		/// <summary>
		/// 持久挑战界面
		/// </summary>
        public const int UI_PkEndurance = 43;
        /// <summary>
        /// 个人练习界面
        /// </summary>
        public const int UI_PersonGame = 44;
		/// <summary>
		/// 帮助中心界面
		/// </summary>
        public const int UI_HelpCenter = 45;
		/// <summary>
		/// 挑战模式结算界面
		/// </summary>
        public const int UI_PkResult = 46;
        /// <summary>
        /// 个人练习结算界面
        /// </summary>
        public const int UI_PersonResult = 47;
        /// <summary>
        /// 个人课程详情界面
        /// </summary>
        public const int UI_PersonCourseLevel = 48;
        /// <summary>
        /// 个人信息界面
        /// </summary>
        public const int UI_PersonInfo = 49;
        /// <summary>
        /// 图片加载界面
        /// </summary>
        public const int UI_ImageLoading = 50;
        /// <summary>
        /// 频谱界面
        /// </summary>
        public const int UI_SpectrumMode = 51;
        /// <summary>
        /// 挑战主界面
        /// </summary>
        public const int UI_Challenge = 52;
        /// <summary>
        /// 二维码界面
        /// </summary>
        public const int UI_ChallengeQRCode = 53;
        /// <summary>
        /// 手速挑战介绍界面
        /// </summary>
        public const int UI_ChallengePkSpeed = 54;
        /// <summary>
        /// 扫码界面
        /// </summary>
        public const int UI_ScanCode = 55;
        /// <summary>
        /// 王者模式界面
        /// </summary>
        public const int UI_KingMode = 56;
        /// <summary>
        /// 敲钉子列表界面
        /// </summary>
        public const int UI_HitNailList = 57;
        /// <summary>
        /// 敲钉子界面
        /// </summary>
        public const int UI_HitNailGame = 58;
        /// <summary>
        /// 敲钉子结算界面
        /// </summary>
        public const int UI_HitNailResult = 59;
        /// <summary>
        /// 敲钉子课程选择界面
        /// </summary>
        public const int UI_HitNailCourseSelect = 60;
        /// <summary>
        /// 音色设置界面
        /// </summary>
        public const int UI_SoundSetting = 61;
        /// <summary>
        /// 选择角色、扣除: forms of the alien stage that this game does not hold, so hiding them
        /// finds nothing
        /// </summary>
        public const int UIChoseRoleForm = -1;
        public const int UIDeductForm = -2;
    }
}
