/*
 * Binary message 9013 with one mvp summary and two PlayerSummaryRankInfo arrays, for length and
 * for kills.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9013 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcGameOverRanks : CmdOrRpc
	{
		public	PlayerSummaryInfo			mvp;
		public	PlayerSummaryRankInfo[]		lengthRanks;
		public	PlayerSummaryRankInfo[]		killRanks;
	}
}
