/*
 * Masks listed words in an InputField as the user types, replacing each non-blank table entry with
 * the localized replacement text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class SensitiveWordFilter : MonoBehaviour
{
    InputField m_Input;
    private void Awake()
    {
        m_Input = GetComponent<InputField>();
        m_Input.onValueChanged.AddListener(FilterWord);
    }

    private void FilterWord(string text)
    {
        string ret = ReplaceSensitiveWords(text);
        // Text is written back only on change, because setting m_Input.text fires onValueChanged
        // again. This check is what ends that re-entrant call. The caret then moves to the end.
        if(ret != text)
        {
            m_Input.text = ret;
            m_Input.caretPosition = ret.Length;
        }
    }

    private string ReplaceSensitiveWords(string text)
    {
        for(int i = 0; i < LocalResources.SensitiveWordTable.Count; i++)
        {
            string word = LocalResources.SensitiveWordTable[i].Name.Trim();
            if(!string.IsNullOrEmpty(word))
            {
                text = text.Replace(word, Localization.SensitiveReplacement);
            }
        }
        return text;
    }
}
