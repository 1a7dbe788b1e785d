/*
 * Message 30112 carries no fields and gets back a WheelRewardInfo array, shaped like the 30113
 * reply but declared as a separate type.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30112)]
	public class HttpRequestWheelFlushRewardPublic : GameMessages.HttpRequestCommon<HttpResponseWheelFlushRewardPublic>
	{
	}
	[System.Serializable]
	public class HttpResponseWheelFlushRewardPublic : GameMessages.HttpResponseBase
	{
		public GameMessages.WheelRewardInfo[] rewardList;
	}
}
