/*
 * Binary-protocol message 8103 carrying one int, i.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8103 )]
	public class CmdPing : CmdOrRpc
	{
		public int	i;
	}
}
