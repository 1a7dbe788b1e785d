/*
 * Exposes a public method that deactivates the object it sits on.
 */
using UnityEngine;

public class SelfDeActivate : MonoBehaviour {
	public void DeActivate()
	{
		gameObject.SetActive(false);
	}
}
