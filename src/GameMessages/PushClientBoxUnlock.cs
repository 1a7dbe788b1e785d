/*
 * Message 30071 sends a boxPosition. Its response returns a boxPosition and a cdEndTimestamp
 * stored as an int.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30071)]
	public class HttpRequestBoxUnlock : GameMessages.HttpRequestCommon<HttpResponseBoxUnlock>
	{
		public int boxPosition;
	}
	[System.Serializable]
	public class HttpResponseBoxUnlock : GameMessages.HttpResponseBase
	{
		public int boxPosition;

		public int cdEndTimestamp;
	}
}
