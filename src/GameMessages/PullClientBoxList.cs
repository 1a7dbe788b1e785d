/*
 * Message 30070 carries no fields and receives a BoxItemInfo array named boxList.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30070)]
	public class HttpRequestBoxList : GameMessages.HttpRequestCommon<HttpResponseBoxList>
	{
	}
	[System.Serializable]
	public class HttpResponseBoxList : GameMessages.HttpResponseBase
	{
		public GameMessages.BoxItemInfo[] boxList;
	}
}
