/*
 * Message 30073 selects a box by boxID and boxType, and its response carries only an ItemInfo
 * array.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30073)]
	public class HttpRequestBoxOpenByTypeID : GameMessages.HttpRequestCommon<HttpResponseBoxOpenByTypeID>
	{
		public int boxID;

		public int boxType;
	}
	[System.Serializable]
	public class HttpResponseBoxOpenByTypeID : GameMessages.HttpResponseBase
	{
		public GameMessages.ItemInfo[] itemList;
	}
}
