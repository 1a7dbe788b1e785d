/*
 * Message 30113 carries no fields and gets back a WheelRewardInfo array, the same shape as the
 * 30112 reply.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30113)]
	public class HttpRequestWheelFlushRewardMy : GameMessages.HttpRequestCommon<HttpResponseWheelFlushRewardMy>
	{
	}
	[System.Serializable]
	public class HttpResponseWheelFlushRewardMy : GameMessages.HttpResponseBase
	{
		public GameMessages.WheelRewardInfo[] rewardList;
	}
}
