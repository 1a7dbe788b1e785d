/*
 * Plays this object's AudioSource each time it is enabled, doing nothing when none exists.
 */
using UnityEngine;

public class PlayAudioOnEnable : MonoBehaviour

{
	private AudioSource	  	m_Audio;
	// Use this for initialization
	void Awake () 
	{
		
		m_Audio = GetComponent<AudioSource>();
		
	}

	void OnEnable () 
	{
		if(m_Audio != null) 
		{
			m_Audio.Play();
		}
	}

}
