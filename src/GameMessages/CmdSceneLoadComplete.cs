/*
 * Binary-protocol message 8105 that declares no fields of its own.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8105 )]
	public class CmdSceneLoadComplete : CmdOrRpc
	{
	}
}
