/*
 * Builds the row of box slots. Each time it is enabled, it destroys the old slot objects and makes
 * m_MaxCount copies of the template. The copy at position i is filled from the server entry whose
 * boxPosition equals i, or left empty if there is none. Inst gives other code access, so that it
 * can rebuild the row after a change.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxUI : MonoBehaviour
{
    public GameObject m_BoxItemTemplate;

    public int m_MaxCount = 4;
    public GameObject m_FullTips;
    public Transform m_Content;

    private List<GameObject> m_BoxItems = new List<GameObject>();
    public static BoxUI Inst;

    void Start()
    {
        m_BoxItemTemplate.SetActive(false);
        Inst = this;
    }

    void OnEnable()
    {
        UpdateItems();
    }

    void InitItems()
    {
        if (LocalPlayerDatabase.BoxListInfo == null)
        {
            return;
        }

        // Only positions 0 to m_MaxCount-1 are drawn. An entry with any other boxPosition is not
        // shown.
        for (int i = 0; i < m_MaxCount; ++i)
        {
            bool contain = false;
            int foundIndex = 0;

            for (int j = 0; j < LocalPlayerDatabase.BoxListInfo.boxList.Length; ++j)
            {
                GameMessages.BoxItemInfo boxItemInfo = LocalPlayerDatabase.BoxListInfo.boxList[j];
                if (boxItemInfo!= null && i == boxItemInfo.boxPosition)
                {
                    contain = true;
                    foundIndex = j;
                    break;
                }
            }

            GameObject go = GameObject.Instantiate(m_BoxItemTemplate);
            go.SetActive(true);
            BoxItem temp = go.GetComponent<BoxItem>();
            if (contain)
            {
                temp.SetInfo(LocalPlayerDatabase.BoxListInfo.boxList[foundIndex]);
            }
            else
            {
                temp.SetEmpty();
            }

            go.transform.SetParent(m_Content, false);
            m_BoxItems.Add(go);
        }
        // The full notice depends on the number of entries, not on how many positions were
        // matched.
        m_FullTips.SetActive(LocalPlayerDatabase.BoxListInfo.boxList.Length >= m_MaxCount);
    }

    /// <summary>
    /// True if any slot other than the one at boxPosition is still counting down.
    /// </summary>
    public bool IsAnotherUnlocking(int boxPosition)
    {
        for (int i = 0; i < m_BoxItems.Count; ++i)
        {
            GameObject go = m_BoxItems[i];
            if (go.GetComponent<BoxItem>().IsUnlocking() && !go.GetComponent<BoxItem>().Find(boxPosition))
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateItems()
    {
        for (int i = 0; i < m_BoxItems.Count; ++i)
        {
            GameObject.Destroy(m_BoxItems[i]);
        }
        m_BoxItems.Clear();

        InitItems();
    }
}
