using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player the spectator can switch to in the team switch panel.
/// </summary>
public class InGameSwitchItem : MonoBehaviour
{
    public Text m_Name;
    public uint m_RoleID;

    public void SetInfo(uint roleID, string name)
    {
        m_RoleID = roleID;
        m_Name.text = name;
    }
}
