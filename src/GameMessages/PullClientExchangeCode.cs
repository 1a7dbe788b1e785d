/*
 * Message 30045 sends a single exchangeCode string, and its paired response returns an
 * ExchangeRewardInfo array named rewards.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30045)]
	public class HttpRequestExchangeRewards : GameMessages.HttpRequestCommon<HttpResponseExchangeRewards>
	{
		public string exchangeCode;
	}
	/// <summary>
	/// 客户端HTTP响应：客户端兑换码兑换奖励
	/// </summary>
	[System.Serializable]
	public class HttpResponseExchangeRewards : GameMessages.HttpResponseBase
	{
		public GameMessages.ExchangeRewardInfo[] rewards;
	}
}
