/*
 * Binary-protocol message 8110 that declares no fields of its own.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8110 )]
	public class CmdEndVoiceChat : CmdOrRpc
	{
	}
}
