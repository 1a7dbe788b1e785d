/*
 * Binary message 9004, marked Discardable, carrying a BeanInfo array.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9004 ), Protocal( ProtocalKind.Binary ), Discardable]
	public class RpcBeanRefresh : CmdOrRpc
	{
		public BeanInfo[] beans;
	}
}
