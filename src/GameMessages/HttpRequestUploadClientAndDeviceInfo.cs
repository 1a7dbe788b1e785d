/*
 * Message 30065 sends one deviceInfo string and expects only the base response.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30065)]
	public class HttpRequestUploadClientAndDeviceInfo : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public string deviceInfo;
	}
}
