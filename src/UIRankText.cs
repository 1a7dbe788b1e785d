/*
 * Shows a rank as a sprite instead of text when the number found in the text maps into
 * m_RankSprites, with rank 1 using element 0. Any other value shows the text and hides the image.
 * The choice is refreshed on enable and whenever the text property changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRankText : MonoBehaviour {
    public Text m_Text;
    public Image m_Image;
	public List<Sprite> m_RankSprites;

	public bool m_UseNativeSize;
	
	void OnEnable () 
    {
		UpdateContent();
	}

    public Color color
    {
        get { return m_Text.color; }
        set { m_Text.color = value; }
    }

    public string text
    {
        get { return m_Text.text; }
        set 
        {
			// Equal text skips the refresh. Writing m_Text.text directly bypasses this property,
			// so no refresh happens.
			if( !m_Text.text.Equals( value ) )
			{
            	m_Text.text = value;
				UpdateContent();
			}
        }
    }

	void UpdateContent()
    {
		int rank = ParseRank (m_Text.text);
		
		// With three sprites, "2nd" maps to element 1, while 0, 4 or unparsable text fall back to
		// the text.
		if (rank > 0 && rank <= m_RankSprites.Count)
        {
			m_Image.sprite = m_RankSprites [rank - 1];
			
			if (m_UseNativeSize)
            {
				m_Image.SetNativeSize ();
			}
			
			m_Text.enabled = false;
			m_Image.enabled = true;
		}
		else
        {
			m_Text.enabled = true;
			m_Image.enabled = false;
		}
	}
	
	int ParseRank(string v)
    {
		string num = MathUtility.ExtractNumbers (v);
		
		int rank = 0;
		
		// On a failed parse, TryParse leaves rank at 0, which selects the text display.
		int.TryParse (num, out rank);
		
		return rank;
	}

}
