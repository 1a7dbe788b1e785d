/*
 * Binary-protocol message 8109 carrying one int, durationSec.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8109 )]
	public class CmdWantVoiceChat : CmdOrRpc
	{
		public	int		durationSec;
	}
}
