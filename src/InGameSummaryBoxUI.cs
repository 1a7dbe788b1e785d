/*
 * Plays the box reward animation. It stops the animator after m_StopAnimatorTime, shows the box
 * name and sound when the box is found in the table, and after the child tween finishes raises
 * m_OnAnimateComplete and hides itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InGameSummaryBoxUI : MonoBehaviour
{
    public Animator m_BoxAnimator;
    public float m_StopAnimatorTime;
    public Text m_BoxNameText;
    public ChangeBoxSprite m_ChangeBoxSprite;
    public AudioItem m_BoxAudio;
    public UnityEvent m_OnAnimateComplete;

    private void Start()
    {
        Invoke("StopAnimator", m_StopAnimatorTime);
        var anchor = GetComponentInChildren<TweenAnchorPosition>();
        // Completion waits for the tween's delay plus its duration; a delay of 0.5 and a duration
        // of 1.0 give 1.5 seconds, and with no tween the wait is 0.
        var duration = anchor == null ? 0 : anchor.m_Delay + anchor.m_Duration;
        var time = duration;
        Invoke("OnAnimateComplete", time);

        var info = LocalResources.BoxTable.Get(GameRuntimeMP.GameRewards.box.boxID);
        m_ChangeBoxSprite.SetBoxId(GameRuntimeMP.GameRewards.box.boxID);
        if(info != null)
        {
            m_BoxNameText.text = info.Name;
            SoundManager.PlayOnce(m_BoxAudio);
        }
    }

    private void OnDisable()
    {
        // Cancels both scheduled calls, so a page disabled early neither stops the animator nor
        // raises completion.
        CancelInvoke();
    }

    void StopAnimator()
    {
        m_BoxAnimator.Stop();
    }

    void OnAnimateComplete()
    {
        if(m_OnAnimateComplete != null)
        {
            m_OnAnimateComplete.Invoke();
        }
        gameObject.SetActive(false);
    }
}
