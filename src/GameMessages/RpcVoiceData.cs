/*
 * Binary message 9023 that inherits every field of CmdVoiceChat and adds none.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9023 )]
	public class RpcVoiceData : CmdVoiceChat
	{
	}
}
