/*
 * Binary message 8020 carrying one int, errorState.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable, Protocal( ProtocalKind.Binary )]
	[MessageID( 8020 )]
	public class RpcError : CmdOrRpc
	{
		public	int		errorState;
	}
}
