/*
 * Message 30053 carries no fields, and its generic argument names
 * HttpResponseReceiveBlueVipPackage, which holds a single isReceive flag.
 */
using System;
using LightNet;
namespace GameMessages
{
	[Serializable]
	[MessageID(30053)]
	public class HttpRequestReceiveVipPackage : GameMessages.HttpRequestCommon<HttpResponseReceiveBlueVipPackage>
	{
	}
	[Serializable]
	public class HttpResponseReceiveBlueVipPackage : GameMessages.HttpResponseBase
	{
		public bool isReceive;
	}
}
