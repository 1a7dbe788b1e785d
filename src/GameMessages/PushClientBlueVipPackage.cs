/*
 * Message 30052 carries no fields. Its response returns a uint roleID and the isReceive flag
 * documented below.
 */
using System;
using LightNet;
namespace GameMessages
{
	[Serializable]
	[MessageID(30052)]
	public class HttpRequestBlueVipPackage : GameMessages.HttpRequestCommon<HttpResponseBlueVipPackage>
	{
	}
	[Serializable]
	public class HttpResponseBlueVipPackage : GameMessages.HttpResponseBase
	{
		public uint roleID;

		/// <summary>
		/// 是否可以领取
		/// </summary>
		public bool isReceive;
	}
}
