/*
 * Shows the coins earned in a game. The amount is stored by SetRewardCoins and revealed with an
 * effect and a sound after m_AnimateDelay, unless there was a grade-up. If the object is disabled
 * first, the final amount is written to the text directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSummaryCoinItem : MonoBehaviour
{
    public Text m_CoinText;
    public GameObject m_Effect;
    public float m_AnimateDelay = 2.4f;
    public AudioItem m_Audio;

    private int m_RewardCoins;


    private void Awake()
    {
        m_Effect.SetActive(false);
        m_CoinText.text = "x 0";
    }

    private void Start()
    {
        // On a grade-up no reveal is scheduled here, so the text stays at "x 0" until OnAnimate or
        // OnDisable runs.
        if (GameRuntimeMP.GameOverGradeUp == false)
        {
            Invoke("OnAnimate", m_AnimateDelay);
        }
    }

    private void OnDisable()
    {
        CancelInvoke("OnAnimate");
        // If the effect is still showing it is just turned off; otherwise the text is set to the
        // final amount, so it is not left at "x 0".
        if (m_Effect != null && m_Effect.activeSelf)
        {
            m_Effect.SetActive(false);
        }
        else
        {
            m_CoinText.text = "x " + m_RewardCoins;
        }
    }

    public void SetRewardCoins(int coins)
    {
        m_RewardCoins = coins;
    }

    public void OnAnimate()
    {
        m_CoinText.text = "x " + m_RewardCoins;
        m_Effect.gameObject.SetActive(true);
        SoundManager.PlayOnce(m_Audio);
    }
}
