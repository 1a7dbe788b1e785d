/*
 * Message 30075 carries no fields, and an empty response type is also defined here.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30075)]
	public class HttpRequestSendCustomWords : GameMessages.HttpRequestCommon<HttpResponseWitnessList>
	{
	}
	[System.Serializable]
	public class HttpResponseSendCustomWords : GameMessages.HttpResponseBase
	{
	}
}
