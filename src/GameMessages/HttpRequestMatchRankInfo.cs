/*
 * Message 30102 carries no fields. Its response holds today's and total bean counts and ranks, two
 * maxRank values and an array of top-rank entries.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30102)]
	public class HttpRequestMatchRankInfo : GameMessages.HttpRequestCommon<HttpResponseMatchRankInfo>
	{
	}
	[System.Serializable]
	public class HttpResponseMatchRankInfo : GameMessages.HttpResponseBase
	{
		public int beansToday;

		public int rankToday;

		public int beansTotal;

		public int rankTotal;

		public int maxRank;

		public int maxRankToday;

		public GameMessages.MatchTopRankInfo[] topRanks;
	}
}
