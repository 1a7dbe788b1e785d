/*
 * Shows a level meter by turning on the first items of m_GoList in proportion to the volume.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameVolume : MonoBehaviour
{
    public List<GameObject> m_GoList = new List<GameObject>();

    public void SetVolume(float volume)
    {
        // Volume 0.5 with 10 items gives num 5, lighting items 0 through 5; item 0 stays on even
        // at volume 0.
        int num = Mathf.FloorToInt(volume * m_GoList.Count);
        for (int i = 0; i < m_GoList.Count; i++)
        {
            m_GoList[i].gameObject.SetActive((i <= num));
        }

    }
}
