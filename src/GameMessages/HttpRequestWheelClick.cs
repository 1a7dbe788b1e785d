/*
 * Message 30114 carries no fields. Its response gives a grid, an item and its count, and a
 * remainTimes counter.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30114)]
	public class HttpRequestWheelClick : GameMessages.HttpRequestCommon<HttpResponseWheelClick>
	{
	}
	[System.Serializable]
	public class HttpResponseWheelClick : GameMessages.HttpResponseBase
	{
		public int gridID;

		public int itemID;

		public int itemCount;

		public int remainTimes;
	}
}
