/*
 * Binary message 9901 carrying a single stat string.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[Protocal( ProtocalKind.Binary )]
	[MessageID( 9901 )]
	public class RpcDebugStat : CmdOrRpc
	{
		public	string	stat;
	}
}
