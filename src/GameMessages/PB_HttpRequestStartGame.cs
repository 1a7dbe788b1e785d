/*
 * Game start request with followID, a join value, playMode and areaID; the reply supplies a game
 * auth key, time, followID, room grade and area IP.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.StartGame)]
    public class HttpRequestStartGame : HttpRequestCommon<HttpResponseStartGame>
    {
        public uint followID;
        public int join;
        public int playMode;
        public int areaID;
    }

    [Serializable]
    public class HttpResponseStartGame : HttpResponseBase
    {
        public string gameAuthKey;
        public uint time;
        public uint followID;
        public int roomGradeId;
        public AreaIP areaIP;
    }
}
