/*
 * Logs a console message when the pointer enters, clicks or leaves this object. These EventSystem
 * handler callbacks need an EventSystem in the scene and a raycast target on the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MouseEnter : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        print("mouse enter");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        print("mouse click");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        print("mouse exit");
    }
}
