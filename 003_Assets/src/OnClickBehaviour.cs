/*
 * Base class for UI click components that forwards the EventSystem's pointer click to the
 * subclass's OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 点击事件基类
/// </summary>
public abstract class OnClickBehaviour : MonoBehaviour, IPointerClickHandler {

    protected abstract void OnClick();

    public void OnPointerClick(PointerEventData eventData)
    {
        this.OnClick();
    }
}
