/*
 * Message 30091 carries no fields. Its response returns an ip string and an int port.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30091)]
	public class HttpRequestTeamServer : GameMessages.HttpRequestCommon<HttpResponseTeamServer>
	{
	}
	[System.Serializable]
	public class HttpResponseTeamServer : GameMessages.HttpResponseBase
	{
		public string ip;

		public int port;
	}
}
