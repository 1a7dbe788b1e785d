/*
 * Game reward request with no fields of its own, answered with coins, new grade and level, added
 * experience, rounds left, a box item and statistics.
 */
using System;
using LightNet;
namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.GameRewards)]
    public class HttpRequestGameRewards : HttpRequestCommon<HttpResponseGameRewards> { }

    [Serializable]
    public class HttpResponseGameRewards : HttpResponseBase
    {
        public int rewardCoins;
        public int newGrade;
        public LevelInfo newLevelInfo;
        public int addExp;
        public int leftRoundTdy;
        public int finalLengthHis;
        /// <summary>
        /// The His and Avg fields come in matching pairs for the same five statistics, from
        /// finalLength through smallKillBig.
        /// </summary>
        public int maxLengthHis;
        public int continueKillHis;
        public int accelerateSecHis;
        public int smallKillBigHis;
        public int finalLengthAvg;
        public int maxLengthAvg;
        public int continueKillAvg;
        public int accelerateSecAvg;
        public int smallKillBigAvg;
        public BoxItemInfo box;
    }
}
