/*
 * Binary-protocol message 8115 that declares no fields of its own.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8115 )]
	public class CmdWantNameInfo : CmdOrRpc
	{
	}
}
