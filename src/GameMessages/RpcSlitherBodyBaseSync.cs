/*
 * Binary message 9103 carrying a SlitherBodyBaseInfoCompressed array.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9103 ), Protocal( ProtocalKind.Binary )]
	public class RpcSlitherBodyBaseSync : CmdOrRpc
	{
		public SlitherBodyBaseInfoCompressed[] slithers;
	}
}
