/*
 * A response type with no MessageID, carrying arrays of public info, role IDs and flower counts.
 */
namespace GameMessages
{
	[System.Serializable]
	public class HttpResponseFlowerDetails : GameMessages.HttpResponseBase
	{
		public GameMessages.PlayerPublicInfo[] publicInfo;

		public uint[] roleID;

		public int[] flowerNum;
	}
}
