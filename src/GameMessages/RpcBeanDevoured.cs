/*
 * Binary message 9008 carrying a kill flag plus bean and slither id arrays.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9008 ), Protocal( ProtocalKind.Binary )]
	public class RpcBeanDevoured : CmdOrRpc
	{
		public bool kill;
		public uint[] beanIDs;
		public uint[] slitherIDs;
	}
}
