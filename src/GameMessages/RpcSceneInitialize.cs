/*
 * Binary message 9009 carrying the scene radius, the total and remaining time, the collision
 * distance, the play mode and the frame step.
 */
using System;
using LightNet;

namespace GameMessages
{
	[Serializable]
	[MessageID( 9009 ), Protocal( ProtocalKind.Binary )]
	public class RpcSceneInitialize : CmdOrRpc
	{
		public float sceneRadius;
		public int timeTotal;
		public int timeLeft;
		public float collisionDistance;
		public int playMode;
		public float frameStep;
	}
}
