/*
 * Binary message 9019 carrying one length rank and one kill rank, not arrays as in 9013.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9019 )]
	[Protocal( ProtocalKind.Binary )]
	public class RpcGameOverSelfRank : CmdOrRpc
	{
		public	PlayerSummaryRankInfo	lengthRank;
		public	PlayerSummaryRankInfo	killRank;
	}
}
