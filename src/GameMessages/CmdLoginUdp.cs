/*
 * Binary message 8111 on UdpCmdOrRpc; roleID is copied from LocalPlayerDatabase.LoginInfo on
 * construction.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 8111 )]
	public class CmdLoginUdp : UdpCmdOrRpc
	{
		public uint roleID = LocalPlayerDatabase.LoginInfo.roleID;
	}
}
