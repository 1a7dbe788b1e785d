/*
 * Binary message 9104 carrying a SlitherBodyFactorsInfo array.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9104 ), Protocal( ProtocalKind.Binary )]
	public class RpcSlitherBodyFactorsSync : CmdOrRpc
	{
		public SlitherBodyFactorsInfo[] slithers;
	}
}
