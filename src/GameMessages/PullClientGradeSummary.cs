using LightNet;
namespace GameMessages
{
	/// <summary>
	/// request=================GradeSummaryReq
	/// </summary>
	[System.Serializable]
	[MessageID(30046)]
	public class HttpRequestGradeSummary : GameMessages.HttpRequestCommon<HttpResponseGradeSummary>
	{
	}
	/// <summary>
	/// 拉取排位游戏结算
	/// </summary>
	[System.Serializable]
	public class HttpResponseGradeSummary : GameMessages.HttpResponseBase
	{
		/// <summary>
		/// 1有效的排位赛，0没有排位赛，2存在晋级，则需要做活动是否达到开启时间判断
		/// </summary>
		public int isValid;

		/// <summary>
		/// 历史最大排位分数
		/// </summary>
		public int lastGrade;

		/// <summary>
		/// 本局总分数
		/// </summary>
		public int newGrade;

		/// <summary>
		/// 宝箱号
		/// </summary>
		public int boxID;

		/// <summary>
		/// 下次获取结算数据时间:结算数据有效期,在此之前需要频繁拉取服务器数据
		/// </summary>
		public int nextSummaryTimeStamp;

		/// <summary>
		/// 排位结算 名次统计 type=1
		/// </summary>
		public GameMessages.GradeSummaryItem rank;

		/// <summary>
		/// 排位结算 总长度统计 type=2
		/// </summary>
		public GameMessages.GradeSummaryItem totalLength;

		/// <summary>
		/// 排位结算 总击杀统计 type=3
		/// </summary>
		public GameMessages.GradeSummaryItem totalKill;

		/// <summary>
		/// 排位结算 mvp统计 type=4
		/// </summary>
		public GameMessages.GradeSummaryItem mvp;

		/// <summary>
		/// 排位结算 奖杯数目统计 type=5
		/// </summary>
		public GameMessages.GradeSummaryItem trophyNum;

		/// <summary>
		/// Settlement statistic for games played, alongside rank, length, kills, MVP and trophies.
		/// </summary>
		public GameMessages.GradeSummaryItem gameNum;
	}
}
