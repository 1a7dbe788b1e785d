/*
 * Message 30064 carries no fields. Its response lists gold, diamonds, owned skins, the current
 * skin and owned skin pieces.
 */
using LightNet;
namespace GameMessages
{
	[System.Serializable]
	[MessageID(30064)]
	public class HttpRequestAssetsInfo : GameMessages.HttpRequestCommon<HttpResponseAssetsInfo>
	{
	}
	[System.Serializable]
	public class HttpResponseAssetsInfo : GameMessages.HttpResponseBase
	{
		public int gold;

		public int diamonds;

		public GameMessages.SkinInfo[] skinsOwned;

		public GameMessages.SkinInfo currentSkin;

		public GameMessages.SkinPieceInfo[] skinsOwnedPiece;
	}
}
