/*
 * Rank list request by rankType, num and a startID to endID range; the reply gives names, icons,
 * role IDs, sex, two generic params and selfRank.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.Ranks)]
    public class HttpRequestRanks : HttpRequestCommon<HttpResponseRanks>
    {
        public int rankType;
        public int num;
        public int startID;
        public int endID;
    }

    [Serializable]
    public class HttpResponseRanks : HttpResponseBase
    {
        public string[] names;
        public string[] icons;
        public uint[] roleID;
        public int[] sex;
        public int[] param1;
        public int[] param2;
        public int selfRank;
    }
}
