/*
 * Shows progress as a row of Image children under m_Containter. The first m_Progress children use
 * the prefab's sprite and the rest, up to m_MaxProgress, use m_FillSprite. Update rebuilds only
 * when either number differs from the pair recorded at the last rebuild; it also runs in the
 * editor. Created children are flagged DontSave so they are not written into the scene.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIProgressImage : MonoBehaviour {
    public Image		m_ProgressPrefab;
    public Transform	m_Containter;
    public Sprite		m_FillSprite;

    public int 			m_Progress;
    public int 			m_MaxProgress;
	
	int					m_LastProgress;
	int					m_LastMaxProgress;
	

    // Use this for initialization
    void Start ()
	{
		UpdateProgress ();
    }
	
    void Update () 
    {

		// Change detection against the last built values keeps Update from rebuilding every frame.
		if( m_LastProgress != m_Progress || m_LastMaxProgress != m_MaxProgress)
        {
			UpdateProgress();
		}
	}

    /// <summary>
    /// Returns null for an index outside the current children.
    /// </summary>
    public Transform GetProgressItem(int progress)
    {

        if(progress <0 || progress >= m_Containter.childCount )
        {
            return null;
        }
        Transform tf = m_Containter.GetChild(progress);
        return tf;
    }
    


	public Transform[] GetAllProgressItems()
    {
		Transform[] tfs = new Transform[ m_Containter.childCount ];
		for(int i=0; i< tfs.Length; ++i)
        {
			tfs[i] = m_Containter.GetChild(i);
		}
		return tfs;
	}
	
	public void UpdateProgress()
    {
		if( m_ProgressPrefab != null && m_Containter != null)
        {
			
			// For example, progress 7 with a maximum of 5 becomes 5, and a negative progress
			// becomes 0.
			m_Progress = Mathf.Clamp (m_Progress, 0, m_MaxProgress);
			
			for(int i=0; i<m_Progress; ++i)
            {
				Image img;
				// Existing children are reused by index, and only missing slots are instantiated.
				// Each new child's name gets its index appended.
				if(i < m_Containter.childCount)
                {
				 	img =  m_Containter.GetChild(i).gameObject.GetComponent<Image>();		
				}
				else
                {
				 	img =  (Image)Instantiate(m_ProgressPrefab);
					img.gameObject.SetActive(true);
					img.gameObject.hideFlags = HideFlags.DontSave;
					img.transform.SetParent(m_Containter, false);
					img.name = img.name + i;
				}
				img.sprite = m_ProgressPrefab.sprite;
			}
		
			// Without m_FillSprite, slots past m_Progress are neither created nor restyled, so
			// existing ones keep whatever sprite they had. With maximum 5, progress 3 and a fill
			// sprite, children 0 to 2 get the prefab sprite and 3 to 4 get the fill sprite.
			if( m_FillSprite != null)
            {
				for(int i=m_Progress; i<m_MaxProgress; ++i)
                {	
					Image img;
					if(i < m_Containter.childCount)
                    {
					 	img =  m_Containter.GetChild(i).gameObject.GetComponent<Image>();
					}
					else
                    {
					 	img =  (Image)Instantiate(m_ProgressPrefab);
						img.gameObject.SetActive(true);
						img.gameObject.hideFlags = HideFlags.DontSave;
						img.transform.SetParent(m_Containter, false);
						img.name = img.name + i;
					}
					img.sprite = m_FillSprite;
				}
			}
			
			// DestroyImmediate lowers childCount inside the loop; a deferred destroy would leave
			// the count unchanged and never end the loop.
			while(m_Containter.childCount > m_MaxProgress )
            {
				DestroyImmediate( m_Containter.GetChild (m_Containter.childCount-1).gameObject );
			}
			
			// These values are recorded only when both references are set; otherwise Update
			// retries every frame.
			m_LastProgress		= m_Progress;
			m_LastMaxProgress 	= m_MaxProgress;
		}
	}

	void ClearItems()
    {
		while(m_Containter.childCount > 0 )
        {
			DestroyImmediate( m_Containter.GetChild (0).gameObject );
		}		
	}
}
