/*
 * Binary-protocol message 8112 carrying one bool, use.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8112 )]
	public class CmdUseVoiceChat : CmdOrRpc
	{
		public	bool	use;
	}
}
