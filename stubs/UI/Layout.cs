// Stand-in for Unity UI's layout components and raycaster (UnityEngine.UI): LayoutGroup, VerticalLayoutGroup,
// GridLayoutGroup, LayoutElement, GraphicRaycaster. Layout groups place their active children each frame
// (on the host's tick) and on Canvas.ForceUpdateCanvases; positions are anchoredPosition offsets from the
// parent's centre (the stand-in's RectTransform model), children stacked from the top-left edge.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class LayoutElement : UIBehaviour
    {
        /// <summary>
        /// Unity's LayoutElement also has min and flexible sizes and ignoreLayout, which this stub
        /// lacks.
        /// </summary>
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly HashSet<LayoutGroup> All = new HashSet<LayoutGroup>();
        static bool _hooked;
        public RectOffset padding = new RectOffset();

        protected LayoutGroup() => Register();
        protected virtual void OnEnable() => Register(); // also clones made without the constructor

        void Register()
        {
            if (!_hooked) { _hooked = true; Host.Tick += _ => Canvas.ForceUpdateCanvases(); Host.OnReset += All.Clear; }
            All.Add(this);
        }

        internal static void LayoutAll()
        {
            All.RemoveWhere(g => g == null);
            foreach (var g in new List<LayoutGroup>(All)) if (g.IsActive()) g.SetLayout();
        }

        /// <summary>Places the active children.</summary>
        internal void SetLayout()
        {
            var me = GetComponent<RectTransform>();
            var kids = new List<RectTransform>();
            foreach (Transform c in transform)
                if (c.gameObject.activeSelf && c is RectTransform rt) kids.Add(rt);
            Place(kids, me.rect.width, me.rect.height);
        }

        protected abstract void Place(List<RectTransform> kids, float width, float height);

        protected static Vector2 Size(RectTransform rt)
        {
            var s = rt.sizeDelta;
            foreach (var e in rt.GetComponents<LayoutElement>())
            {
                if (e.preferredWidth >= 0) s.x = e.preferredWidth;
                if (e.preferredHeight >= 0) s.y = e.preferredHeight;
            }
            return s;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override void Place(List<RectTransform> kids, float width, float height)
        {
            float y = height / 2 - padding.top;
            foreach (var k in kids)
            {
                var s = Size(k);
                k.anchoredPosition = new Vector2(-width / 2 + padding.left + s.x / 2, y - s.y / 2);
                y -= s.y + spacing;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;

        protected override void Place(List<RectTransform> kids, float width, float height)
        {
            int cols = Mathf.Max(1, Mathf.FloorToInt((width - padding.left - padding.right + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            for (int i = 0; i < kids.Count; i++)
            {
                int c = i % cols, r = i / cols;
                kids[i].sizeDelta = cellSize;
                kids[i].anchoredPosition = new Vector2(-width / 2 + padding.left + c * (cellSize.x + spacing.x) + cellSize.x / 2,
                    height / 2 - padding.top - r * (cellSize.y + spacing.y) - cellSize.y / 2);
            }
        }
    }

    /// <summary>Finds the raycast-target graphics of its canvas under a screen point, topmost first.</summary>
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (!enabled) return;
            var canvas = GetComponent<Canvas>();
            var cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : (canvas.worldCamera != null ? canvas.worldCamera : Camera.main);
            var hits = new List<Graphic>();
            foreach (var g in GetComponentsInChildren<Graphic>())
                if (g.raycastTarget && g.IsActive() && Contains(g.rectTransform, eventData.position, cam) && !Blocked(g.transform)) hits.Add(g);
            for (int i = hits.Count - 1; i >= 0; i--)
                resultAppendList.Add(new RaycastResult { gameObject = hits[i].gameObject });
        }

        /// <summary>
        /// The rect is treated as unrotated and mapped as an orthographic camera would map it,
        /// while Unity tests the point through the camera's full projection and the rect's
        /// rotation.
        /// </summary>
        static bool Contains(RectTransform rt, Vector2 p, Camera cam)
        {
            Vector3 c = rt.position, s = rt.lossyScale;
            if (cam != null)
            {
                float ppu = Screen.height / (2 * cam.orthographicSize);
                Vector3 o = cam.transform.position;
                c = new Vector3((c.x - o.x) * ppu + Screen.width / 2f, (c.y - o.y) * ppu + Screen.height / 2f, 0);
                s = new Vector3(s.x * ppu, s.y * ppu, s.z);
            }
            var r = rt.rect;
            return p.x >= c.x + r.xMin * s.x && p.x <= c.x + r.xMax * s.x && p.y >= c.y + r.yMin * s.y && p.y <= c.y + r.yMax * s.y;
        }

        static bool Blocked(Transform t)
        {
            for (; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.blocksRaycasts) return true;
                    if (g.ignoreParentGroups) return false;
                }
            return false;
        }
    }
}
