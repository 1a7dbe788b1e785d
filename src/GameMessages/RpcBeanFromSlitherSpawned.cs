/*
 * Binary message 9007 carrying a BeanFromSlitherInfo array, not marked Discardable.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9007 ), Protocal( ProtocalKind.Binary )]
	public class RpcBeanFromSlitherSpawned : CmdOrRpc
	{
		public BeanFromSlitherInfo[] beans;
	}
}
