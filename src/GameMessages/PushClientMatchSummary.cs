/*
 * Message 30104 carries no fields. Its response holds a statusShow flag, an int status, a coin
 * reward and a total bean count.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30104)]
	public class HttpRequestMatchSummary : GameMessages.HttpRequestCommon<HttpResponseMatchSummary>
	{
	}
	[System.Serializable]
	public class HttpResponseMatchSummary : GameMessages.HttpResponseBase
	{
		public bool statusShow;

		public int status;

		public int coinsReward;

		public int totalBeans;
	}
}
