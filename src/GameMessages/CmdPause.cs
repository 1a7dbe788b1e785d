/*
 * Binary-protocol message 8104 carrying a single bool, pause.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8104 )]
	public class CmdPause : CmdOrRpc
	{
		public bool	pause;
	}
}
