/*
 * Message 30049 reports an event as an int eventID plus two string parameters.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30049)]
	public class HttpRequestReportEvent : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public int eventID;

		public string param1;

		public string param2;
	}
}
