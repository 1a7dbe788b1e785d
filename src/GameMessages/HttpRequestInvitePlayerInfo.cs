/*
 * Message 30092 carries no fields, and its generic argument pairs it with a response holding three
 * PlayerRoleInfo arrays: friends, fans and recent.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30092)]
	public class HttpRequestTeamInvitableList : GameMessages.HttpRequestCommon<HttpResponseTeamInvitableList>
	{
	}
	[System.Serializable]
	public class HttpResponseTeamInvitableList : GameMessages.HttpResponseBase
	{
		public GameMessages.PlayerRoleInfo[] friends;

		public GameMessages.PlayerRoleInfo[] fans;

		public GameMessages.PlayerRoleInfo[] recent;
	}
}
