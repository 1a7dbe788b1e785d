/*
 * Two messages are defined here. Message 30080 sends a teamID and a uint roleIDs array and expects
 * only the base response. Message 30081 carries no fields and gets back inviters, a
 * selfRoomGradeId and a float pollingInterval.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30080)]
	public class HttpRequestInviteFriends : GameMessages.HttpRequestCommon<HttpResponseBase>
	{
		public int teamID;

		public uint[] roleIDs;
	}
	[System.Serializable]
	[MessageID(30081)]
	public class HttpRequestBeInvitedStatus : GameMessages.HttpRequestCommon<HttpResponseBeInvitedStatus>
	{
	}
	[System.Serializable]
	public class HttpResponseBeInvitedStatus : GameMessages.HttpResponseBase
	{
		public GameMessages.InviterInfo[] inviters;

		public int selfRoomGradeId;

		public float pollingInterval;
	}
}
