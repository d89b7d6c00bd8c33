// Stand-in for Unity UI's base and graphic components: UIBehaviour (UnityEngine.EventSystems), Graphic,
// MaskableGraphic, Image, RawImage, Text, Shadow, Outline (UnityEngine.UI). Nothing is drawn; they hold
// what the game sets (colour, sprite, texture, fill, text) and keep the sizes Unity would compute.
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public bool raycastTarget = true;
        public RectTransform rectTransform => GetComponent<RectTransform>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        /// <summary>Fades the renderer's alpha (not the colour) to `alpha` over `duration` seconds.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var cr = canvasRenderer;
            DOTween.Kill(cr);
            if (duration <= 0) { cr.SetAlpha(alpha); return; }
            DOTween.Make<float, FloatOptions>(cr.GetAlpha, cr.SetAlpha, alpha, duration, cr).SetEase(Ease.Linear);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        float _fill = 1;
        public float fillAmount { get => _fill; set => _fill = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);

        /// <summary>Sizes the rect to the shown part of the texture in pixels.</summary>
        public void SetNativeSize()
        {
            if (texture == null) return;
            rectTransform.sizeDelta = new Vector2(Mathf.Round(texture.width * uvRect.width), Mathf.Round(texture.height * uvRect.height));
        }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    /// <summary>Drop-shadow / outline effects: nothing is drawn, the components only mark the styling (the game removes them).</summary>
    public class Shadow : BaseMeshEffect { }

    public class Outline : Shadow { }
}
