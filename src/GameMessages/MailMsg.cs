/*
 * Two messages are defined here. Message 30120 carries no fields and fetches a MailInfo array.
 * Message 30121 sends a uint mailID and expects only the base response.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30120)]
	public class HttpRequestMailList : GameMessages.HttpRequestCommon<HttpResponseMailList>
	{
	}
	[System.Serializable]
	public class HttpResponseMailList : GameMessages.HttpResponseBase
	{
		public GameMessages.MailInfo[] mailList;
	}
	[System.Serializable]
	[MessageID(30121)]
	public class HttpRequestReadMail : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public uint mailID;
	}
}
