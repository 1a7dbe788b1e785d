/*
 * Message 30072 sends a boxPosition. Its response carries a boxPosition field as well and lists
 * items as an ItemInfo array.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30072)]
	public class HttpRequestBoxOpenByPosition : GameMessages.HttpRequestCommon<HttpResponseBoxOpenByPosition>
	{
		public int boxPosition;
	}
	[System.Serializable]
	public class HttpResponseBoxOpenByPosition : GameMessages.HttpResponseBase
	{
		public int boxPosition;

		public GameMessages.ItemInfo[] itemList;
	}
}
