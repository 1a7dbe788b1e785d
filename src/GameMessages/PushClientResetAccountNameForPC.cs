/*
 * Message 30061 sends a newAccountName string, and a separate response type defined here also
 * holds a newAccountName.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30061)]
	public class HttpRequestResetAccountNameForPC : GameMessages.HttpRequestCommon<HttpResponseResetAccountName>
	{
		public string newAccountName;
	}
	[System.Serializable]
	public class HttpResponseResetAccountNameForPC : GameMessages.HttpResponseBase
	{
		public string newAccountName;
	}
}
