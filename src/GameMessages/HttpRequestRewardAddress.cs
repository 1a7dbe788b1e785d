/*
 * Message 30116 carries no fields. Its response returns the same five address strings that message
 * 30115 sends, field for field.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30116)]
	public class HttpRequestRewardAddress : GameMessages.HttpRequestCommon<HttpResponseRewardAddress>
	{
	}
	[System.Serializable]
	public class HttpResponseRewardAddress : GameMessages.HttpResponseBase
	{
		public string name;

		public string phone;

		public string address;

		public string postcode;

		public string qq;
	}
}
