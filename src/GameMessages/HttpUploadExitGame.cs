/*
 * Message 30055 sends an openKey and openID with onlineTimsSec and grade, and expects only the
 * base response.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30055)]
	public class HttpUploadExitGame : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public string openKey;

		public string openID;

		public int onlineTimsSec;

		public int grade;
	}
}
