/*
 * Assigns the given clip to the required AudioSource and plays it each time Play is called.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlayAudioClip : MonoBehaviour 
{
	private AudioSource 	m_Audio;
	
	void Awake()
	{
		m_Audio = GetComponent<AudioSource>();
	}
		
	public void Play(AudioClip clip)
	{
		m_Audio.clip = clip;
		m_Audio.Play();
	}
}
