/*
 * Queues system messages from the network and shows them one at a time. A message is dequeued only
 * while flag is clear, and flag clears when the scale-in, three-second hold and fade-out have
 * finished. Each message shown also points the follow widget at its first player.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class InGameSysInfo : GameNetBehaviour
{
    public GameObject m_Content;
    public FollowStateItem m_FollowStatus;
    /// <summary>
    /// True while a message is on screen; it stops Update from starting the next message.
    /// </summary>
    bool flag;
    uint m_FollowRoleID;
    string m_FollowRoleName;

    Queue<GameMessages.RpcSysInfoWords> m_Msgs = new Queue<GameMessages.RpcSysInfoWords>();
    void Start ()
    {
        m_Content.SetActive(false);
	}

    void Update()
    {
        if (m_Msgs.Count > 0 && !flag)
        {
            flag = true;
            GameMessages.RpcSysInfoWords msg = m_Msgs.Dequeue();
            Show(msg);
        }
    }

    void ResetContent(GameMessages.RpcSysInfoWords msg)
    {
        m_Content.SetActive(true);
        // Starts at 1.5 scale and fully opaque, so Show can shrink it to 1.
        m_Content.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        m_Content.transform.GetComponent<CanvasGroup>().DOFade(1, 0);

        // A message without exactly two names and two player IDs still opens the panel, but the
        // old text and follow target stay.
        if (msg.names.Length == 2 && msg.playerIDs.Length == 2)
        {
            string killerName = msg.names[0];
            string victimName = msg.names[1];
            uint followID = msg.playerIDs[0];
            m_FollowRoleID = followID;
            m_FollowRoleName = killerName;

            int wordID = msg.param;

            string infoStr;
            // Word 16 formats the killer, victim and param, word 17 only the killer, and any other
            // word the killer and param.
            if (msg.wordID == 16)
            {
                infoStr = string.Format(LocalResources.BulletScreenTable.Get(msg.wordID).ContentOther, killerName, victimName, wordID);
            }
            else if (msg.wordID == 17)
            {
                infoStr = string.Format(LocalResources.BulletScreenTable.Get(msg.wordID).ContentOther, killerName);
            }
            else
            {
                infoStr = string.Format(LocalResources.BulletScreenTable.Get(msg.wordID).ContentOther, killerName, wordID);
            }

            m_Content.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = infoStr;
            m_FollowStatus.SetFollowInfo(m_FollowRoleID, m_FollowRoleName, false);
        }
    }

    void Show(GameMessages.RpcSysInfoWords msg)
    {
        ResetContent(msg);
        m_Content.transform.DOScale(1, 0.5f).OnComplete(()=> {
            m_Content.transform.GetComponent<CanvasGroup>().DOFade(0, 0.5f).SetDelay(3).OnComplete(()=> {
            flag = false;
            m_Content.SetActive(false);
            });
        });
    }

    public override void OnRpcSysInfoWords(GameMessages.RpcSysInfoWords msg)
    {
        m_Msgs.Enqueue(msg);
    }
}
