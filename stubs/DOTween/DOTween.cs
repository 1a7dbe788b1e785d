// Stand-in for the outside tween library DG.Tweening (DOTween and its UI module): tweens, sequences and the DO* shortcuts, run on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Unset is the library's default curve (out-quad).
    public enum Ease { Unset, InBack }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { FastBeyond360 }

    public abstract class Tween
    {
        internal Object m_Target;
        internal float m_Duration, m_Delay, m_Time;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease;
        internal TweenCallback m_OnComplete;
        internal bool m_Active = true, m_Completed;

        internal virtual bool Dead { get { return !ReferenceEquals(m_Target, null) && m_Target == null; } }
        internal float FullDuration { get { return m_Loops < 0 ? float.PositiveInfinity : m_Delay + m_Duration * m_Loops; } }
        internal abstract void Render(float pos);

        // Puts the tween at 'time' since it began (delay included); fires OnComplete on first reaching the end.
        internal bool Goto(float time)
        {
            if (time < m_Delay) return false;
            time -= m_Delay;
            bool end = m_Loops >= 0 && time >= m_Duration * m_Loops;
            int loop = end ? m_Loops - 1 : m_Duration > 0 ? (int)(time / m_Duration) : 0;
            float pos = end ? m_Duration : time - loop * m_Duration;
            Render(m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? m_Duration - pos : pos);
            if (end && !m_Completed) { m_Completed = true; if (m_OnComplete != null) m_OnComplete(); }
            return end;
        }

        // Jumps to the end, fires OnComplete and dies; infinite loops cannot complete.
        internal void Complete()
        {
            if (!m_Active || m_Loops < 0) return;
            Goto(FullDuration);
            m_Active = false;
        }

        public void Kill(bool complete = false) { if (complete) Complete(); m_Active = false; }

        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.InBack) return t * t * (2.70158f * t - 1.70158f);
            return -t * (t - 2f);
        }
    }

    public abstract class Tweener : Tween { }

    // Interpolates a value from what it is when the tween starts (after its delay) to the end value.
    sealed class Tweener<T> : Tweener
    {
        readonly Func<T> m_Get;
        readonly Action<T> m_Set;
        readonly Func<T, T, float, T> m_Lerp;
        readonly T m_End;
        T m_Start;
        bool m_Started;

        internal Tweener(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            m_Target = target; m_Get = get; m_Set = set; m_End = end; m_Duration = duration; m_Lerp = lerp;
        }

        internal override void Render(float pos)
        {
            if (!m_Started) { m_Started = true; m_Start = m_Get(); }
            float e = pos >= m_Duration ? 1f : Evaluate(m_Ease, Mathf.Clamp01(pos / m_Duration));
            m_Set(e == 1f ? m_End : m_Lerp(m_Start, m_End, e));
        }
    }

    // Appended tweens run one after another; the sequence drives them instead of the frame loop.
    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> m_Items = new List<KeyValuePair<float, Tween>>();

        internal override bool Dead { get { return m_Items.Exists(i => i.Value.Dead); } }
        internal override void Render(float pos)
        {
            foreach (KeyValuePair<float, Tween> i in m_Items)
                if (pos >= i.Key) i.Value.Goto(pos >= m_Duration ? float.MaxValue : pos - i.Key);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T t) where T : Tween
        {
            if (!s_Hooked) { s_Hooked = true; Engine.OnFrame += Update; }
            s_Tweens.Add(t);
            return t;
        }
        internal static void Remove(Tween t) { s_Tweens.Remove(t); }

        internal static void Kill(Object target, bool complete, bool onlyComplete)
        {
            foreach (Tween t in s_Tweens.ToArray())
                if (t.m_Active && ReferenceEquals(t.m_Target, target))
                {
                    if (onlyComplete) t.Complete(); else t.Kill(complete);
                }
        }

        static Color Add(Color a, Color b, float k) { return new Color(a.r + b.r * k, a.g + b.g * k, a.b + b.b * k, a.a + b.a * k); }

        internal static Tweener To(Object o, Func<float> g, Action<float> s, float end, float d) { return Add(new Tweener<float>(o, g, s, end, d, (a, b, t) => a + (b - a) * t)); }
        internal static Tweener To(Object o, Func<Vector2> g, Action<Vector2> s, Vector2 end, float d) { return Add(new Tweener<Vector2>(o, g, s, end, d, (a, b, t) => a + (b - a) * t)); }
        internal static Tweener To(Object o, Func<Vector3> g, Action<Vector3> s, Vector3 end, float d) { return Add(new Tweener<Vector3>(o, g, s, end, d, (a, b, t) => a + (b - a) * t)); }
        internal static Tweener To(Object o, Func<Color> g, Action<Color> s, Color end, float d) { return Add(new Tweener<Color>(o, g, s, end, d, (a, b, t) => Add(a, Add(b, a, -1f), t))); }

        // Tweens an offset from clear to (end - color now) and adds each step's change to the color, so blendable tweens stack.
        internal static Tweener Blend(Graphic g, Color end, float d)
        {
            Color cur = Color.clear;
            return To(g, () => cur, x => { g.color = Add(g.color, Add(x, cur, -1f), 1f); cur = x; }, Add(end, g.color, -1f), d);
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.m_Active) continue;
                if (t.Dead) { t.m_Active = false; continue; }
                try { if (t.Goto(t.m_Time += dt)) t.m_Active = false; }
                catch (Exception e) { t.m_Active = false; Debug.LogException(e); }
            }
            s_Tweens.RemoveAll(t => !t.m_Active);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.m_Loops = loops; t.m_LoopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.Remove(t);
            s.m_Items.Add(new KeyValuePair<float, Tween>(s.m_Duration, t));
            s.m_Duration += t.FullDuration;
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Tweens play from creation and nothing pauses them.
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this AudioSource a, float end, float d) { return DOTween.To(a, () => a.volume, v => a.volume = v, end, d); }
        public static Tweener DOFade(this SpriteRenderer r, float end, float d) { return DOTween.To(r, () => r.color.a, v => { Color c = r.color; c.a = v; r.color = c; }, end, d); }
        public static Tweener DOOrthoSize(this Camera c, float end, float d) { return DOTween.To(c, () => c.orthographicSize, v => c.orthographicSize = v, end, d); }
        public static Tweener DOScale(this Transform t, Vector3 end, float d) { return DOTween.To(t, () => t.localScale, v => t.localScale = v, end, d); }
        public static Tweener DOScale(this Transform t, float end, float d) { return t.DOScale(new Vector3(end, end, end), d); }
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float d) { return DOTween.To(t, () => t.localPosition, v => t.localPosition = v, end, d); }
        // FastBeyond360: the euler angles go straight from the present ones to the end ones, whole turns included.
        public static Tweener DORotate(this Transform t, Vector3 end, float d, RotateMode mode) { return DOTween.To(t, () => t.eulerAngles, v => t.rotation = Quaternion.Euler(v), end, d); }
        public static void DOKill(this Component c, bool complete = false) { DOTween.Kill(c, complete, false); }
        public static void DOComplete(this Component c, bool withCallbacks = false) { DOTween.Kill(c, true, true); }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup g, float end, float d) { return DOTween.To(g, () => g.alpha, v => g.alpha = v, end, d); }
        public static Tweener DOFade(this Graphic g, float end, float d) { return DOTween.To(g, () => g.color.a, v => { Color c = g.color; c.a = v; g.color = c; }, end, d); }
        public static Tweener DOColor(this Graphic g, Color end, float d) { return DOTween.To(g, () => g.color, v => g.color = v, end, d); }
        public static Tweener DOBlendableColor(this Graphic g, Color end, float d) { return DOTween.Blend(g, end, d); }
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float d) { return DOTween.To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, d); }
        public static Tweener DOAnchorPosX(this RectTransform t, float end, float d) { return DOTween.To(t, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), end, d); }
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float d) { return DOTween.To(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), end, d); }
    }
}
