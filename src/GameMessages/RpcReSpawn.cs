/*
 * Binary message 9011 giving a player id, that player's NameInfo and a 2D initialPos.
 */
using System;
using LightNet;
using UnityEngine;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9011 ), Protocal( ProtocalKind.Binary )]
	public class RpcReSpawn : CmdOrRpc
	{
		public uint playerID;
		public NameInfo playerNameInfo;
		public Vector2 initialPos;
	}
}
