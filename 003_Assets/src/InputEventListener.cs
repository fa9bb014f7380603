/*
 * Forwards the pointer enter and exit events on a UI object to assignable delegates, passing the
 * object itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 把指针进入、离开事件转发给委托
/// </summary>
public class InputEventListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onEnter;
    public VoidDelegate onExit;

    /// <summary>
    /// Adds the component only when it is missing, so repeated calls on one object return the same
    /// listener and share its delegates.
    /// </summary>
    public static InputEventListener Get(GameObject go)
    {
        InputEventListener listener = go.GetComponent<InputEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<InputEventListener>();
        }
        return listener;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // A delegate that is not set is skipped, so the event is simply ignored.
        if (onEnter != null)
        {
            onEnter(gameObject);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
        {
            onExit(gameObject);
        }
    }
}
