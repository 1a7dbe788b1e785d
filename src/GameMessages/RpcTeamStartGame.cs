/*
 * Binary message 7002 carrying an int teamID, unlike CmdTeamStartGame, which carries none.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 7002 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcTeamStartGame : CmdOrRpc
	{
		public int		teamID;
	}
}
