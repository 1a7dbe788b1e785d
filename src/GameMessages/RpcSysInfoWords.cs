/*
 * Binary message 9022 with arrays of player ids and names, plus a wordID and an int param.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9022 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcSysInfoWords : CmdOrRpc
	{
		public uint[]	playerIDs;
		public string[]	names;
		public int		wordID;
		public int		param;
	}
}
