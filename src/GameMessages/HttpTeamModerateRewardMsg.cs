/*
 * Message 30090 carries no fields. Its response returns reward coins, added experience, a
 * LevelInfo for the new level and a leftRoundTdy count.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30090)]
	public class HttpRequestTeamGameRewards : GameMessages.HttpRequestCommon<HttpResponseTeamGameRewards>
	{
	}
	[System.Serializable]
	public class HttpResponseTeamGameRewards : GameMessages.HttpResponseBase
	{
		public int rewardCoins;

		public GameMessages.LevelInfo newLevelInfo;

		public int addExp;

		public int leftRoundTdy;
	}
}
