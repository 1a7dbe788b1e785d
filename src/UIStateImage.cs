/*
 * Shows one sprite from m_Sprites on the Image according to an integer state, clamping the state
 * into the list's range. The state is serialized but hidden in the inspector.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class UIStateImage : MonoBehaviour {

	public List<Sprite> m_Sprites;

	public bool m_UseNativeSize;


	[HideInInspector][SerializeField]
	private int m_State;

	private Image m_Image;

	void Awake()
	{
		m_Image = GetComponent<Image>();
	}
	
	public int State
	{
		get
		{
			return m_State;
		}
		set
        {
			// A null or empty list forces state 0 and leaves the sprite unchanged.
			if( m_Sprites==null || m_Sprites.Count==0)
			{
				m_State = 0;
			}
            else 
			{
				if( m_Image==null)
				{
					m_Image = GetComponent<Image>();
					if( m_Image == null)
						return;
				}
			
				// With three sprites, 5 becomes 2 and -1 becomes 0.
				m_State = Mathf.Clamp(value, 0, m_Sprites.Count -1);
				m_Image.sprite = m_Sprites[m_State];
				if( m_UseNativeSize)
				{
					m_Image.SetNativeSize ();
				}
			}
		}
	}

	public void ToggleState()
	{
		// Cycles through the sprites: with three, state 2 goes to 0. The list must be non-empty,
		// because a count of 0 makes the integer modulo throw.
		State = (State + 1) % m_Sprites.Count;
	}

	public Image getImg(){
		return m_Image;
	}
}
