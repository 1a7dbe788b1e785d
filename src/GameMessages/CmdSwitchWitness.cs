/*
 * Binary-protocol message 8114 carrying one int, followID.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal (ProtocalKind.Binary)]
	[MessageID (8114)]
	public class CmdSwitchWitness : CmdOrRpc
	{
		public int followID;
	}
}
