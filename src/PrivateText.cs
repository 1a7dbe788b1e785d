/*
 * Masks the middle of a sibling Text component's string every frame it changes, keeping the first
 * and last few characters visible.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(Text))]
public class PrivateText : MonoBehaviour {
    private Text m_Text;
    private string m_LastContent;

    public int m_StartCount = 3;
    public int m_EndCount = 3;
    public char m_PrivateChar = '*';


    void Awake() {
        m_Text = GetComponent<Text>();
    }

    void LateUpdate() {
        // Storing the masked result means the next frame sees no change, so text is only masked
        // again after something else rewrites it.
        if(m_LastContent != m_Text.text) {
            m_Text.text = EntrypText(m_Text.text);
            m_LastContent = m_Text.text;
        }
    }





    private string EntrypText(string text) {
        char[] ctr = text.ToCharArray();

        // With counts 3 and 3, "abcdefgh" becomes "abc**fgh"; strings of six or fewer characters
        // stay unchanged.
        for(int i = m_StartCount; i < ctr.Length - m_EndCount; i++) {
            ctr[i] = m_PrivateChar;
        }
        return new string(ctr);
    }


}
