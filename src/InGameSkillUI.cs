/*
 * Hides this skill UI object at start when witness mode is on.
 */
using UnityEngine;
using GameMessages;
using UnityEngine.UI;

public class InGameSkillUI : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(!GameRuntimeMP.WitnessMode);
    }
}
