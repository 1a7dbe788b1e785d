using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9021 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcWitnessWords : CmdOrRpc
	{
		/// <summary>
		/// 1 means follow me, 2 means follow players in my range.
		/// </summary>
		public uint	type;								// 1 for follow me, 2 for follow players in my range.
		public uint id;
		public string name;
		public int wordID;
	}
}
