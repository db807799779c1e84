// Stand-in for the DOTween tweening library (namespace DG.Tweening): the extension methods the game's
// scripts call to start tweens and set them up.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, rel =>
            {
                Vector3 from = target.localScale, to = rel ? from + endValue : endValue;
                return f => target.localScale = from + (to - from) * f;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, rel =>
            {
                Vector3 from = target.localPosition, to = rel ? from + endValue : endValue;
                return f => target.localPosition = from + (to - from) * f;
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, rel =>
            {
                Vector2 from = target.anchoredPosition, to = rel ? from + endValue : endValue;
                return f => target.anchoredPosition = from + (to - from) * f;
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new Tweener(target, duration, rel =>
            {
                // SetRelative is ignored here and the end colour is always absolute, unlike
                // DOTween, where a relative colour tween adds endValue to the start colour.
                Color from = target.color, to = endValue;
                return f => target.color = Color.Lerp(from, to, f);
            });
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { TweenDriver.Play(t); return t; }
    }
}
