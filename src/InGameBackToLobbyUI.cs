/*
 * Returning to the lobby takes two clicks within m_TimeInterval seconds: the first click shows a
 * tip and stamps the time, and Update clears the count once that interval has passed.
 */
using UnityEngine;

public class InGameBackToLobbyUI : MonoBehaviour
{
    private float m_LastEscapeTime;
    private int m_Counter;
    public float m_TimeInterval = 1.0f;
    public int m_QuitCount = 2;

    // Update is called once per frame
    void Update()
    {
        if (m_Counter > 0 && (Time.time - m_LastEscapeTime) > m_TimeInterval) {
            m_Counter = 0;
        }
    }

    public void OnButtonClicked() {
        // With the default interval of 1.0, clicks at 5.0 and 5.8 go back to the lobby, but clicks
        // at 5.0 and 6.2 only show the tip again.
        ++m_Counter;
        if (m_Counter == 1) {
            UILobby.Current.ShowTips(Localization.TipsBackToLobby);
            m_LastEscapeTime = Time.time;
        } else if (m_Counter > 1) {
            // back to lobby
            InGameScene.Inst.BackToLobby();
            m_Counter = 0;
        }
    }
}
