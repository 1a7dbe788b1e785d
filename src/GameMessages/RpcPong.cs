/*
 * Binary message 9015 carrying one int, i, the same shape as CmdPing.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9015 )]
	public class RpcPong : CmdOrRpc
	{
		public int	i;
	}
}
