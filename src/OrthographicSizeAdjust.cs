/*
 * Scales the camera so its orthographic size equals m_BaseOrthographicSize at a 16:9 long-to-short
 * ratio and grows at narrower ratios; at 4:3 with base 3.6 it becomes 4.8.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OrthographicSizeAdjust : MonoBehaviour {

	private Camera m_Camera;
	public float m_BaseOrthographicSize = 3.6f;
	// Use this for initialization
	void Awake () 
	{
		m_Camera = GetComponent<Camera>();		        
        m_Camera.orthographicSize = 1.777777f / GetAspect() * m_BaseOrthographicSize;
	}

	private void UpdateOrthographicSize()
	{
        m_Camera.orthographicSize = 1.777777f / GetAspect() * m_BaseOrthographicSize;
    }

    private float GetAspect()
    {
        if (Screen.width > Screen.height)
        {
            return m_Camera.aspect;
        }
        else
        {
            return 1 / m_Camera.aspect;
        }
    }

}
