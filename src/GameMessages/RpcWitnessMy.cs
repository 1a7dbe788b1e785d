/*
 * Binary message 9018, marked Discardable, carrying one int, num.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9018 )]
	[Protocal( ProtocalKind.Binary )]
	[Discardable]
	public class RpcWitnessMy : CmdOrRpc
	{
		public	int		num;
	}
}
