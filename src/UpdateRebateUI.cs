/*
 * Fetches rebate information when it starts and appends the skin counts and rebate amounts to the
 * existing labels. If the fetch fails, the popup closes. Receive sends the claim request, and its
 * callback adds the stored amounts to the local player, notifies listeners, and opens a
 * confirmation popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateRebateUI : MonoBehaviour {

	public Text m_DiamondsSkinNumText;
	public Text m_DiamondsText;
	public Text m_GoldSkinNumText;
	public Text m_GoldText;

	public UIPopup m_ConfirmRebate;
	/// <summary>
	/// Holds the last fetched rebate info. OnSuccess reads it, so ShowAwardData must have run
	/// before Receive.
	/// </summary>
	private GameMessages.HttpResponseUpdateRebateInfo currInfo;


	void Start () {
		GameMessages.HttpRequestGetUpdateRebateInfo req = new GameMessages.HttpRequestGetUpdateRebateInfo();
		GameHttpManager.Inst.Send<GameMessages.HttpResponseUpdateRebateInfo>(req, ShowAwardData, null,
			() => {onFailure();});
	}

	private void onFailure() {
		GetComponent<UIPopup>().GoBack();
		Debug.Log("UpdateRebateUI::HttpRequestGetUpdateRebateInfo:onFailure");
	}

	void Update () {
	}

	void OnEnable () {
	}

	void ShowAwardData(GameMessages.HttpResponseUpdateRebateInfo info) {
		currInfo = info;
		// The values are appended to the label text, so the prefab's text serves as the label
		// prefix.
		this.m_DiamondsSkinNumText.text += info.diamondsSkinNum;
		this.m_DiamondsText.text += info.rebateDiamondsNum;
		this.m_GoldSkinNumText.text += info.goldSkinNum;
		this.m_GoldText.text += info.rebateGoldNum;
	}

	public void Receive() {
		GameMessages.HttpRequestReceiveUpdateRebate req = new GameMessages.HttpRequestReceiveUpdateRebate();
		GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(req, null, ()=>{OnSuccess();});
	}

	/// <summary>
	/// The local balance is raised by the fetched amounts without a fresh fetch, and
	/// OnPlayerInfoChanged lets views such as the grade screen redraw.
	/// </summary>
	private void OnSuccess () { 
		if(LocalPlayerDatabase.PlayerInfo != null) {
			LocalPlayerDatabase.PlayerInfo.diamonds += currInfo.rebateDiamondsNum;
			LocalPlayerDatabase.PlayerInfo.gold += currInfo.rebateGoldNum;
		}
		if(LocalPlayerDatabase.OnPlayerInfoChanged != null) {
			LocalPlayerDatabase.OnPlayerInfoChanged();
		}

		if(m_ConfirmRebate != null) {
			UILobby.Current.Popup(m_ConfirmRebate);
			ConfirmRebateUI ret = UILobby.Current.CurrentPopup().GetComponent<ConfirmRebateUI>();
			if(ret != null) {
				// This popup's own GameObject is passed on so the confirmation can close both
				// popups.
				ret.ShowData(this.gameObject, currInfo.rebateGoldNum, currInfo.rebateDiamondsNum);
			} else {
				Debug.Log("UpdateRebateUI:UILobby.Current.CurrentPopup() == " + UILobby.Current.CurrentPopup().name);
			}
		} else {
			Debug.Log("UpdateRebateUI:m_ConfirmRebate is Null");
		}
	}
}
