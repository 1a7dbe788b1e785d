/*
 * Binary message 9028 pairing a uint id and a name with a words string.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9028 )]
	public class RpcCustomWitnessWords : CmdOrRpc
	{
		public	uint	id;
		public	string	name;
		public	string	words;
	}
}
