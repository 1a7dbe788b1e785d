/*
 * Binary message 9900 carrying a GizmoInfo array, each entry a center and radius.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[LightNet.Protocal( LightNet.ProtocalKind.Binary )]
	[MessageID( 9900 )]
	public class RpcDebugGizmos : CmdOrRpc
	{
		public	GizmoInfo[]	gizmos;
	}
}
