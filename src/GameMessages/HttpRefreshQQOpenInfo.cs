/*
 * Message 30054 sends an openID and openKey string and expects only the base response.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30054)]
	public class HttpRefreshQQOpenInfo : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public string openID;

		public string openKey;
	}
}
