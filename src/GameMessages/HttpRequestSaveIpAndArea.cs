/*
 * Message 30048 sends an IP string and an area string and expects only the base response.
 */
using LightNet;
namespace GameMessages
{
	/// <summary>
	/// IP和地区信息上报
	/// </summary>
	[System.Serializable]
	[MessageID(30048)]
	public class HttpRequestSaveIpAndArea : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public string IP;

		public string area;
	}
}
