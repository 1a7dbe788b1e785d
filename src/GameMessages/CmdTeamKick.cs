/*
 * Binary-protocol message 6002 carrying one int, roleID.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 6002 )]
	[Protocal( ProtocalKind.Binary )]
	public class CmdTeamKick : CmdOrRpc
	{
		public int roleID;
	}
}
