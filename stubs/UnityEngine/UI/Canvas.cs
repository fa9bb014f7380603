// Stand-in of the Unity engine's UI: Canvas and CanvasGroup (a disabled canvas or a group that does not block raycasts hides its children from pointer raycasts). Plain replacement so the game's code runs here.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}
