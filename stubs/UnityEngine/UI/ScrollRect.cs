// Stand-in of the Unity engine's UI: ScrollRect and Scrollbar. Positions move the content rect; there is no drag inertia. Plain replacement so the game's code runs here.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Scrollbar verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        RectTransform view { get { return viewport != null ? viewport : transform as RectTransform; } }

        static void YRange(RectTransform rt, out float min, out float max)
        {
            Rect r = rt.rect;
            float a = rt.TransformPoint(new Vector3(0, r.yMin, 0)).y, b = rt.TransformPoint(new Vector3(0, r.yMax, 0)).y;
            min = Mathf.Min(a, b);
            max = Mathf.Max(a, b);
        }

        // 0 shows the bottom of the content, 1 its top.
        public float verticalNormalizedPosition
        {
            get
            {
                if (content == null || view == null) return 0;
                YRange(content, out float cMin, out float cMax);
                YRange(view, out float vMin, out float vMax);
                float hidden = (cMax - cMin) - (vMax - vMin);
                // The result is clamped to 0..1, and content no taller than the view gives 0.
                // Unity returns the unclamped ratio, and for such content it gives 1 when the
                // view's bottom is above the content's.
                return hidden > 0 ? Mathf.Clamp01((vMin - cMin) / hidden) : 0;
            }
            set
            {
                if (content == null || view == null) return;
                YRange(content, out float cMin, out float cMax);
                YRange(view, out float vMin, out float vMax);
                float hidden = (cMax - cMin) - (vMax - vMin);
                content.position += new Vector3(0, vMin - value * hidden - cMin, 0);
                // The event fires at once, even if nothing moved. Unity sends the position of both
                // axes from LateUpdate, and only after a change.
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (verticalScrollbar != null) verticalScrollbar.onValueChanged.AddListener(OnScrollbar);
        }

        protected override void OnDisable()
        {
            if (verticalScrollbar != null) verticalScrollbar.onValueChanged.RemoveListener(OnScrollbar);
            base.OnDisable();
        }

        void OnScrollbar(float value) { verticalNormalizedPosition = value; }

        // Layout is computed for drawing only, which does not happen here.
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutVertical() { }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        public ScrollEvent onValueChanged = new ScrollEvent();
        [SerializeField] float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
