/*
 * Binary message 9006, marked Discardable, carrying a BeanFromSlitherInfo array.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9006 ), Protocal( ProtocalKind.Binary ), Discardable]
	public class RpcBeanFromSlitherRefresh : CmdOrRpc
	{
		public BeanFromSlitherInfo[] beans;
	}
}
