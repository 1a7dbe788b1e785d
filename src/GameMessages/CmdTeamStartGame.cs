/*
 * Binary-protocol message 6004 that declares no fields of its own.
 */
using System;
using LightNet;
using UnityEngine;

namespace GameMessages
{
	[Serializable]
	[MessageID( 6004 )]
	[Protocal( ProtocalKind.Binary )]
	public class CmdTeamStartGame : CmdOrRpc
	{
	}
}
