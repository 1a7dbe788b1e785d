/*
 * Shows info text pushed from the network and clears it after the message's durationSec through a
 * delayed Cancel call.
 */
using UnityEngine;

public class InGameInfoUI : GameNetBehaviour {

	void Cancel () {
		GetComponent<UnityEngine.UI.Text> ().text = string.Empty;
	}

	public override void OnInfoSync (GameMessages.RpcInfoSync msg)
	{
		GetComponent<UnityEngine.UI.Text> ().text = msg.info;
		Invoke ("Cancel", msg.durationSec);
		Debug.Log ("OnInfoSync");
	}
}
