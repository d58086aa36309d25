// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Unity components and DOTweenAnimation.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Tweens a value read by getter towards endValue; the start value is read when the tween starts.
        static Tweener ToValue<T>(object target, float duration, System.Func<T> getter, System.Action<T> setter, T endValue, System.Func<T, T, float, T> lerp)
        {
            T start = default(T);
            Tweener t = DOTween.Create(duration, () => start = getter(), e => setter(lerp(start, endValue, e)));
            t.target = target;
            return t;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return ToValue(target, duration, () => target.localScale, x => target.localScale = x, endValue, Vector3.LerpUnclamped);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return ToValue(target, duration, () => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            }, endValue, Mathf.LerpUnclamped);
        }

        /// <summary>
        /// snapping is ignored in this stub, as in DOMoveX, DOLocalMove, DOLocalMoveY and
        /// DOAnchorPos; DOTween would round the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return ToValue(target, duration, () => target.position, x => target.position = x, endValue, Vector3.LerpUnclamped);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return ToValue(target, duration, () => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = x;
                target.position = p;
            }, endValue, Mathf.LerpUnclamped);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return ToValue(target, duration, () => target.localPosition, x => target.localPosition = x, endValue, Vector3.LerpUnclamped);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return ToValue(target, duration, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, Mathf.LerpUnclamped);
        }

        // RotateMode.Fast: the shortest way from the current local rotation to the one of endValue.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return ToValue(target, duration, () => target.localRotation, x => target.localRotation = x, Quaternion.Euler(endValue), (a, b, e) => e == 1f ? b : Quaternion.SlerpUnclamped(a, b, e));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = Vector3.one;
            // Unlike DOTween, which steps between computed punch points, this stub adds punch
            // times a sine with vibrato half-waves, negative halves scaled by elasticity, the
            // whole fading linearly; with vibrato 10 at e 0.05 the sine is sin(pi/2) = 1, times
            // 0.95 gives start plus 0.95 punch, and at e 1 the scale is back to start.
            Tweener t = DOTween.Create(duration, () => start = target.localScale, e =>
            {
                float s = System.MathF.Sin(System.MathF.PI * vibrato * e);
                if (s < 0) s *= elasticity;
                s *= 1f - e;
                target.localScale = new Vector3(start.x + punch.x * s, start.y + punch.y * s, start.z + punch.z * s);
            });
            t.target = target;
            t.ease = Ease.Linear;
            return t;
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ToValue(target, duration, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, Vector2.LerpUnclamped);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return ToValue(target, duration, () => target.color, x => target.color = x, endValue, Color.LerpUnclamped);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return ToValue(target, duration, () => target.fieldOfView, x => target.fieldOfView = x, endValue, Mathf.LerpUnclamped);
        }

        // Jumps between random points around the start local position (the angle turns about half
        // a circle, give or take randomness degrees, each time), vibrato points a second, back to
        // the start at the end; with fadeOut the strength falls to zero.
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform tr = target.transform;
            Vector3 start = Vector3.zero;
            int count = System.Math.Max(2, (int)(vibrato * duration));
            Vector3[] points = new Vector3[count + 1];
            Tweener t = DOTween.Create(duration, () =>
            {
                start = tr.localPosition;
                float angle = Random.Range(0f, 360f);
                for (int i = 1; i < count; i++)
                {
                    float amplitude = fadeOut ? strength * (count - i) / count : strength;
                    float rad = angle * (System.MathF.PI / 180f);
                    points[i] = new Vector3(System.MathF.Cos(rad) * amplitude, System.MathF.Sin(rad) * amplitude, 0);
                    angle += 180f + Random.Range(-randomness, randomness);
                }
            }, e =>
            {
                float p = e * count;
                int i = System.Math.Min((int)p, count - 1);
                Vector3 offset = Vector3.LerpUnclamped(points[i], points[i + 1], p - i);
                tr.localPosition = new Vector3(start.x + offset.x, start.y + offset.y, start.z + offset.z);
            });
            t.target = target;
            t.ease = Ease.Linear;
            return t;
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ToValue(target, duration, () => target.alpha, x => target.alpha = x, endValue, Mathf.LerpUnclamped);
        }

        // Kills the tweens started on this component (by the shortcuts above); complete first if asked.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    // An animation set up in the editor; what it animates is not in the code, so calls to it do nothing here.
    public class DOTweenAnimation : MonoBehaviour
    {
        public void DOComplete() { }

        public void DORestart() { }
    }
}
