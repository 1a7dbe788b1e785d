/// <summary>
/// Keeps the game's player-facing Chinese text as public static string fields, grouped by comment
/// headers into tips, message boxes, overlay and profile labels, error text, in-game text and the
/// unlock system. Strings containing {0}, {1} or {2} are composite format templates whose arguments
/// fill those slots by index, while the rest are shown as written. The fields are static and not
/// readonly, so an assignment anywhere replaces the text for every later reader.
/// </summary>
public class Localization
{
    //错误提示
    public static string TipsInvalidPhone = "请输入正确手机号!";
    public static string TipsInvalidPhoneAuthCode = "请输入手机验证码!";
    public static string TipsInvalidName = "昵称太短或含有非法字符!";
    public static string TipsNameNoSpace = "昵称不支持空格!";
    public static string TipsInvalidPassword = "密码太短!";
    //正确提示
    public static string TipsPhoneAuthCodeSent = "验证码已发送, 注意查收";
    public static string TipsGetAutoCode = "暂时无法获取验证码, 请稍候重试!";
    public static string TipsAccountAdded = "账号添加成功!";
    public static string TipsAccountSwitched = "账号切换成功!";
    public static string TipsAccountBound = "账号绑定成功!";
    public static string TipsAccountNameChanged = "用户名修改成功";
    public static string TipsPasswordChanged = "密码已经重新设置!";
    public static string TipsAdviceEmpty = "您没有输入反馈内容, 提交失败!";
    public static string TipsAdviceSent = "反馈已成功提交, 感谢您的支持!";
    public static string TipsDisconnected = "网络断开连接, 请退出房间';";
    /// <summary>
    /// {0} sits inside the 【】 brackets as the grade the player must reach. This template and the
    /// next two differ only in the mode they name, so string.Format(TipsGameEnterTeam, "X") gives
    /// "需提升【X】段位才可以进入组队模式!".
    /// </summary>
    public static string TipsGameEnterSingle = "需提升【{0}】段位才可以进入单人模式!";
    public static string TipsGameEnterMatch = "需提升【{0}】段位才可以进入排位模式!";
    public static string TipsGameEnterTeam = "需提升【{0}】段位才可以进入组队模式!";
    /// <summary>
    /// Unlike the three templates above it has no placeholder; the required mode is written into
    /// the text.
    /// </summary>
    public static string TipsGameEnterInfinite = "需要使用【火箭速度】模式进入!";
    public static string TipsNoEnoughMoney = "钻石不足, 无法购买";
    public static string TipsNoEnoughMoneyOpenNow = "钻石不足, 无法立即打开";
    public static string TipsBuySkinSucceed = "购买成功！请继续进入游戏挑战最高段位解锁该皮肤。";
    public static string TipsMusicOn = "背景音乐已经开启";
    public static string TipsMusicOff = "背景音乐已经关闭";
    public static string TipsSoundOn = "音效已经开启";
    public static string TipsSoundOff = "音效已经关闭";
    public static string TipsQualityOn = "高画质";
    public static string TipsQualityOff = "标准画质";
    public static string TipsPhotoUploaded = "照片已经上传到网络";
    public static string TipsPhotoDeleted = "照片已经从网络删除";
    public static string TipsIconChanged = "成功换头像，请到游戏结束界面刷新查看";
    public static string TipsNotInGame = "当前不在游戏房间, 请返回游戏房间";
    public static string TipsFollowCancel = "成功取消关注";
    public static string TipsFollowSuccess = "关注成功";
    public static string TipsReGetRewardSuccess = "领取重补成功";
    public static string TipsShareFail = "分享已取消，奖励获取失败";
    /// <summary>
    /// The reward count of 1 is literal text, not a slot, so it cannot follow a different reward
    /// amount.
    /// </summary>
    public static string TipsShareSuccess = "分享成功，可领取1次额外奖励";
    public static string TipsShareLinkCopySuccess = "分享内容已复制，可通过微信转发到QQ";
    /// <summary>
    /// {0} is the copied contact name, shown inside 【】 in the same style as Contact1Format further
    /// down; the QQ group variant on the next line works the same way.
    /// </summary>
    public static string TipsContact1CopySuccess = "微信公众平台名称【{0}】, 已经成功复制到剪贴板! ";
    public static string TipsContact2CopySuccess = "QQ群名【{0}】, 已经成功复制到剪贴板!";
    public static string TipsQuit = "再按一次退出";
    public static string TipsFlowerSent = "花朵已经送出";
    public static string TipsContainsSensitiveWord = "请修改账号名含有非法字符";
    public static string TipsNameTooShort = "请修改账号名含有非法字符";
    public static string TipsNameTooLong = "账号名长度过长, 请重新输入";
    public static string TipsUseNewNameOrSkinLater = "昨天的账户名字或皮肤还未生效, 48小时后才能修改";
    public static string TipsInvalidExchangeCode = "兑换码错误";
    /// <summary>
    /// {0} is a count and {1} an item name, so string.Format(TipsExchangeRewardFormat, 3, "宝石")
    /// gives "获得3个宝石".
    /// </summary>
    public static string TipsExchangeRewardFormat = "获得{0}个{1}";
    public static string TipsStartLogin = "开始匹配游戏服务器...";
    public static string TipsEnterGuide = "越过引导进入游戏";
    public static string TipsSwiperOn = "转向模式: 滑屏操作";
    public static string TipsSwiperOff = "转向模式: 倾斜手机";
    public static string TipsCannotSendFlowerToSelf = "不能给自己送花";
    public static string TipsCannotSendFlowerToOther = "您已送过花, 明天再送吧";
    public static string TipsCannotFollowSelf = "不能关注自己";
    public static string TipsCannotFollowOther = "已关注对方";
    public static string TipsBackToLobby = "非授权用户, 无法进行多人游戏, 返回首页";
    public static string TipsMailCollect = "收藏游戏到桌面, 获得额外每日宝石奖励!";
    /// <summary>
    /// {0} comes right before 后才能修改 ("can be changed after"), so the argument must read as a time
    /// or a duration.
    /// </summary>
    public static string TipsCantChangeNameYet = "头像和昵称{0}后才能修改";
    public static string TipsAudioPermissionNeed = "该功能需要您的麦克风权限, 请前往设置-权限管理-酷跑-允许使用麦克风权限";

    //MessageBox
    public static string MsgBoxTitle = "提示";
    public static string MsgBoxOK = "确定";
    public static string MsgBoxConfirm = "确认";
    public static string MsgBoxCancel = "取消";
    public static string MsgBoxRetry = "重试";
    public static string MsgBoxDelete = "删除";
    public static string MsgBoxReLogin = "重新登录";
    public static string MsgBoxLongLeaveGame = "您已长时间不操作游戏, 现进入待机模式!";
    public static string MsgBoxTouristLogin = "断开网络，以游客状态进入游戏";
    public static string MsgBoxQuit = "退出游戏";
    public static string MsgBoxQuitMessage = "确认要退出游戏么?";
    public static string MsgBoxDeleteAccount = "确认要删除此账号么?";
    /// <summary>
    /// {0} is the account name and stays inside the square brackets, for example "确认要切换到账号:[abc]
    /// 么?".
    /// </summary>
    public static string MsgBoxSwitchAccount = "确认要切换到账号:[{0}] 么?";
    /// <summary>
    /// {0} lands inside the parentheses after the error text, so an error code of 404 reads
    /// "(404)".
    /// </summary>
    public static string MsgBoxHttpError = "连接服务器出现错误 ({0}), 请离开检查网络状况后点击重试!";
    public static string MsgBoxSkinExpired = "皮肤已经过期, 是否以相同价格获取同segType皮肤?";
    public static string MsgBoxEnterInGame = "您已经在游戏中, 点击确定重回游戏";
    public static string MsgBoxDeletePhoto = "确定要删除选中的照片么?";
    public static string MsgBoxDeletePhotoAsIcon = "头像图片无法删除, 是否上传新头像?";
    public static string MsgBoxCancelFollow = "确定要取消关注此人么?";
    public static string MsgBoxConsidering = "考虑一下";
    public static string MsgBoxRoomClosed = "房主已中断游戏";
    /// <summary>
    /// The \n escape becomes a real line break, so the message shows on two lines; MsgBoxUpdate
    /// below is split the same way.
    /// </summary>
    public static string MsgBoxDownloadConfirm = "需要前往网页\n复制链接在浏览器下载新版本";
    public static string MsgBoxPlayerNotCreated = "请先前往创角界面创建角色";
    public static string MsgBoxUpdate = "安装包已经更新\n需要到网页下载最新版本";
    public static string MsgBoxQQUpdate = "当前版本暂不支持组队功能，请升级到最新版本。";

    //ToptOverlayUI
    public static string Coin = "星星";
    public static string Diamond = "宝石";

    //PlayerInfoUI
    public static string RankFormat = "段位:{0}";
    public static string ScoreFormat = "距离:{0}米";
    public static string ReSpawnFormat = "复生{0}次";
    public static string AgeFormat = "年龄 {0}";
    public static string RegionFormat = "地区 {0}-{1}";
    public static string PhotoNumFormat = "照片 {0}";
    public static string FansNumFormat = "粉丝 {0}";
    public static string FollowNumFormat = "关注 {0}";
    public static string FlowerNumFormat = "鲜花 {0}";
    /// <summary>
    /// Two slots, the current page and the total: 2 and 5 give "2/5".
    /// </summary>
    public static string PageNumFormat = "{0}/{1}";
    /// <summary>
    /// The slots appear out of order in the text, {2} before {1}, but arguments are still matched
    /// by index: string.Format(AnalysisAvgFormat, 10, 4, "X") gives "最近10场游戏平均X排名4 ↓".
    /// </summary>
    public static string AnalysisAvgFormat = "最近{0}场游戏平均{2}排名{1} ↓";
    public static string Retrieving = "获取中 ...";
    public static string AddAccount = "登录并绑定新账号";
    public static string NotInRank = "非段位玩家";
    public static string Male = "男";
    public static string Female = "女";
    public static string PlayerSpaceFormat = "{0}的空间";
    public static string NewFansFormat = "新粉丝{0}位";
    public static string NewFlowersFormat = "收到鲜花{0}朵";

    //ErrorCode
    public static string ErrorNoSign = "参数错误, 请重新登录调试";
    public static string ErrorUnknown = "未知错误";
    public static string ErrorNetwork = "无法连接到服务器, 请检查网络后重试!";

    //游戏中
    public static string WitnessWatchingFormat = "您正在旁观{0}的角斗";
    /// <summary>
    /// Takes two names, the watcher in {0} and the watched player in {1}; WitnessWatchingFormat
    /// above takes only the watched one.
    /// </summary>
    public static string WitnessWatchingOtherFormat = "玩家{0}正在旁观{1}的角斗!";

    public static string RuleTitleFormat = "最多{0}位玩家同时进行游戏";

    /// <summary>
    /// The player count of 2 is literal text; only the score goes in {0}.
    /// </summary>
    public static string RuleTitleNextFormat = "2人游戏, 获胜者获得{0}分";

    public static string CurrentRankFormat = "当前段位: {0}";
    public static string NextRankFormat = "下一段位: {0}";

    /// <summary>
    /// Produces a multiplier label such as "X 3" for a count of 3, with a space after the X.
    /// </summary>
    public static string CountFormat = "X {0}";

    public static string NoteContent = "请在更多游戏中敬请期待创意游戏\n或者等等朋友的组队游戏";
    /// <summary>
    /// {0} is the previous best and {1} the new best in meters: 120 and 150 give
    /// "今日最好成绩由120米更新到150米".
    /// </summary>
    public static string TodayTopLen = "今日最好成绩由{0}米更新到{1}米";

    public static string HandSwitchLeft = "切换到左手模式";
    public static string HandSwitchRight = "切换到右手模式";

    /// <summary>
    /// The 30-second wait is written into the text rather than passed in as an argument.
    /// </summary>
    public static string BulletScreenTooFast = "容我换口气, 每隔30秒才能发一条弹幕哦";
    public static string BulletScreenEmpty = "亲, 没有输入文字哦";
    public static string FlowerReceiveNumFormat = "收到鲜花数量 X {0}";
    public static string BulletScreenOn = "弹幕开启";
    public static string BulletScreenOff = "弹幕关闭";
    public static string BulletScreenSend = "点击发送弹幕";
    public static string BulletScreenOffTip = "设置界面可以关闭弹幕";
    public static string CustomWordsCostFormat = "价格为{0}个{1}";
    /// <summary>
    /// Two slots, an amount and its unit name, plus a \n that puts the confirmation question on its
    /// own line; CustomWordsConfirmFormat follows the same layout.
    /// </summary>
    public static string FlowerConfirmFormat = "赠送鲜花将消耗小于{0}个{1}\n是否确认赠送?";
    public static string CustomWordsConfirmFormat = "定制的话语必须经过审核\n输入提交后, 价格扣除{0}个{1}";
    public static string SensitiveReplacement = "哎呀, 这些文字我们没办法替你发出";
    public static string Contact1Format = "公众平台:【{0}】";
    public static string Contact2Format = "玩家群:【{0}】";
    public static string DownloadComplete = "下载完成，请打开文件管理器进行安装。";
    /// <summary>
    /// {0} is followed directly by %, so a value of 42 shows "已经下载42%".
    /// </summary>
    public static string DownloadProgressFormat = "已经下载{0}%";
    public static string RegisterDiamondReward = "您已成功创建角色, 获得免费{0}个宝石!";
    public static string NewSeasonStartTime = "新赛季开始时间: {0}";
    public static string HitBoundTip = "时间到了, 赛场缩小啦!";
    public static string HitSomeOneTip = "谁先被赛场挤到出界, 直接销毁!";
    public static string YouAreSpeaking = "语音传输中";
    public static string VoiceChatOn = "语音开启";
    public static string VoiceChatOff = "语音关闭";
    public static string ContinuousKill = "连杀{0}次";
    public static string TotalKill = "总击杀{0}";
    public static string VoiceSend = "发送语音";
    public static string MicrophoneNotAvailble = "当前暂无录音设备，请检查是否品牌系统内未允许使用麦克风";
    public static string StoreItemNeedPiece = "需要{0}个碎片兑换";
    public static string UniversalPiece = "万能碎片";
    /// <summary>
    /// {0} is the number of pieces held and {1} the number needed, for example "持有:3个碎片 需要10个碎片".
    /// </summary>
    public static string HavePiece = "持有:{0}个碎片 需要{1}个碎片";
    public static string LevelFormat = "Lv {0}";
    public static string LevelFormat2 = "Lv {0} 奖励";
    public static string GradeSummaryNotePercent = "*距离为角色生命结束时的最远距离";
    public static string GradeSummaryNoteRound = "*局内pk累计{0}轮以上获胜方才能获取\n段位成绩!";
    /// <summary>
    /// Day carries a trailing space and the other unit labels do not, so joined durations read like
    /// "1天 2小时".
    /// </summary>
    public static string Day = "天 ";
    public static string Hour = "小时";
    public static string Minute = "分";
    public static string Second = "秒";
    public static string JustNowTxt = "刚刚";
    public static string CanUsingUniversalPiece = "期望碎片到自己手上时自动使用万能碎片";
    public static string NotCanExchangePiece = "非万能碎片不能用来兑换期望碎片";
    public static string HaveExchangePiece = "请选择一个碎片兑换";
    public static string BuySuccessTxt = "购买成功";
    public static string ComposeSuccessTxt = "合成成功";
    public static string HaveForeverOfSkin = "永久";
    /// <summary>
    /// {0} is the left side of the ratio: 5 gives "碎片兑换比例是5:1".
    /// </summary>
    public static string ExchangeProportion = "碎片兑换比例是{0}:1";
    public static string ExchangeSavings = "节省{0}个";
    public static string HasForeverSkin = "已永久拥有";
    public static string BoxUnlocking = "宝箱正在解锁中...";
    public static string BoxAutoExchange = "系统自动兑换";
    public static string BuyNumText = "重金开箱有机会个{0}宝箱, 想玩现在赶紧去探险哦。";
    public static string FullScreenOn = "全面屏开";
    public static string FullScreenOff = "全面屏关";
    public static string Province = "省";
    public static string City = "市";
    public static string MaxLengthTdy = "今日最长存活";
    public static string MaxContinueKill = "连杀数TOP10";
    public static string MaxAccelerateSec = "最长喷射时间";
    public static string MatchRankTxt = "总榜";
    public static string InvitedTips = "该好友已经收到过邀请";
    public static string InviteCancelTips = "取消邀请已成功, 点击头像可再次邀请";
    public static string InviteFullTips = "队内人数已经达到上限";
    public static string InvitingTxt = "等待中...";
    public static string InvitedTxt = "已邀请";
    public static string InviteInfo = "邀请信息单独发送给在线好友";
    public static string InviteOverlvl = "同段位关卡之后的后续关卡";
    public static string InviteQfriendAward = "QQ邀请好友双方可获得{0}钻石,如果新用户已登录，邀请方后续是有奖励的,请确保邀请的是新用户";
    /// <summary>
    /// {0} counts the invited QQ friends and {1} is the reward text or amount.
    /// </summary>
    public static string InviteQfriendNumTxt = "已成功邀请{0}个QQ好友,获得奖励{1}";
    public static string MatchOutOfRank = "非当前段位关卡, 暂时无法进入";
    public static string MatchDateTooEarly = "当前非排位关{0}的开服时间, 暂时无法进入";
    /// <summary>
    /// {0} is an hour number followed by 点 (o'clock), so 20 shows as "20点".
    /// </summary>
    public static string MatchHourTooEarly = "当前非排位关开启关卡时间{0}点, 暂时无法进入";
    public static string MatchHourTooLate = "当前非排位关{0}的结束时间, 暂时无法进入";
    /// <summary>
    /// {0} is a date interval and {1} an opening hour, with the same 点 suffix used in
    /// MatchHourTooEarly.
    /// </summary>
    public static string MatchEnd = "排位赛已经结束, 间隔日期{0}、关卡开启时间为{1}点间可进入。";
    /// <summary>
    /// {0} and {1} are the start and end of the final, joined by a hyphen.
    /// </summary>
    public static string MatchEnterFinal = "恭喜你成功进入决赛阶段，决赛将于{0}-{1}进行，请准时参战。";
    public static string MatchFailFinal = "你的成绩非常接近前{0}名，在之前的排位赛中反超可以直接进入决赛。";
    public static string MatchNotOpen = "系统已经判定你无法通过初战进入决赛,0422期望前继续参与游戏。";
    public static string ReceiveStr = "领取";
    public static string ReceivedStr = "已领";
    public static string LotteryTimesEmptyTips = "前方的路太难走是否先停下脚步休息一会，或者看看有没有朋友可以邀请";
    /// <summary>
    /// The month goes in {0} and the day in {1}: 3 and 15 give "3月15日".
    /// </summary>
    public static string MonthDayFormat = "{0}月{1}日";
    public static string ActivityTooEarly = "活动尚未开始";
    public static string ActivityTooLate = "活动已经结束";
    public static string MatchRankingTxt = "{0}名";
    public static string SubmitSuccessTips = "折扣券 ，获取成功";
    public static string InvalidInputTips = "填码请勿含有特殊符号";
    public static string AlreadyInGameSingle = "你已经在单人模式游戏中，点击确定重回游戏。";
    public static string AlreadyInGameTeam = "你已经在多人模式游戏中，点击确定重回游戏。";
    public static string AlreadyInGameMatch = "你已经在排位模式游戏中，点击确定重回游戏。";
    /// <summary>
    /// The limit of 16 is literal text, not a parameter.
    /// </summary>
    public static string PhotoReviewNumExceed = "您今日昵称修改次数已达16次，无法提交审核，请于次日零点后重新提交";
    public static string You = "你";

    //报到系统
    public static string UnlockLevelFormat = "需要通过{0}关升级到新段位";
    /// <summary>
    /// {0} is the grade that unlocks the item, placed before 段位后解锁.
    /// </summary>
    public static string GradeUnlockTips = "达成{0}段位后解锁";
    public static string FriendUnlockTips = "把手机号分享给好友, 解锁角色卡片";
    public static string TimeoutTips = "请求超时, 请重试";
}
