using UnityEngine;
using UnityEngine.EventSystems;
using GameMessages;

/// <summary>
/// Opens a player's space on click: loads the player's info, then shows it in the PlayerDetailUI
/// popup.
/// </summary>
public class PlayerSpaceButton : MonoBehaviour, IPointerClickHandler
{
    public UIPopup m_PlayerDetailUI;

    private uint m_RoleID;
    private int m_IdxInPage = -1;

    /// <summary>
    /// Only records the player. idxInPage is the row's index into the new-fans flags, -1 for none.
    /// </summary>
    public void SetPlayerID(uint roleID, int idxInPage = -1)
    {
        m_RoleID = roleID;
        m_IdxInPage = idxInPage;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // No player set yet (e.g. an empty top-one slot): nothing to open.
        if (m_RoleID == 0)
            return;

        // Opening a new fan's space marks that fan as seen.
        var v = GameRuntimeMP.NewFansNotificationState;
        if (v != null && m_IdxInPage >= 0 && m_IdxInPage < v.Length)
            v[m_IdxInPage] = false;

        uint roleID = m_RoleID;
        var request = new HttpRequestPlayerInfo();
        request.requestRoleID = roleID;
        GameHttpManager.Inst.Send<HttpResponsePlayerInfo>(request, response =>
        {
            UILobby.Current.Popup(m_PlayerDetailUI);
            UILobby.Current.CurrentPopup().GetComponent<PlayerDetailUI>().SetInfo(response.publicInfo, roleID, true);
        });
    }
}
