/*
 * Binary message 9020 carrying a uint id and a name.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9020 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcWitnessNewAdd : CmdOrRpc
	{
		public	uint	id;
		public	string	name;
	}
}
