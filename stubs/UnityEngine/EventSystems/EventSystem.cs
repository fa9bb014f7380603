// Stand-in of the Unity engine's UI: EventSystem (selection and pointer raycasts over the UI) and the input module component. Plain replacement so the game's code runs here.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        // The first enabled event system; pointer events themselves are delivered by the host.
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                if (value == null) return;
                s_Systems.Remove(value);
                s_Systems.Insert(0, value);
            }
        }

        [NonSerialized] GameObject m_Selected;
        [NonSerialized] bool m_Selecting;

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting || selected == m_Selected) return;
            m_Selecting = true;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        // Whether a UI graphic that takes raycasts lies under the mouse.
        public bool IsPointerOverGameObject(int pointerId)
        {
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { pointerId = pointerId, position = Input.mousePosition }, results);
            return results.Count > 0;
        }

        // The graphics under eventData.position, topmost (drawn last) first. Screen space is the UI's world space
        // (an overlay canvas's root rect covers the screen: centred on it, with the screen's size).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<KeyValuePair<List<int>, Graphic>>();
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (g.raycastTarget && g.IsActive() && !Blocked(g.transform) && Contains(g.rectTransform, eventData.position))
                    hits.Add(new KeyValuePair<List<int>, Graphic>(DrawOrder(g.transform), g));
            }
            hits.Sort((a, b) => CompareOrder(b.Key, a.Key));
            for (int i = 0; i < hits.Count; i++)
            {
                raycastResults.Add(new RaycastResult
                {
                    gameObject = hits[i].Value.gameObject,
                    index = i,
                    depth = hits[i].Key.Count,
                    screenPosition = eventData.position
                });
            }
        }

        // Only graphics under an enabled Canvas are hit, and not through a CanvasGroup that lets raycasts pass.
        static bool Blocked(Transform t)
        {
            bool groupsDone = false, underCanvas = false;
            for (; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    if (!canvas.enabled) return true;
                    underCanvas = true;
                }
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !groupsDone)
                {
                    if (!group.blocksRaycasts) return true;
                    groupsDone = group.ignoreParentGroups;
                }
            }
            return !underCanvas;
        }

        static bool Contains(RectTransform rt, Vector2 point)
        {
            if (rt == null) return false;
            Rect r = rt.rect;
            Vector3 a = rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0));
            Vector3 b = rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0));
            return point.x >= Mathf.Min(a.x, b.x) && point.x <= Mathf.Max(a.x, b.x)
                && point.y >= Mathf.Min(a.y, b.y) && point.y <= Mathf.Max(a.y, b.y);
        }

        // Sibling indices from the root down: a later sibling is drawn over an earlier one.
        static List<int> DrawOrder(Transform t)
        {
            var order = new List<int>();
            for (; t != null; t = t.parent) order.Insert(0, t.GetSiblingIndex());
            return order;
        }

        static int CompareOrder(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            }
            return a.Count.CompareTo(b.Count);
        }
    }

    public class StandaloneInputModule : UIBehaviour
    {
        public bool forceModuleActive;
    }
}
