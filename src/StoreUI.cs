/*
 * Sets the lobby's new-skin icon, when the store is hidden, according to whether any skins are
 * still flagged as new.
 */
using UnityEngine;

public class StoreUI : MonoBehaviour
{
    private void OnDisable()
    {
        if (StoreData.m_NewsSkins.Count > 0)
        {
            GameLobbyUI.Inst.m_NewSkinIcon.gameObject.SetActive(true);
        }
        else
        {
            GameLobbyUI.Inst.m_NewSkinIcon.gameObject.SetActive(false);
        }
    }
}
