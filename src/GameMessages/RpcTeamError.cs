/*
 * Binary message 7003 carrying an int errorState, the same shape as RpcError.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 7003 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcTeamError : CmdOrRpc
	{
		public	int		errorState;
	}
}
