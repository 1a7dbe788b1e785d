using UnityEngine;

/// <summary>
/// The one wait indicator of the game, blocking input while requests run. Show makes or reuses the
/// shared instance; calls do not nest, one Hide closes it.
/// </summary>
public class UIWait : MonoBehaviour
{
    // the visible part; a delayed Show brings it up only after m_Delay
    public GameObject m_Indicator;
    public float m_Delay = 0.5f;

    static UIWait s_Inst;

    /// <summary>
    /// immediate shows the indicator at once, otherwise after m_Delay, so quick requests don't
    /// flash it. A prefab asset is instantiated once; a scene object is used as it is.
    /// </summary>
    public static void Show(UIWait prefab, bool immediate)
    {
        if (s_Inst == null)
        {
            if (prefab == null)
                return;
            if (prefab.gameObject.scene.name == null)
            {
                s_Inst = Instantiate<UIWait>(prefab);
                DontDestroyOnLoad(s_Inst.gameObject);
            }
            else
                s_Inst = prefab;
        }
        bool wasShown = s_Inst.gameObject.activeSelf;
        s_Inst.gameObject.SetActive(true);
        if (immediate)
            s_Inst.ShowIndicator();
        else if (!wasShown)
        {
            if (s_Inst.m_Indicator != null)
                s_Inst.m_Indicator.SetActive(false);
            s_Inst.Invoke("ShowIndicator", s_Inst.m_Delay);
        }
    }

    // A wait placed in a scene starts hidden.
    void Awake()
    {
        if (s_Inst != this)
            gameObject.SetActive(false);
    }

    public static void Hide()
    {
        if (s_Inst != null)
        {
            s_Inst.CancelInvoke("ShowIndicator");
            s_Inst.gameObject.SetActive(false);
        }
    }

    void ShowIndicator()
    {
        CancelInvoke("ShowIndicator");
        if (m_Indicator != null)
            m_Indicator.SetActive(true);
    }
}
