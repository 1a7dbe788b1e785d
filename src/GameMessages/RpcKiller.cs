/*
 * Binary message 9027 carrying a uint killer, the same field CmdDie has.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9027 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcKiller : CmdOrRpc
	{
		public uint killer;
	}
}
