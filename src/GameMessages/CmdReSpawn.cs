/*
 * Message 10002 with no fields of its own and no Protocal attribute.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 10002 )]
	public class CmdReSpawn : CmdOrRpc
	{
	}
}
