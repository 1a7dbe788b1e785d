/*
 * Binary message 9012, marked Discardable, with a RankInfo array topRanks and an int
 * totalPlayerNum.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9012 )]
	[Protocal( ProtocalKind.Binary), Discardable]
	public class RpcRankSync : CmdOrRpc
	{
		public RankInfo[] topRanks;
		public int totalPlayerNum;
	}
}
