// Stand-in for DOTween Pro's DOTweenAnimation component (DG.Tweening): an animation set up on an object
// (type, duration, delay, ease, loops, end value) that plays on enable when autoPlay is set, or when DOPlay is called,
// and raises its onStart/onPlay/onComplete events. The values a scene would set are set by the start program.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum DOTweenAnimationType { None, Move, LocalMove, Scale, Fade, Color }

    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public float duration = 1, delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public bool isFrom, isRelative, autoPlay = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1, 1, 1, 1);
        public UnityEvent onStart = new UnityEvent(), onPlay = new UnityEvent(), onComplete = new UnityEvent();
        Tween _tween;

        void OnEnable() { if (autoPlay && _tween == null) DOPlay(); }

        /// <summary>Plays the animation; builds it first when it has not run yet or has ended.</summary>
        public void DOPlay()
        {
            if (_tween != null && !_tween.killed) { _tween.Play(); return; }
            _tween = Create();
            _tween.target = this;
            _tween.SetEase(easeType).SetLoops(loops, loopType).SetDelay(delay).OnComplete(() => onComplete.Invoke());
            onStart.Invoke(); onPlay.Invoke();
        }

        Tween Create()
        {
            var t = transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: return Rel(t.DOMove(endValueV3, duration));
                case DOTweenAnimationType.LocalMove: return Rel(t.DOLocalMove(endValueV3, duration));
                case DOTweenAnimationType.Scale: return Rel(t.DOScale(endValueV3, duration));
                case DOTweenAnimationType.Fade:
                    var cg = GetComponents<CanvasGroup>();
                    if (cg.Length > 0) return Rel(cg[0].DOFade(endValueFloat, duration));
                    var sr = GetComponents<SpriteRenderer>();
                    if (sr.Length > 0) return Rel(sr[0].DOFade(endValueFloat, duration));
                    return Rel(GetComponent<Graphic>().DOFade(endValueFloat, duration));
                case DOTweenAnimationType.Color:
                    var r = GetComponents<SpriteRenderer>();
                    if (r.Length > 0) return Rel(r[0].DOColor(endValueColor, duration));
                    var g = GetComponent<Graphic>();
                    return Rel(DOTween.Make<Color, Plugins.Options.NoOptions>(() => g.color, c => g.color = c, endValueColor, duration));
                default: return new CallbackTween { duration = duration };
            }
        }

        Tween Rel<T, O>(Core.TweenerCore<T, T, O> t) where O : struct
        {
            var e = t.endValue;
            if (isFrom) t.From(isRelative);
            else if (isRelative) t.endFromStart = s => Core.Ops<T>.Add(s, e);
            return t;
        }
    }
}
