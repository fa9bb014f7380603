using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Passes every pointer event this object receives on to the nearest other object hit at the same
/// pointer position. A tip area can sit on top of other UI this way without blocking it. A click is
/// passed on as both a submit and a click.
/// </summary>
public class TipTriggerArea : MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler {

	public void OnPointerDown (PointerEventData eventData)
	{
		PassEvent (eventData, ExecuteEvents.pointerDownHandler);
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		PassEvent (eventData, ExecuteEvents.pointerUpHandler);
	}
	public void OnPointerClick (PointerEventData eventData)
	{
		PassEvent (eventData, ExecuteEvents.submitHandler);
		PassEvent (eventData, ExecuteEvents.pointerClickHandler);
	}
	public void OnPointerEnter (PointerEventData eventData)
	{
		PassEvent (eventData, ExecuteEvents.pointerEnterHandler);
	}
	public void OnPointerExit (PointerEventData eventData)
	{
		PassEvent (eventData, ExecuteEvents.pointerExitHandler);
	}

	/// <summary>
	/// RaycastAll returns hits sorted nearest first. The loop skips the object currently under the
	/// pointer, sends the event only to the first hit that differs from it, then stops. If every
	/// hit is that object, nothing is sent.
	/// </summary>
	public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
		where T : IEventSystemHandler
	{
		List<RaycastResult> results=new List<RaycastResult>();
		//向鼠标点击的坐标点发射射线，搜索隐藏物
		EventSystem.current.RaycastAll(data, results);

		var go = data.pointerCurrentRaycast.gameObject;
		//过滤隐藏物体
		for(int i=0;i<results.Count;i++)
		{
				if (go!=results[i].gameObject){
					ExecuteEvents.Execute(results[i].gameObject, data, function); 
				break;
			}
		}
	}
}
