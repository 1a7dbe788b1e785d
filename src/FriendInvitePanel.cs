/*
 * Polls the server for invitations sent to the local player and adds an activated FriendInviteItem
 * for each inviter returned. StartPollingQuery starts the loop only once. Each response schedules
 * the next request after the server's interval, so polling continues until the panel is destroyed.
 */
using UnityEngine;
using GameMessages;

public class FriendInvitePanel : MonoBehaviour
{
    public FriendInviteItem m_ItemTemplate;
    public Transform m_Container;

    private bool m_StartedPolling;

    void Start()
    {
        // Only clones made per inviter are shown.
        m_ItemTemplate.gameObject.SetActive(false);
    }

    private void RequestBeInvitedStatus()
    {
        // Clears any scheduled request, so a direct call leaves just one pending poll.
        CancelInvoke("RequestBeInvitedStatus");
        var request = new HttpRequestBeInvitedStatus();
        GameHttpManager.Inst.SendNoWait<HttpResponseBeInvitedStatus>(request, OnHttpRequestBeInvitedStatus);
    }

    private void OnHttpRequestBeInvitedStatus(HttpResponseBeInvitedStatus msg)
    {
        // Unity's overloaded null check is true once the panel is destroyed. Returning here
        // schedules no further poll, which ends the loop.
        if (gameObject == null)
            return;

        if (msg.inviters != null && msg.inviters.Length > 0)
        {
            for (int i = 0; i < msg.inviters.Length; i++)
            {
                var go = Instantiate(m_ItemTemplate);
                go.gameObject.SetActive(true);
                go.transform.SetParent(m_Container, false);
                go.SetInfo(msg.inviters[i], msg.selfRoomGradeId);
            }
            LocalPlayerDatabase.RefreshFollowList(null);
        }

        // The server interval is floored at 10, so 3 becomes 10 and 30 stays 30.
        float pollingInterval = Mathf.Max(msg.pollingInterval, 10f);
        Invoke("RequestBeInvitedStatus", pollingInterval);
    }

    public void StartPollingQuery()
    {
        if(!m_StartedPolling)
        {
            m_StartedPolling = true;
            RequestBeInvitedStatus();
            Debug.Log("StartPollingQuery");
        }
    }
}
