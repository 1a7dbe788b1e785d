/*
 * Binary message 7001 with a teamID, a leaderRoleID, and arrays of roleID and PlayerPublicInfo.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 7001 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcTeamMemberSync : CmdOrRpc
	{
		public int		teamID;
		public uint		leaderRoleID;
		public uint[]	roleID;
		public PlayerPublicInfo[]	info;
	}
}
