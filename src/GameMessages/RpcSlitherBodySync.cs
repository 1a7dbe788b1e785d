/*
 * Binary message 9003, marked Discardable, carrying a SlitherBodyInfo array.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9003 ), Protocal( ProtocalKind.Binary ), Discardable]
	public class RpcSlitherBodySync : CmdOrRpc
	{
		public SlitherBodyInfo[] slithers;
	}
}
