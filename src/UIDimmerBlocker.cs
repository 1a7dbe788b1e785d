/*
 * While this component is enabled, the Button on the lobby's m_Dimmer is switched off, so dimmer
 * clicks do nothing; disabling the component turns it back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDimmerBlocker : MonoBehaviour
{
	void OnEnable()
	{	
		if (UILobby.Current.m_Dimmer != null)
		{
			Button b = UILobby.Current.m_Dimmer.GetComponent<Button>();
			if (b != null)
				b.enabled = false;
		}
	}

	void OnDisable()
	{
		if (UILobby.Current.m_Dimmer != null)
		{
			Button b = UILobby.Current.m_Dimmer.GetComponent<Button>();
			if (b != null)
				b.enabled = true;
		}
	}
}
