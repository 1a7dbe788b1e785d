/*
 * At Start, sets the Text on this object to a fixed develop-mode label.
 */
using UnityEngine;

public class GameDevelopMode : MonoBehaviour {
	private UnityEngine.UI.Text modeTxt;
	// Use this for initialization
	void Start () {
		modeTxt = this.GetComponent<UnityEngine.UI.Text> ();
		modeTxt.text = "develop mode";
	}	
}
