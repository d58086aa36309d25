// Stand-in for DOTween (DG.Tweening): DOTween and DOVirtual factories, easing curves, tween settings and controls.
using System;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        InExpo,
        OutExpo,
        InOutExpo,
        OutBack,
        OutElastic,
        OutBounce
    }

    static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float halfPi = (float)(Math.PI / 2);
            switch (ease)
            {
                case Ease.InSine:
                    return 1f - MathF.Cos(t * halfPi);
                case Ease.OutSine:
                    return MathF.Sin(t * halfPi);
                case Ease.InOutSine:
                    return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InExpo:
                    return t == 0 ? 0 : MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo:
                    return t == 1 ? 1 : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t == 0 || t == 1) return t;
                    if (t < 0.5f) return 0.5f * MathF.Pow(2f, 10f * (2f * t - 1f));
                    return 0.5f * (2f - MathF.Pow(2f, -10f * (2f * t - 1f)));
                case Ease.OutBack:
                    {
                        const float s = 1.70158f;
                        t -= 1f;
                        return t * t * ((s + 1f) * t + s) + 1f;
                    }
                case Ease.OutElastic:
                    {
                        if (t == 0 || t == 1) return t;
                        const float p = 0.3f;
                        const float s = p / 4f;
                        return MathF.Pow(2f, -10f * t) * MathF.Sin((t - s) * (2f * MathF.PI) / p) + 1f;
                    }
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default:
                    return t;
            }
        }
    }

    public static class DOTween
    {
        // Builds a playing tweener from a start-value reader and an eased-position writer.
        internal static Tweener Create(float duration, Action startup, Action<float> apply)
        {
            Tweener t = new Tweener();
            t.duration = duration;
            t.startup = startup;
            t.apply = apply;
            return TweenManager.Add(t);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return Create(duration, () => start = getter(), e => setter((int)Math.Round(start + (endValue - start) * (double)e)));
        }

        public static Tweener To(DOGetter<uint> getter, DOSetter<uint> setter, uint endValue, float duration)
        {
            uint start = 0;
            return Create(duration, () => start = getter(), e => setter((uint)Math.Max(0, Math.Round(start + ((double)endValue - start) * e))));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            // DOTween keeps separate limits for tweeners and sequences; here their sum only
            // pre-sizes the one list, which never shrinks and still grows past it.
            TweenManager.SetCapacity(tweenersCapacity + sequencesCapacity);
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            // Only tweens whose target is this same object match here; DOTween.Kill also matches
            // tweens whose id, set with SetId, equals targetOrId, and this stub has no id to
            // store.
            var found = TweenManager.FindByTarget(targetOrId);
            foreach (Tween t in found) t.DoKill(complete);
            return found.Count;
        }

        public static int KillAll(bool complete = false)
        {
            return TweenManager.KillAll(complete);
        }
    }

    public static class DOVirtual
    {
        // The callback runs when each loop ends (OnStepComplete), so SetLoops repeats it and
        // OnComplete can still be set by the caller.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tweener t = DOTween.Create(delay, null, null);
            t.onStepComplete = callback;
            t.isIndependentUpdate = ignoreTimeScale;
            return t;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.Create(duration, null, e => onVirtualUpdate(from + (to - from) * e));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }
    }

    // Controls; a null or killed tween is ignored.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            t.DoKill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.isPlaying = true;
            return t;
        }
    }
}
