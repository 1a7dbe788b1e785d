/*
 * Binary-protocol message 6001 carrying one int, teamID.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 6001 )]
	[Protocal( ProtocalKind.Binary )]
	public class CmdTeamEnter : CmdOrRpc
	{
		public int teamID;
	}
}
