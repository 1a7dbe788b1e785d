/*
 * Binary message 9025 carrying one uint field, roldID.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9025 )]
	public class RpcVoiceChatStatus : CmdOrRpc
	{
		public	uint	roldID;
	}
}
