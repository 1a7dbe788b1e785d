/*
 * Message 30050 sends an openID and openKey and gets back one BlueVipInfo. BlueVipInfo is a plain
 * holder of a pfID, three vip flags and a vipLevel, and batch message 30051 reuses it.
 */
using System;
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30050)]
	public class HttpRequestBlueVip : GameMessages.HttpRequestCommon<HttpResponseBlueVip>
	{
		public string openID;

		public string openKey;
	}
	[Serializable]
	public class BlueVipInfo
	{
		public int pfID;

		public bool isVip;

		public bool isSuperVip;

		public bool isYearVip;

		public int vipLevel;
	}
	[Serializable]
	public class HttpResponseBlueVip : GameMessages.HttpResponseBase
	{
		public GameMessages.BlueVipInfo info;
	}
}
