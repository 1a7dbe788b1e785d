/*
 * Serializable entry of RpcTeamGameOverSummary.infos: an id, two float lengths and a NameInfo.
 */
using System;
using UnityEngine;
using LightNet;

namespace GameMessages
{
	[Serializable]
    public class MyTeamInfo
	{
        public uint id;
		public float finalLength;
        public float killLength;
        public NameInfo nameInfo;
	}
}
