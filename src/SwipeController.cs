/*
 * Runs an on-screen steering control: while the pointer is held, Update calls UpdateInput, which
 * measures the pointer against an anchor point, hands the offset's direction to PlayerController
 * and redraws the swiper base, its handle and a direction arrow. The active Params entry is chosen
 * by GameSettings.SwiperType, and UpdateSetting reapplies it whenever the swiper type or hand
 * setting changes. m_State is None between presses; the first processed frame of a press places
 * the anchor, later frames either clamp the offset or drag the anchor, and release returns the
 * state to None.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SwipeController : UIPointerBehaviour
{
    /// <summary>
    /// Tuning for one swiper type; radii are fractions of the larger screen side, so 0.1 on a
    /// 1920x1080 screen means 192 px.
    /// </summary>
    [System.Serializable]
    public class Params
    {
        /// <summary>
        /// True keeps the anchor fixed and clamps the offset; false drags the anchor once the
        /// pointer passes the radius limit.
        /// </summary>
        public bool m_FixPosition;
        public float m_RadiusLimit = 0.1f;
        public float m_InitRadius = 0.05f;
        public bool m_ShowArrow;
        public float m_ArrowSensitivity = 0.07f;
        public float m_ArrowMinFactor = 1;
        public float m_TweenSwiperDuration = 0.3f;
        public float m_TweenArrowDuration = 0.1f;
        /// <summary>
        /// Rest position of the swiper in the panel; its x is mirrored from the right edge when
        /// GameSettings.HandStatus is set.
        /// </summary>
        public Vector2 m_DefaultSwiperOffset;
        public bool m_HideSwiperOnUp = true;
        public bool m_ShowSwiper = true;
    }

    public GameObject m_Container;
    public RectTransform m_Arrow;
    public RectTransform m_Swiper;
    public RectTransform m_SwiperHandle;
    public int m_CurrentConfigIndex;
    public List<Params> m_Configs;

    private RectTransform rectTransform;
    private State m_State;
    /// <summary>
    /// Anchor in screen pixels that the pointer offset is measured from.
    /// </summary>
    private Vector2 m_LastStayPos;
    /// <summary>
    /// Panel rect refreshed on each UpdateInput; UpdateArrow and UpdateSwiper scale onto its size.
    /// </summary>
    private Rect m_Rect;
    private CanvasGroup m_SwiperAlpha;
    private Animator m_ArrowAnimator;
    /// <summary>
    /// Rest position computed by UpdateSetting and applied by ResetSwiperAnchor.
    /// </summary>
    private Vector2 m_SwiperOffset;

    private enum State
    {
        None,
        Moving,
    }

    private void Awake()
    {
        m_ArrowAnimator = m_Arrow.GetComponent<Animator>();
        m_SwiperAlpha = m_Swiper.GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    private void Start()
    {
        // UpdateSetting then picks the config from the settings and puts the swiper at its rest
        // offset.
        ResetState();
        UpdateSetting();
        if (GameSettings.Inst != null)
        {
            GameSettings.Inst.OnSwiperChanged += UpdateSetting;
            GameSettings.Inst.OnHandStatusChanged += UpdateSetting;
        }
    }

    /// <summary>
    /// Unsubscribes so the settings object no longer calls into this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        if (GameSettings.Inst != null)
        {
            GameSettings.Inst.OnSwiperChanged -= UpdateSetting;
            GameSettings.Inst.OnHandStatusChanged -= UpdateSetting;
        }
    }

    private void UpdateInput()
    {
        Params config = m_Configs[m_CurrentConfigIndex];

        Vector2 pos = PointerPosition;
        Vector2 delta = Vector2.zero;
        // Larger screen side in pixels; every radius in Params is scaled by it.
        int size = Mathf.Max(Screen.width, Screen.height);
        m_Rect = rectTransform.rect;

        switch (m_State)
        {
            case State.None:
                m_State = State.Moving;
                {
                    // First frame of a press: the anchor is placed InitRadius behind the pointer
                    // along the current heading, so the initial offset keeps the player's
                    // direction. Heading (1,0), pointer (500,300), radius 96 px: anchor (404,300),
                    // delta (96,0).
                    Vector2 targetDirection = PlayerController.Inst.GetTargetDirection();
                    float targetDirectionAngle = Mathf.Atan2(targetDirection.y, targetDirection.x);
                    m_LastStayPos.x = pos.x - config.m_InitRadius * size * Mathf.Cos(targetDirectionAngle);
                    m_LastStayPos.y = pos.y - config.m_InitRadius * size * Mathf.Sin(targetDirectionAngle);
                    delta = pos - m_LastStayPos;
                }
                break;

            case State.Moving:
                {
                    float radiusLimit = config.m_RadiusLimit * size;
                    delta = pos - m_LastStayPos;
                    // Fixed mode: the anchor never moves and an offset longer than the limit is
                    // shortened to the limit along the same angle.
                    if (config.m_FixPosition)
                    {
                        if (delta.magnitude > radiusLimit)
                        {
                            float pointAngle = Mathf.Atan2(delta.y, delta.x);
                            delta.x = radiusLimit * Mathf.Cos(pointAngle);
                            delta.y = radiusLimit * Mathf.Sin(pointAngle);
                        }
                    }
                    else
                    {
                        // Floating mode: the anchor is pulled so it stays exactly radiusLimit
                        // behind the pointer. Anchor (404,300), pointer (700,300), limit 192:
                        // delta 296 exceeds it, so the anchor becomes (508,300) and delta (192,0).
                        if (delta.magnitude > radiusLimit)
                        {
                            float angle = Mathf.Atan2(delta.y, delta.x);
                            m_LastStayPos.x = pos.x - radiusLimit * Mathf.Cos(angle);
                            m_LastStayPos.y = pos.y - radiusLimit * Mathf.Sin(angle);
                            delta = pos - m_LastStayPos;
                        }
                    }
                }
                break;
        }

        // Vector2.normalized yields zero for a near-zero offset, so a pointer resting on the
        // anchor sets a zero direction.
        PlayerController.Inst.SetTargetDirection(delta.normalized);

        // Drawing runs before the release handling below, so the release frame still shows the
        // final offset.
        UpdateArrow(delta, PointerUp);
        UpdateSwiper(m_LastStayPos, delta);

        // On press, a swiper that hides on release is shown again fully opaque, and its running
        // fade is stopped so it cannot deactivate the swiper midway.
        if (PointerDown && config.m_HideSwiperOnUp)
        {
            m_Swiper.gameObject.SetActive(true);
            m_SwiperAlpha.DOKill(false);
            m_SwiperAlpha.alpha = 1;
        }

        // On release the swiper fades out and is deactivated when the fade completes; returning to
        // None makes the next press place a new anchor.
        if (PointerUp)
        {
            if (config.m_HideSwiperOnUp)
            {
                m_SwiperAlpha.DOFade(0, config.m_TweenSwiperDuration).OnComplete(() => { m_Swiper.gameObject.SetActive(false); });
            }
            ResetState();
        }
    }

    private void Update()
    {
        // Does nothing while the settings point past the end of the config list.
        if (m_Configs.Count <= m_CurrentConfigIndex)
        {
            return;
        }

        Input.multiTouchEnabled = true;

        // With no controllable player or in witness mode the controls are hidden; when they
        // reappear, state, swiper position and arrow are reset first.
        if (PlayerController.Inst == null || GameRuntimeMP.WitnessMode)
        {
            if (m_Container.activeSelf)
            {
                m_Container.SetActive(false);
            }
        }
        else
        {
            if (!m_Container.activeSelf)
            {
                ResetState();
                ResetSwiperAnchor();
                m_Arrow.gameObject.SetActive(false);
                m_Container.SetActive(true);
            }

            // Input is processed only on frames with the pointer held or just released.
            if (PointerPressing || PointerUp)
            {
                UpdateInput();
            }
        }
    }

    private void UpdateArrow(Vector2 delta, bool buttonUp)
    {
        Params config = m_Configs[m_CurrentConfigIndex];
        if (config.m_ShowArrow)
        {
            if (!m_Arrow.gameObject.activeSelf)
            {
                m_Arrow.gameObject.SetActive(true);
            }
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);
            // The offset is taken relative to the screen size, scaled to the panel size and by
            // ArrowSensitivity, then passed through ClampMagnitudeMin with ArrowMinFactor times
            // the head radius fraction times 100.
            Vector2 normalized = delta.Div(screenSize);
            Vector2 arrowNormalized = m_Rect.size.Mul(normalized) * config.m_ArrowSensitivity;
            arrowNormalized = arrowNormalized.ClampMagnitudeMin(config.m_ArrowMinFactor * HeadNormalizedRadiusInView() * 100);
            // On the press frame, or with no tween time, the arrow jumps straight to its target.
            if (PointerDown || config.m_TweenArrowDuration <= 0)
            {
                m_Arrow.anchoredPosition = m_Rect.size * 0.5f + arrowNormalized;
            }
            else
            {
                // Otherwise it covers min(2·dt/duration, 1) of the remaining gap each frame: with
                // duration 0.1 and dt 0.016 that is 0.32 of the gap.
                Vector2 position = m_Rect.size * 0.5f + arrowNormalized;
                Vector2 translate = position - m_Arrow.anchoredPosition;
                m_Arrow.anchoredPosition += translate * Mathf.Min(2 * Time.deltaTime / config.m_TweenArrowDuration, 1);
            }
            // Turns the arrow to point from the panel centre toward its current position.
            m_Arrow.localRotation = Quaternion.FromToRotation(Vector3.right, (m_Arrow.anchoredPosition - m_Rect.size * 0.5f).normalized);
            if (buttonUp)
            {
                m_ArrowAnimator.SetTrigger("Up");
            }
        }
        else if (m_Arrow.gameObject.activeSelf)
        {
            m_Arrow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// pos is the anchor in screen pixels; the base is placed at the anchor scaled onto the panel,
    /// and the handle's position is set from the offset scaled the same way.
    /// </summary>
    private void UpdateSwiper(Vector2 pos, Vector2 delta)
    {
        Params config = m_Configs[m_CurrentConfigIndex];
        if (config.m_ShowSwiper)
        {
            if (!m_Swiper.gameObject.activeSelf)
            {
                m_Swiper.gameObject.SetActive(true);
            }
            Vector2 screenSize = new Vector2(Screen.width, Screen.height);
            Vector2 normalizedPos = pos.Div(screenSize);
            Vector2 normalizedDelta = delta.Div(screenSize);
            m_Swiper.anchoredPosition = m_Rect.size.Mul(normalizedPos);

            m_SwiperHandle.anchoredPosition = m_Rect.size.Mul(normalizedDelta);
        }
        else if (m_Swiper.gameObject.activeSelf)
        {
            m_Swiper.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Half the player body width as a fraction of the orthographic view width; 0 without a player
    /// or main camera. Orthographic size 10 and aspect 16/9 give a view about 35.6 wide, so body
    /// width 2 yields about 0.028.
    /// </summary>
    private float HeadNormalizedRadiusInView()
    {
        if (PlayerController.Inst != null && Camera.main != null)
        {
            float viewWidth = Camera.main.aspect * Camera.main.orthographicSize * 2;
            return PlayerController.Inst.SlitherBody.Width / 2 / viewWidth;
        }
        return 0;
    }

    private void ResetState()
    {
        if (m_Configs.Count <= m_CurrentConfigIndex)
        {
            return;
        }

        Params config = m_Configs[m_CurrentConfigIndex];

        m_State = State.None;

        // A swiper that stays visible after release is snapped back to its rest position.
        if (!config.m_HideSwiperOnUp)
        {
            ResetSwiperAnchor();
        }
    }

    private void UpdateSetting()
    {
        if (GameSettings.Inst == null)
        {
            return;
        }

        // Settings changes outside play mode are ignored.
        if (!Application.isPlaying)
        {
            return;
        }

        // The swiper type's numeric value is the index into m_Configs.
        m_CurrentConfigIndex = (int)GameSettings.Inst.SwiperType;

        if (m_Configs.Count <= m_CurrentConfigIndex)
        {
            return;
        }

        Params config = m_Configs[m_CurrentConfigIndex];

        // For the other hand the x offset is measured from the right edge: panel width 1000 and
        // default x 150 give 850.
        if (GameSettings.Inst != null && GameSettings.Inst.HandStatus)
        {
            m_SwiperOffset = new Vector2(rectTransform.rect.width - config.m_DefaultSwiperOffset.x, config.m_DefaultSwiperOffset.y);
        }
        else
        {
            m_SwiperOffset = config.m_DefaultSwiperOffset;
        }

        // Any press in progress restarts from None under the new config.
        m_State = State.None;
        ResetSwiperAnchor();
    }

    private void ResetSwiperAnchor()
    {
        if (GameSettings.Inst == null)
        {
            return;
        }

        // Reads the index from the settings again, so it matches them even when called before
        // UpdateSetting.
        m_CurrentConfigIndex = (int)GameSettings.Inst.SwiperType;

        if (m_Configs.Count <= m_CurrentConfigIndex)
        {
            return;
        }

        Params config = m_Configs[m_CurrentConfigIndex];

        // Restores the rest layout: active only if the config shows the swiper, handle at zero,
        // base at the rest offset, fully opaque.
        m_Swiper.gameObject.SetActive(config.m_ShowSwiper);
        m_SwiperHandle.anchoredPosition = Vector2.zero;
        m_Swiper.anchoredPosition = m_SwiperOffset;
        m_SwiperAlpha.alpha = 1;
    }
}
