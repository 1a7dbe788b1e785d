/*
 * Message 9001 with no fields of its own and no Protocal attribute.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9001 )]
	public class RpcStartService : CmdOrRpc
	{
	}
}
