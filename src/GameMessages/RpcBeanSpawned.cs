/*
 * Binary message 9005 carrying a BeanInfo array, not marked Discardable.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9005 ), Protocal( ProtocalKind.Binary )]
	public class RpcBeanSpawned : CmdOrRpc
	{
		public BeanInfo[] beans;
	}
}
