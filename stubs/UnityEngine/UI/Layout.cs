// Stand-in of the Unity engine's UI: layout group settings. Children are not arranged here (layout serves drawing). Plain replacement so the game's code runs here.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // Margins inside a layout group.
    [System.Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;
    }
}
