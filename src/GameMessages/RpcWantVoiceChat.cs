/*
 * Binary message 9024 carrying one bool, isAllow.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9024 )]
	public class RpcWantVoiceChat : CmdOrRpc
	{
		public	bool	isAllow;
	}
}
