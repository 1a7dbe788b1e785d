/*
 * Message 30062 sends an int id and an int num and expects only the base response.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30062)]
	public class HttpRequestExchangePiece : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public int id;

		public int num;
	}
}
