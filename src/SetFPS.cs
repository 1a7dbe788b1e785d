/*
 * Sets the application's target frame rate from m_FPS once, on Awake.
 */
using UnityEngine;

public class SetFPS : MonoBehaviour {

	public int m_FPS = 60;
	
	private void Awake()
	{
		Application.targetFrameRate = m_FPS;
	}
}
