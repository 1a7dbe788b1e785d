/*
 * Steps a row of loading icons and a percentage text from a progress value between 0 and 1. Each
 * tenth from 0.1 up marks one more icon by swapping its child 0 for child 1 and hides the icons
 * before it. At 1.0 the first nine icons are hidden and m_StartIcon is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingAnim : MonoBehaviour
{	
    public List<GameObject> objectList;
	public UnityEngine.UI.Text m_ProgressText;
    public GameObject m_StartIcon;

    void Start()
    {
        for(int index=0;index<objectList.Count;index++)
        {
            var obj = objectList[index];
            // Child 1 is the marked state that SetGo turns on later.
            obj.transform.GetChild(1).gameObject.SetActive(false);
        }
    }
   

    public void SetProgress(float p)
    {
		// The cast truncates, so 0.999 shows 99%.
		m_ProgressText.text = string.Format("{0}%", (int)(p * 100));

		// Below 0.1 only the text changes. For example, p 0.35 marks icon 2 and hides icons 0 and
		// 1.
		if (p >= 0.1 && p < 0.2) {
			m_StartIcon.SetActive (false);
			SetGo (0);
        }
		else if (p >= 0.2 && p < 0.3) {
			SetGo (1);	
			m_StartIcon.SetActive (false);
			RemoveGo (0, 1);
        }
		else if (p >= 0.3 && p < 0.4) {
			SetGo (2);
			m_StartIcon.SetActive (false);
			RemoveGo (0, 2);
        }
		else if (p >= 0.4 && p < 0.5) {
			SetGo (3);
			m_StartIcon.SetActive (false);
			RemoveGo (0, 3);
        }
		else if (p >= 0.5 && p < 0.6) {
			SetGo (4);	
			m_StartIcon.SetActive (false);
			RemoveGo (0, 4);
        }
		else if (p >=  0.6 && p < 0.7) {
			SetGo (5);	
			m_StartIcon.SetActive (false);
			RemoveGo (0, 5);
        }
		else if (p >=  0.7 && p < 0.8) {
			SetGo (6);
            m_StartIcon.SetActive(false);
            RemoveGo(0, 6);
        }
		else if (p >=  0.8 && p < 0.9) {
			SetGo (7);
            m_StartIcon.SetActive(false);
            RemoveGo(0, 7);
        }
		else if (p >=  0.9 && p < 1.0f) {
			SetGo (8);
			m_StartIcon.SetActive (false);
			RemoveGo (0, 8);
        }
        else if (p >= 1.0f)
        {
            m_StartIcon.SetActive(true);
            RemoveGo(0, 9);
        } 
    }

	void SetGo(int index)
	{
		var obj = objectList [index];
		obj.transform.GetChild(0).gameObject.SetActive(false);
        obj.transform.GetChild(1).gameObject.SetActive(true);        
    }

	void RemoveGo(int startIndex,int endIndex)
	{		
		// endIndex is exclusive.
		for (int item = startIndex; item < endIndex; item++) 
		{
			var obj = objectList [item];
			obj.SetActive (false);
        }
    }
   
}
