/*
 * Message 30044 carries no fields and gets back a flat settings object: feature switches, coin
 * costs, unlock levels, timing values, area IPs and share info.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30044)]
	public class HttpRequestSettings : GameMessages.HttpRequestCommon<HttpResponseSettings>
	{
	}
	[System.Serializable]
	public class HttpResponseSettings : GameMessages.HttpResponseBase
	{
		/// <summary>
		/// The initialiser makes showDebugInfo start true on a newly constructed instance, while
		/// the other bool fields default to false.
		/// </summary>
		public bool showDebugInfo = true;

		public int flowerCostCoin;

		/// <summary>
		/// This is the only float value in the settings, and this class sets no unit for it.
		/// </summary>
		public float flowerContinueInterval;

		public int wordsCostCoin;

		public bool enableSharing;

		public bool enableExchange;

		public bool enableWechat;

		public bool disablePhoto;

		public bool disableAccount;

		/// <summary>
		/// 是否允许举报开关
		/// </summary>
		public bool enableInGameReport;

		public int voiceChatCostCoin;

		public int redPointAccountGradeLimit;

		public int gradeUnlockLevel;

		public int witnessUnlockLevel;

		public int inviteUnlockLevel;

		public GameMessages.AreaIP[] areaIPs;

		/// <summary>
		/// 无crash时,获取报价的倒计时(秒)
		/// </summary>
		public int noCrashReportSecsLimit;

		/// <summary>
		/// 请求报价(人气值)的间隔(秒)
		/// </summary>
		public int queryWitnessInterval;

		public int matchUnlockLevel;

		public int carnivalUnlockLevel;

		public GameMessages.ShareInfo shareInfo;
	}
}
