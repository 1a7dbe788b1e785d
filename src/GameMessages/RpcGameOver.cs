/*
 * Binary message 9016 holding five stats; each has a byte field ending in Cup and an int field
 * ending in Cur with the same stem.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9016 )]
	[Protocal( ProtocalKind.Binary )]
public class RpcGameOver : CmdOrRpc
{
	public byte finalLengthCup;
	public byte maxLengthCup;
	public byte continueKillCup;
	public byte accelerateSecCup;
	public byte smallKillBigCup;

	public int finalLengthCur;
	public int maxLengthCur;
	public int continueKillCur;
	public int accelerateSecCur;
	public int smallKillBigCur;
}
}
