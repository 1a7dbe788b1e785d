/*
 * Shows or hides this object from the bullet-screen setting and the witness mode, and re-checks
 * both whenever the setting changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameActiveStatus : MonoBehaviour
{
    public bool m_WitnessPanel;

    private void Start()
    {
        if (GameSettings.Inst != null)
        {
            GameSettings.Inst.OnBulletScreenChanged += UpdateSettings;
        }
        UpdateSettings();
    }

    private void OnDestroy()
    {
        if (GameSettings.Inst != null)
        {
            GameSettings.Inst.OnBulletScreenChanged -= UpdateSettings;
        }
    }

    private void UpdateSettings()
    {
        if (m_WitnessPanel)
        {
            // A witness panel shows only in witness mode and any other panel shows only outside
            // it; both also need the bullet screen to be on.
            gameObject.SetActive(GameRuntimeMP.WitnessMode && GameSettings.Inst.BulletScreenStatus);
        }
        else
        {
            gameObject.SetActive(!GameRuntimeMP.WitnessMode && GameSettings.Inst.BulletScreenStatus);
        }
    }
}
