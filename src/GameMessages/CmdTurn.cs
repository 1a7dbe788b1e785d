/*
 * Binary message 8101 on UdpCmdOrRpc carrying a Vector2 targetDir and an accelarating flag.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 8101 )]
	[Protocal( ProtocalKind.Binary )]
	public class CmdTurn : UdpCmdOrRpc
	{
		[PackFloatAsInt16( 1.0f )]
		public	Vector2	targetDir;
		public	bool	accelarating;
	}
}
