/*
 * Escape opens the settings popup when no page or popup is open; otherwise it steps back one level
 * through the lobby's navigation.
 */
using UnityEngine;

public class GameShortcutKey : MonoBehaviour
{
    public UIPopup m_SettingsUI;
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(UILobby.Current.CurrentPage() == null && UILobby.Current.CurrentPopup() == null)
            {
                UILobby.Current.Popup(m_SettingsUI);
            }
            else
            {
                UILobby.Current.GoBack();
            }
        }
    }
}
