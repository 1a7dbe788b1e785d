/*
 * Serializable record of a 2D center and a radius, listed by RpcDebugGizmos.
 */
using System;
using UnityEngine;

namespace GameMessages
{
	[Serializable]
	public class GizmoInfo
	{
		public Vector2 center;
		public float radius;
	}
}
