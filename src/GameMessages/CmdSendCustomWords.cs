/*
 * Binary-protocol message 8113 carrying one string field, words.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8113 )]
	public class CmdSendCustomWords : CmdOrRpc
	{
		public	string	words;
	}
}
