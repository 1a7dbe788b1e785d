/*
 * Binary-protocol message 8107 carrying one int, wordID.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8107 )]
	public class CmdSendWords : CmdOrRpc
	{
		public int wordID;
	}
}
