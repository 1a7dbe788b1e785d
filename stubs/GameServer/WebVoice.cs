// Stand-in for the game's web server, its voice chat part: a voice message costs the settings' coins.
using GameMessages;

namespace GameServer
{
    public partial class WebHandlers
    {
        HttpResponseBase VoiceChat(HttpRequestVoiceChat r, Player p)
        {
            int cost = Settings(null, p).voiceChatCostCoin;
            if (p.gold < cost) return Error<HttpResponseBase>(201, "not enough coins");
            p.gold -= cost;
            return new HttpResponseBase();
        }
    }
}
