/*
 * Binary-protocol message 8106 whose only payload is a uint, killer.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8106 )]
	public class CmdDie : CmdOrRpc
	{
        public uint killer;
	}
}
