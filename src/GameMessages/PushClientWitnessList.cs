/*
 * Message 30074 carries no fields and receives a WitnessItemInfo array named witnessList.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30074)]
	public class HttpRequestWitnessList : GameMessages.HttpRequestCommon<HttpResponseWitnessList>
	{
	}
	[System.Serializable]
	public class HttpResponseWitnessList : GameMessages.HttpResponseBase
	{
		public GameMessages.WitnessItemInfo[] witnessList;
	}
}
