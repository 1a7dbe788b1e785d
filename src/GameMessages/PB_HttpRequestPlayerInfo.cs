/*
 * Player info request and its large reply: public info, currencies, ranks, kill and champion
 * stats, owned and current skins, skin pieces, and relation counters.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.PlayerInfo)]
    public class HttpRequestPlayerInfo : HttpRequestCommon<HttpResponsePlayerInfo>
    {
        /// <summary>
        /// Set from LoginInfo at construction, so leaving it unchanged sends the same ID as the
        /// inherited roleID field; assign another value to ask about a different role.
        /// </summary>
        public uint requestRoleID = LocalPlayerDatabase.LoginInfo.roleID;
    }

    [Serializable]
    public class HttpResponsePlayerInfo : HttpResponseBase
    {
        public PlayerPublicInfo publicInfo;
        public string phone;
        public int gold;
        public int diamonds;
        public int gradeRank;
        public int trophyCount;
        public int trophyRank;
        public int historyScore;
        public int scoreRank;
        public int killCount;
        public int killRank;
        public int maxContinueKill;
        public int championCount;
        public int serverOverDayTimeStamp;
        public bool isInGame;
        public int inGamePlayMode;
        public SkinInfo[] skinsOwned;
        public SkinInfo currentSkin;
        public SkinPieceInfo[] skinsOwnedPiece;
        public int followNum;
        public int fansNum;
        public int friendNum;
        public int flowerTotalNum;
        public int flowerSenderNum;
    }
}
