/*
 * Flags the notice as shown as soon as it starts, then puts any non-empty notice text into the
 * content label.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeUI : MonoBehaviour
{
    public GameObject m_Content;
    void Start()
    {
        GameRuntimeMP.IsNoticeShowed = true;
        var info = LocalPlayerDatabase.NoticeInfo;
        if(info != null)
        {
            if(!string.IsNullOrEmpty(info.notice))
            {
                if(m_Content != null)
                {
                    m_Content.GetComponent<Text>().text = info.notice;
                }
            }
        }
    }
}
