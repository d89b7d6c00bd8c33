// Stand-in for DOTween's shortcut extensions (DG.Tweening.ShortcutExtensions and its UI/sprite modules):
// the DOxxx calls the game makes on Transform, RectTransform, Camera, Graphic, CanvasGroup and SpriteRenderer.
// Each tween's target is the component it was called on, so DOKill on that component kills it.
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static TweenerCore<T, T, NoOptions> M<T>(object target, DOGetter<T> g, DOSetter<T> s, T end, float d) => DOTween.Make<T, NoOptions>(g, s, end, d, target);
        static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> g, DOSetter<float> s, float end, float d) => DOTween.Make<float, FloatOptions>(g, s, end, d, target);

        // Transform
        public static TweenerCore<Vector3, Vector3, NoOptions> DOScale(this Transform t, Vector3 endValue, float duration) => M(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static TweenerCore<Vector3, Vector3, NoOptions> DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static TweenerCore<float, float, FloatOptions> DOScaleY(this Transform t, float endValue, float duration)
            => F(t, () => t.localScale.y, v => { var s = t.localScale; s.y = v; t.localScale = s; }, endValue, duration);
        public static TweenerCore<Vector3, Vector3, NoOptions> DOMove(this Transform t, Vector3 endValue, float duration) => M(t, () => t.position, v => t.position = v, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOMoveX(this Transform t, float endValue, float duration)
            => F(t, () => t.position.x, v => { var p = t.position; p.x = v; t.position = p; }, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOMoveY(this Transform t, float endValue, float duration)
            => F(t, () => t.position.y, v => { var p = t.position; p.y = v; t.position = p; }, endValue, duration);
        public static TweenerCore<Vector3, Vector3, NoOptions> DOLocalMove(this Transform t, Vector3 endValue, float duration) => M(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform t, float endValue, float duration)
            => F(t, () => t.localPosition.y, v => { var p = t.localPosition; p.y = v; t.localPosition = p; }, endValue, duration);
        /// <summary>
        /// The randomness argument is ignored by both shake shortcuts in this stub. Each offset is
        /// drawn uniformly per axis within strength. DOTween uses randomness, in degrees, to vary
        /// the direction of each shake.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => new ShakeTween { target = t, duration = duration, get = () => t.localPosition, set = v => t.localPosition = v, strength = strength, vibrato = vibrato, snapping = snapping, fadeOut = fadeOut, ease = Ease.Linear };

        // RectTransform
        public static TweenerCore<Vector2, Vector2, NoOptions> DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) => M(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform t, float endValue, float duration)
            => F(t, () => t.anchoredPosition.x, v => { var p = t.anchoredPosition; p.x = v; t.anchoredPosition = p; }, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform t, float endValue, float duration)
            => F(t, () => t.anchoredPosition.y, v => { var p = t.anchoredPosition; p.y = v; t.anchoredPosition = p; }, endValue, duration);

        // Camera: shakes its position in x and y
        public static Tweener DOShakePosition(this Camera c, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var t = c.transform;
            return new ShakeTween { target = c, duration = duration, get = () => t.position, set = v => t.position = v, strength = new Vector3(strength, strength, 0), vibrato = vibrato, fadeOut = fadeOut, ease = Ease.Linear };
        }

        // Colours and alpha
        public static TweenerCore<Color, Color, NoOptions> DOFade(this Graphic g, float endValue, float duration) => Alpha(g, () => g.color, c => g.color = c, endValue, duration);
        public static TweenerCore<Color, Color, NoOptions> DOFade(this SpriteRenderer r, float endValue, float duration) => Alpha(r, () => r.color, c => r.color = c, endValue, duration);
        public static TweenerCore<Color, Color, NoOptions> DOColor(this SpriteRenderer r, Color endValue, float duration) => M(r, () => r.color, c => r.color = c, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup g, float endValue, float duration) => F(g, () => g.alpha, v => g.alpha = v, endValue, duration);
        static TweenerCore<Color, Color, NoOptions> Alpha(object target, DOGetter<Color> g, DOSetter<Color> s, float end, float d)
        { var t = DOTween.ToAlpha(g, s, end, d); t.target = target; return t; }

        /// <summary>Kills the tweens of this component (completing them first if asked); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
