/*
 * Message 30103 carries no fields. Its response holds two sets of award data with the same shape:
 * one plain set and one for the finals. Each set is an award item array, a rank index and a box
 * id.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30103)]
	public class HttpRequestMatchAwardInfo : GameMessages.HttpRequestCommon<HttpResponseMatchAwardInfo>
	{
	}
	[System.Serializable]
	public class HttpResponseMatchAwardInfo : GameMessages.HttpResponseBase
	{
		public GameMessages.MatchAwardItemInfo[] awardInfos;

		public int myRankIndex;

		public int boxId;
		/// <summary>
		/// 总决赛奖励信息
		/// </summary>
		public GameMessages.MatchAwardItemInfo[] finalsAwardInfos;

		public int finalsMyRankIndex;

		public int finalsBoxId;
	}
}
