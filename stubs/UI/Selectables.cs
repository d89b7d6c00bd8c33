// Stand-in for Unity UI's input components (UnityEngine.UI): Selectable, Button, Toggle, Slider, ScrollRect.
// A simulated tap (IPointerClickHandler) clicks a Button or flips a Toggle when it is active, enabled and
// interactable (its own flag and every CanvasGroup above it); a simulated drag (IDragHandler) moves a
// ScrollRect's content up and down within its bounds while vertical is set (no elastic overshoot, no inertia).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        /// <summary>Interactable itself and not switched off by a CanvasGroup above it.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn = true;

        /// <summary>Setting a new value raises onValueChanged.</summary>
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0, maxValue = 1;
        float _value;

        /// <summary>Clamped to minValue..maxValue; a change raises onValueChanged.</summary>
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
                if (v == _value) return;
                _value = v; onValueChanged.Invoke(v);
            }
        }
    }

    /// <summary>Scroll view: the content moves inside the viewport (its own rect when no viewport is set).</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content, viewport;
        public bool vertical = true;
        public Vector2 velocity;
        float _dragStartY;

        /// <summary>A drag moves the content by as much as the pointer moved since the drag began.</summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (content != null) _dragStartY = content.anchoredPosition.y - eventData.position.y / transform.lossyScale.y;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !vertical || content == null) return;
            var p = content.anchoredPosition;
            p.y = Mathf.Clamp(_dragStartY + eventData.position.y / transform.lossyScale.y, 0, Mathf.Max(0, Hidden()));
            content.anchoredPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>1 shows the top of the content, 0 its bottom (content anchored at its top).</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float hidden = Hidden();
                return hidden <= 0 ? (content != null && content.anchoredPosition.y > 0.001f ? 0 : 1) : Mathf.Clamp01(1 - content.anchoredPosition.y / hidden);
            }
            set
            {
                if (content == null) return;
                var p = content.anchoredPosition;
                p.y = (1 - value) * Mathf.Max(0, Hidden());
                content.anchoredPosition = p;
                velocity = new Vector2(velocity.x, 0);
            }
        }

        float Hidden()
        {
            if (content == null) return 0;
            var view = viewport != null ? viewport : GetComponent<RectTransform>();
            return content.rect.height - view.rect.height;
        }
    }
}
