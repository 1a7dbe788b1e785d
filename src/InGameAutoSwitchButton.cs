/*
 * Toggles the automatic witness-switch flag on each click and swaps the on and off labels to
 * match.
 */
using UnityEngine;

public class InGameAutoSwitchButton : MonoBehaviour
{
    public GameObject m_TextOn;
    public GameObject m_TextOff;

    private void Awake()
    {
        // Always starts by showing the off label, whatever the flag currently holds.
        SetState(false);

        EventTriggerListener.Get(gameObject).onClick = () =>
        {
            bool isOn = !GameRuntimeMP.AutoSwitchWitnessOn;
            SetState(isOn);
            GameRuntimeMP.AutoSwitchWitnessOn = isOn;
        };
    }

    public void SetState(bool accept)
    {
        m_TextOn.SetActive(accept);
        m_TextOff.SetActive(!accept);
    }
}
