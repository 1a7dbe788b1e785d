using LightNet;
namespace GameMessages
{
	/// <summary>
	/// request=================VoiceChatReq
	/// </summary>
	[System.Serializable]
	[MessageID(30047)]
	public class HttpRequestVoiceChat : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
	}
}
