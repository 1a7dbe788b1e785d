/*
 * Message 30056 carries no fields. Its response holds award text, a box id, an award type and an
 * invite count.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30056)]
	public class HttpGetInviteQQFriendInfo : GameMessages.HttpRequestCommon<HttpInviteQQFriendInfo>
	{
	}
	public class HttpInviteQQFriendInfo : GameMessages.HttpResponseBase
	{
		public string awardTxt;

		public int boxId;

		public int awardType;

		public int inviteNum;
	}
}
