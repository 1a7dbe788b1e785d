using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the local server's statistics. LocalServerSP sends them only while show is set.
/// </summary>
public class DebugInfoUI : GameNetBehaviour
{
    public static bool show;

    public Text m_Text;

    void OnEnable()
    {
        show = true;
    }

    void OnDisable()
    {
        show = false;
    }

    public override void OnRpcDebugStat(GameMessages.RpcDebugStat msg)
    {
        m_Text.text = msg.stat;
    }
}
