/*
 * Binary message 9014, marked Discardable, carrying five MiniSlitherInfo arrays: slithers, plus
 * the red, green, yellow and Npc lists.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9014 )]
	[Protocal( ProtocalKind.Binary )]
	[Discardable]
	public class RpcMiniMapSync : CmdOrRpc
	{
		public MiniSlitherInfo[]	slithers;
		public MiniSlitherInfo[]	slithersRed;
		public MiniSlitherInfo[]	slithersGreen;
		public MiniSlitherInfo[]	slithersYellow;
		public MiniSlitherInfo[]	slithersNpc;
	}
}
