/*
 * Animates the experience bar after a match. SetInfo stores the old and new fill fractions and the
 * total distance in bar units, which may cross several level-ups. OnAnimate, invoked after
 * m_DelayAnimate, lets Update advance the bar along a speed curve while the gain number counts up.
 * ForceFinishAnimate, also run on disable, jumps to the final fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameExpItem : MonoBehaviour
{
    public Image m_ExpBar;
    public Text m_LevelText;
    public Text m_ExpGainText;
    public float m_DelayAnimate;
    public AnimationCurve m_SpeedToProgress;
    public bool m_PlayOnce = true;

    Material m_Material;
    int m_OldLevel;
    int m_ExpGain;
    float m_OldPro;
    float m_NewPro;
    float m_ChangedPro;
    float m_ChangedProCnt;
    bool m_Animating;

    private void Awake()
    {
        // The cached material is where every progress value is written as _Fill.
        m_Material = m_ExpBar.material;
        m_Animating = false;
    }

    void Start ()
    {
        Invoke("OnAnimate", m_DelayAnimate);
    }

    private void OnEnable()
    {
        if (!m_PlayOnce)
        {
            SetProgress(m_OldPro);
            Invoke("OnAnimate", m_DelayAnimate);
        }
    }

    private void OnDisable()
    {
        CancelInvoke("OnAnimate");
        ForceFinishAnimate();
    }

    public void SetInfo(GameMessages.LevelInfo curLevelInfo, GameMessages.LevelInfo newLevelInfo, int addExp)
    {
        m_ExpGain = addExp;
        m_OldLevel = curLevelInfo.level;
        // Both fractions are exp within the current level divided by the exp needed for the next
        // one.
        m_OldPro = curLevelInfo.curExp*1f/curLevelInfo.nextExp;
        m_NewPro = newLevelInfo.curExp*1f/newLevelInfo.nextExp;
        SetProgress(m_OldPro);
        m_LevelText.text = curLevelInfo.level.ToString();

        if (newLevelInfo.level > curLevelInfo.level)
        {
            // Distance in bar units: level 3 at 0.8 moving to level 5 at 0.25 gives 2 - 0.8 + 0.25
            // = 1.45.
            m_ChangedPro = (newLevelInfo.level - curLevelInfo.level) - m_OldPro + m_NewPro;
        }
        else if (newLevelInfo.curExp > curLevelInfo.curExp)
        {
            // If neither branch applies, m_ChangedPro keeps its earlier value, 0 by default, so
            // Update stops on its first frame.
            m_ChangedPro = m_NewPro - m_OldPro;
        }
    }

    void SetProgress(float pro)
    {
        // Progress 0..1 is mapped onto fill 0.07..1 so an empty bar still shows a sliver; 0.5
        // becomes 0.535.
        float fill_pro = 0.07f + pro * (1f - 0.07f);
        m_Material.SetFloat("_Fill", Mathf.Clamp01(fill_pro));
    }

    public void OnAnimate()
    {
        if (m_Animating)
            return;
        SetProgress(m_OldPro);
        m_ChangedProCnt = 0;
        m_Animating = true;
        var effect = m_ExpGainText.GetComponent<UINumberEffect>();
        if (effect != null)
        {
            effect.SetNum(m_ExpGain);
            effect.Animate();
        }
    }

    public void ForceFinishAnimate()
    {
        if (m_Animating)
        {
            m_Animating = false;
            m_ExpGainText.GetComponent<UINumberEffect>().ForceFinish();
        }
        else
        {
            // No counter ran, so the gain is written straight into the text.
            m_ExpGainText.text = "+" + m_ExpGain;
        }
        SetProgress(m_NewPro);
    }

    void Update()
    {
        if (m_Animating)
        {
            // The curve returns speed in bar units per second for the distance already covered.
            // Unscaled time keeps the bar moving when timeScale is 0.
            float addProPerSecond = m_SpeedToProgress.Evaluate(m_ChangedProCnt);
            float frameAdd = addProPerSecond*Time.unscaledDeltaTime;
            m_ChangedProCnt += frameAdd;
            float proLeft = m_OldPro + m_ChangedProCnt;
            // The whole part counts levels gained: with m_OldPro 0.8 and 1.45 covered, proLeft
            // 2.25 shows old level + 2 and fills 0.25.
            if (proLeft > 1)
            {
                int levelAdd = Mathf.FloorToInt(proLeft);
                m_LevelText.text = (m_OldLevel + levelAdd).ToString();
                proLeft -= levelAdd;
            }
            SetProgress(proLeft);

            // Reaching the distance snaps the bar to the exact new fraction, which removes the
            // last frame's overshoot.
            if (m_ChangedProCnt >= m_ChangedPro)
            {
                m_Animating = false;
                SetProgress(m_NewPro);
            }
        }
    }

}
