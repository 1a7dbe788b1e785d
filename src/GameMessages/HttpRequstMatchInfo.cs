/*
 * Message 30101 carries no fields. Its response holds three date values and an open hour and close
 * hour, all plain ints with no unit fixed here.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30101)]
	public class HttpRequestMatchInfo : GameMessages.HttpRequestCommon<HttpResponseMatchInfo>
	{
	}
	[System.Serializable]
	public class HttpResponseMatchInfo : GameMessages.HttpResponseBase
	{
		public int preStartDate;

		public int preEndDate;

		public int finalDate;

		public int openHour;

		public int closeHour;
	}
}
