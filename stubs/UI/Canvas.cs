// Stand-in for Unity's UI canvas types in UnityEngine: Canvas, CanvasGroup, CanvasRenderer, RenderMode.
// Nothing is drawn; they hold the values the game reads and writes.
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;

        /// <summary>Brings every layout up to date (the stand-in's layout groups place their children).</summary>
        public static void ForceUpdateCanvases()
        {
            LayoutGroup.LayoutAll();
        }
    }

    /// <summary>Alpha and input switches for a UI subtree.</summary>
    public class CanvasGroup : Behaviour
    {
        float _alpha = 1;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    /// <summary>Holds the alpha a Graphic's CrossFadeAlpha animates.</summary>
    public class CanvasRenderer : Component
    {
        float _alpha = 1;
        public float GetAlpha() => _alpha;
        public void SetAlpha(float alpha) => _alpha = alpha;
    }
}
