/*
 * Binary message 9017, marked Discardable, carrying one int, num.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9017 )]
	[Protocal( ProtocalKind.Binary )]
	[Discardable]
	public class RpcWitnessTotal : CmdOrRpc
	{
		public	int num;
	}
}
