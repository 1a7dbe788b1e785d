/*
 * Message 30051 sends an openID, an openKey and a uint roleIDs array. Its response returns a
 * roleIDs array alongside a BlueVipInfo array.
 */
using System;
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30051)]
	public class HttpRequestBlueVipBatch : GameMessages.HttpRequestCommon<HttpResponseBlueVipBatch>
	{
		public string openID;

		public string openKey;

		public uint[] roleIDs;
	}
	[Serializable]
	public class HttpResponseBlueVipBatch : GameMessages.HttpResponseBase
	{
		public uint[] roleIDs;

		public GameMessages.BlueVipInfo[] infos;
	}
}
