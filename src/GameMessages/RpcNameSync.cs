/*
 * Binary message 9010 carrying a NameInfo array.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9010 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcNameSync : CmdOrRpc
	{
		public NameInfo[] names;
	}
}
