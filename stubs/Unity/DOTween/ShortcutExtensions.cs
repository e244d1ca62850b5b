// Stand-in for DOTween's shortcuts (DG.Tweening extension methods on Transform, RectTransform, CanvasGroup and UI graphics).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3To(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        /// <summary>
        /// snapping is ignored in this stub. In DOTween, true rounds the tweened values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, false);
        }

        /// <summary>
        /// mode is ignored in this stub. DOTween uses RotateMode to choose how the rotation is
        /// interpolated, for example beyond 360 degrees.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Vector3To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, false);
        }

        /// <summary>
        /// vibrato and elasticity are ignored in this stub, whereas DOTween uses them to shape the
        /// punch's back-and-forth oscillation.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Vector3To(target, () => target.localPosition, v => target.localPosition = v, punch, duration, true);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Vector3To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration, true);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Vector3To(target, () => target.localScale, v => target.localScale = v, punch, duration, true);
        }

        /// <summary>
        /// strength, vibrato, randomness and fadeOut are ignored in this stub, and the end value is
        /// fixed at zero. DOTween uses these arguments to produce a random shake of the given
        /// strength.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Vector3To(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration, true);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector2To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return FloatTo(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector2To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Lerp);
        }

        // Moves in a straight line with numJumps arcs of jumpPower on top; ends at endValue.
        public static Tweener DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Vector2To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, t) => Lerp(a, b, t) + new Vector2(0f, jumpPower * (float)Math.Abs(Math.Sin(Math.PI * numJumps * t))));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return FloatTo(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return FloatTo(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Color>(target, () => target.color, c => target.color = c,
                endValue, duration, Color.Lerp, null, false));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return FloatTo(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
        }

        private static Tweener FloatTo(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(target, getter, setter, endValue, duration,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b, false));
        }

        private static Tweener Vector2To(RectTransform target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration,
            Func<Vector2, Vector2, float, Vector2> lerp)
        {
            return DOTween.Add(new ValueTweener<Vector2>(target, getter, setter, endValue, duration, lerp, (a, b) => a + b, false));
        }

        private static Tweener Vector3To(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool endsAtStart)
        {
            return DOTween.Add(new ValueTweener<Vector3>(target, getter, setter, endValue, duration,
                Vector3.Lerp, (a, b) => a + b, endsAtStart));
        }

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
    }
}
