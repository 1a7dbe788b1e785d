/*
 * Message 30115 submits a reward delivery address as five strings and expects only the base
 * response.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30115)]
	public class HttpRequestChangeRewardAddress : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public string name;

		public string phone;

		public string address;

		public string postcode;

		public string qq;
	}
}
