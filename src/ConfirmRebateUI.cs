/*
 * Displays the gold and diamond amounts a rebate granted and, on confirmation, shows a tip for
 * each positive amount and then closes itself and the popup that opened it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmRebateUI : MonoBehaviour {

	public Text m_GoldText;
	public Text m_DiamondText;
	private GameObject m_ParentGO;
	private int m_CoinNum;
	private int m_DiamondNum;

	public void ShowData(GameObject go, int goldNum, int diamondNum){
		this.m_ParentGO = go;
		this.m_CoinNum = goldNum;
		this.m_DiamondNum = diamondNum;
		this.m_GoldText.text += goldNum.ToString();
		this.m_DiamondText.text += diamondNum.ToString();
	}

	/// <summary>
	/// Closes this popup first and then the parent passed to ShowData, so ShowData must have run
	/// before OK is pressed.
	/// </summary>
	public void OK(){
		if(this.m_CoinNum > 0){
			UILobby.Current.ShowTips(string.Format(Localization.TipsExchangeRewardFormat, this.m_CoinNum, Localization.Coin));
		}
		if(this.m_DiamondNum > 0){
			UILobby.Current.ShowTips(string.Format(Localization.TipsExchangeRewardFormat, this.m_DiamondNum, Localization.Diamond));
		}
		this.gameObject.GetComponent<UIPopup>().GoBack ();
		this.m_ParentGO.GetComponent<UIPopup>().GoBack ();
	}
}
