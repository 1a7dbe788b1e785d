/*
 * Message 30111 carries no fields. Its response returns remainTimes plus start and end times, all
 * stored as plain ints.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30111)]
	public class HttpRequestWheelInfo : GameMessages.HttpRequestCommon<HttpResponseWheelInfo>
	{
	}
	[System.Serializable]
	public class HttpResponseWheelInfo : GameMessages.HttpResponseBase
	{
		public int remainTimes;

		public int startTime;

		public int endTime;
	}
}
