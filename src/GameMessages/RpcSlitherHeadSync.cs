/*
 * Binary message 9002, marked Discardable and based on UdpCmdOrRpc, carrying a head array plus one
 * SlitherPlayerInfo.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9002 ), Protocal( ProtocalKind.Binary ), Discardable]
	public class RpcSlitherHeadSync : UdpCmdOrRpc
	{
		public SlitherHeadInfo[] slithers;
		public SlitherPlayerInfo playerInfo;
	}
}
