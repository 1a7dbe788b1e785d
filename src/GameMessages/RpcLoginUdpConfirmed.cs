using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9026 )]
	public class RpcLoginUdpConfirmed : UdpCmdOrRpc
	{
		// leave empty here just for testing bind udp<->tcp cmd.
	}
}
