/*
 * Static extension methods for Unity and project types. They cover closed LineRenderer outlines,
 * transform helpers, button wiring, percent text, CanvasGroup fades through DOTween and JsonData
 * key checks. Others convert strings to typed values through TypeConverter, look up animator
 * parameters and enum attributes, save camera screenshots as JPG and center a ScrollRect on an
 * item. The methods hold no shared state; each works on its arguments and the engine globals it
 * touches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using LitJson;
using CAcidServerCommon;
using CAcidServerCommon.Model;
using System.IO;
using System.ComponentModel;
using System.Reflection;


public static class UnityExtendAPI  {

	#region LineRender
	/// <summary>
	/// 画圆
	/// </summary>
	/// <param name="divideCount">分割数量</param>
	public static void DrawCircle( this LineRenderer renderTarget, Vector3 center, float radius, Color color, float lineWidth = 1.0f, int divideCount = 180 )
	{
		renderTarget.startColor = renderTarget.endColor = color;
		renderTarget.startWidth = renderTarget.endWidth = lineWidth;

		List<Vector3> circle = new List<Vector3>();
		Quaternion q = Quaternion.identity;
		float rot = 360.0f / divideCount;
		for( int i = 0; i < divideCount; i++ )
		{
			Quaternion quaternion = Quaternion.Euler(q.eulerAngles.x,q.eulerAngles.y,q.eulerAngles.z - rot * i);
			Vector3 p = center + quaternion * Vector3.up * radius + new Vector3(0f,0f,-50f);
			circle.Add( p );
		}

		Vector3 ret = circle[0];
		circle.Add( ret );

		renderTarget.positionCount = circle.Count;
		renderTarget.SetPositions( circle.ToArray() );
	}
	/// <summary>
	/// 画矩形边框
	/// </summary>
	public static void DrawRect( this LineRenderer renderTarget, Vector2 center, Vector2 size, Color color, float lineWidth = 1.0f )
	{
		renderTarget.startColor = renderTarget.endColor = color;
		renderTarget.startWidth = renderTarget.endWidth = lineWidth;

		List<Vector3> points = new List<Vector3>();
		float minX = size.x * 0.5f;
		float minZ = size.y * 0.5f;
		points.Add( new Vector2( center.x - minX, center.y - minZ ) );
		points.Add( new Vector2( center.x + minX, center.y - minZ ) );
		points.Add( new Vector2( center.x + minX, center.y + minZ ) );
		points.Add( new Vector2( center.x - minX, center.y + minZ ) );

		Vector3 ret = points[0];
		points.Add( ret );

		renderTarget.positionCount = points.Count;
		renderTarget.SetPositions( points.ToArray() );
	}
	#endregion

	#region Transform
	/// <summary>
	/// Returns direct children only, in sibling order, as a new list.
	/// </summary>
	public static List<Transform> GetChildren(this Transform t)
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < t.childCount; i++) {
			Transform node = t.GetChild (i);
			children.Add (node);
		}
		return children;
	}

	/// <summary>
	/// Position and rotation are set in world space, while scale is local.
	/// </summary>
	public static void Reset(this Transform t)
	{
		t.position = Vector3.zero;
		t.localScale = Vector3.one;
		t.rotation = Quaternion.Euler( Vector3.zero );
	}
	/// <summary>
	/// Zeroes size, anchored position and world rotation; scale is left as it is.
	/// </summary>
	public static void Reset(this RectTransform t)
	{
		t.sizeDelta = Vector2.zero;
		t.anchoredPosition = Vector2.zero;
		t.transform.rotation = Quaternion.Euler(Vector3.zero);
	}
	/// <summary>
	/// Always takes child 0 until none remain. In play mode Destroy is deferred, so each child is
	/// detached first to lower childCount and let the loop end. In edit mode DestroyImmediate
	/// removes it at once.
	/// </summary>
	public static void RemoveChildren(this Transform t) {
		bool isPlaying = Application.isPlaying;
		while (t.childCount != 0)
		{
			Transform item = t.GetChild (0);
			if (isPlaying) {
				item.SetParent(null);
				UnityEngine.Object.Destroy(item.gameObject);
			} else {
				UnityEngine.Object.DestroyImmediate(item.gameObject);
			}
		}
	}
	public static void SetAllLayer(this GameObject go,int layer) {
		go.layer = layer;
		// Passing true includes inactive descendants, and the list also contains the object
		// itself.
		var list = go.GetComponentsInChildren<Transform>(true);
		foreach (var t in list) {
			t.gameObject.layer = layer;
		}
	}
	/// <summary>
	/// Follows parent links to the top object; returns t itself when it has no parent.
	/// </summary>
	public static Transform GetRootTransform( this Transform t )
	{
		Transform p = t;
		while(p.parent != null){
			p = p.parent;
		}
		return p;
	}
	#endregion

	public delegate void ButtonAction(Button sender);
	/// <summary>
	/// 继承按钮点击事件
	/// </summary>
	/// <param name="btn">按钮自身</param>
	/// <param name="action">按下后的调用</param>
	public static void extendOnClick(this Button btn,ButtonAction action){
		btn.onClick.AddListener(()=>{
			action(btn);
		});
	}
	#region Text
	/// <param name="value">0 to 1</param>
	public static void ShowPercentValue(this Text label,float value){
		// The "0%" format multiplies by 100 and rounds, so 0.456 shows as 46%.
		label.text = value.ToString ("0%");
	}
	#endregion
	#region Tween
	/// <summary>
	/// Sets alpha to the start value at once, then tweens it. The tweener is returned so callers
	/// can chain or kill it.
	/// </summary>
	public static Tweener Fade( this CanvasGroup cg, float from, float to, float duration = 0.25f, TweenCallback endAction = null )
	{
		cg.alpha = from;
		Tweener tweener = cg.DOFade( to, duration );
		tweener.OnComplete( endAction );
		return tweener;
	}
	/// <summary>
	/// 渐显
	/// </summary>
	public static Tweener FadeIn( this CanvasGroup cg, float duration = 0.25f, TweenCallback endAction = null )
	{
		return cg.Fade( 0.0f, 1.0f, duration, endAction );
	}
	/// <summary>
	/// 渐隐
	/// </summary>
	public static Tweener FadeOut( this CanvasGroup cg, float duration = 0.25f, TweenCallback endAction = null )
	{
		return cg.Fade( 1.0f, 0.0f, duration, endAction );
	}
	#endregion

	#region JsonData
	public static bool Contains( this JsonData jsonData, string keyName )
	{
		return ((IDictionary)jsonData).Contains( keyName );
	}
	public static void Remove( this JsonData jsonData, string keyName  )
	{
		if( jsonData.Contains( keyName ) )
		{
			((IDictionary)jsonData).Remove( keyName );
		}
	}
	#endregion

	#region Color
	public static string ToHexString( this Color color )
	{
		return CommonTools.DecimalToHex(CommonTools.ColorToInt(color));
	}
	#endregion

	#region StringToArrayOrObject
	/// <summary>
	/// Returns null for null or empty input and the raw string when type is null. Array types are
	/// split on ';' and each piece is converted, so "1;2;3" with int[] gives {1,2,3}. An empty
	/// piece such as the middle of "1;;3" converts to null.
	/// </summary>
	public static object Format(this string str, System.Type type)
	{
		if (string.IsNullOrEmpty(str))
			return null;

		if (type == null)
			return str;

		if (type.IsArray)
		{
			var elementType = type.GetElementType();
			// Split text by delimiter
			var stringArray = str.Split(';');

			// Create an array of the target's element type
			var array = Array.CreateInstance(elementType, stringArray.Length);

			// Convert each string element in the stringArray to the proper value and assign it to the array.
			for (int i = 0, len = stringArray.Length; i < len; i++)
			{
				array.SetValue(ConvertSimpleType(stringArray[i], elementType), i);
			}

			return array;
		}

		return ConvertSimpleType(str, type);
	}
	/// <summary>
	/// 类型转换
	/// </summary>
	static object ConvertSimpleType(object value, System.Type destinationType)
	{
		if (value == null || destinationType.IsInstanceOfType(value))
			return value;

		// 如果是空字符串,在非string类型中,都返回null
		if (value as string != null)
		{
			// Empty strings become null, since string targets were already returned above.
			if ((value as string).Length == 0)
				return null;
		}

		// Get the System.ComponentModel.TypeConverter of the source type.
		System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(destinationType);

		var convertFrom = converter.CanConvertFrom(value.GetType());
		if (!convertFrom)
		{
			converter = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());  // do downcast here
		}

		if (!convertFrom && !converter.CanConvertTo(destinationType))
		{
			throw new InvalidOperationException("无法转换成类型：" + value.ToString() + "==>" + destinationType);
		}

		object returnValue;

		try
		{
			if (convertFrom)
			{
				returnValue = converter.ConvertFrom(null, null, value);
			}
			else
			{
				returnValue = converter.ConvertTo(null, null, value, destinationType);
			}
		}
		catch (Exception e)
		{
			throw new InvalidOperationException("类型转换出错：" + value.ToString() + "==>" + destinationType, e);
		}

		return returnValue;
	}

	#endregion

	/// <summary>
	/// Linear scan over the animator's parameters; both type and name must match.
	/// </summary>
	public static bool IsParameterExist(this Animator animator,AnimatorControllerParameterType type,string name)
	{
		for (int i = 0; i < animator.parameters.Length; i++) {
			var it = animator.parameters [i];
			if (it.type == type && it.name == name) {
				return true;
			}
		}
		return false;
	}
	 
	/// <summary>
	/// Reads VersionFlagAttribute from the enum field named by mode; returns an empty string when
	/// the field has none.
	/// </summary>
	public static string GetVersionFlag(this PublishMode mode)
	{
		Type t = mode.GetType ();
		FieldInfo f = t.GetField (mode.ToString());
		var objFlags = f.GetCustomAttributes(typeof(VersionFlagAttribute), false);
		if (objFlags == null || objFlags.Length == 0) {
			return string.Empty;
		}
		var obj = (VersionFlagAttribute)objFlags [0];
		return obj.versionFlag;
	}

	public static void SaveToFile(this User user)
	{
		// Writes user name, password and player name joined by commas to the account file path.
		TelvaTix.WriteText (TelvaTix.ACCOUNT_FILE_PATH,user.UserName +","+user.PassWord +","+user.PlayerName);
	}

	#region Enum

	/// <summary>
	/// Includes inherited attributes and returns the first match, or null when there is none.
	/// </summary>
	public static T GetAttribute<T>(this Enum e) where T:Attribute
	{
		T attribute = null;
		object[] obj = e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(T), true);
		if (obj.Length > 0)
		{
			attribute = obj[0] as T;
		}
		return attribute;
	}
	#endregion

	/// <summary>
	/// 按相机截屏
	/// </summary>
	/// <param name="sizeScale">默认全屏</param>
	public static void CaptureScreenshot(this Camera camera, string fileName,float sizeScale =1, float outScale = 1.0f,int quality = 75)
	{
		int width = (int)(Screen.width * sizeScale);
		int height = (int)(Screen.height * sizeScale);

		int toWidth = (int)(width * outScale);
		int toHeight = (int)(height * outScale);
		RenderTexture rt = new RenderTexture(width, height, 0);
		camera.targetTexture = rt;
		camera.Render();
		RenderTexture.active = rt;

		Texture2D screenShot = new Texture2D(toWidth, toHeight, TextureFormat.RGB24, false);

		int x = (width - toWidth) / 2;
		int y = (height - toHeight) / 2;
		if (x < 0) {
			x = 0;
		}
		if (y < 0) {
			y = 0;
		}
		Rect rect = new Rect (x, y, toWidth, toHeight);


		// ReadPixels reads from RenderTexture.active, which is why rt was made active above.
		screenShot.ReadPixels(rect, 0, 0);
		screenShot.Apply();

		// Restores the camera target and the active texture before freeing rt, so later rendering
		// does not use a destroyed texture.
		camera.targetTexture = null;
		RenderTexture.active = null;
		UnityEngine.Object.Destroy(rt);

		byte[] bytes = screenShot.EncodeToJPG (quality);
		UnityEngine.Object.Destroy(screenShot);
		File.WriteAllBytes(fileName, bytes );
		Debug.Log (camera.name +" 截图成功保存至 " + fileName);
	}
	/// <summary>
	/// 按相机宽度比例截屏
	/// </summary>
	public static void CaptureScreenshot(this Camera camera, string fileName,int outWRatio,int outHRatio, float outScale = 1.0f,int quality = 75)
	{
		int width = Screen.width;
		int height = Screen.height;

		int toWidth = width;
		int toHeight = height;
		if (outWRatio > outHRatio) {
			toWidth = (int)(width * outScale);
			// Multiplies before dividing so integer division does not truncate the ratio to zero.
			toHeight = toWidth * outHRatio / outWRatio;
		} else {
			toHeight = (int)(height * outScale);
			toWidth = toHeight * outWRatio / outHRatio;
		}

		RenderTexture rt = new RenderTexture(width, height, 0);
		camera.targetTexture = rt;
		camera.Render();
		RenderTexture.active = rt;

		Texture2D screenShot = new Texture2D(toWidth, toHeight, TextureFormat.RGB24, false);

		int x = (width - toWidth) / 2;
		int y = (height - toHeight) / 2;
		if (x < 0) {
			x = 0;
		}
		if (y < 0) {
			y = 0;
		}
		Rect rect = new Rect (x, y, toWidth, toHeight);


		screenShot.ReadPixels(rect, 0, 0);
		screenShot.Apply();

		camera.targetTexture = null;
		RenderTexture.active = null;
		UnityEngine.Object.Destroy(rt);

		byte[] bytes = screenShot.EncodeToJPG (quality);
		UnityEngine.Object.Destroy(screenShot);
		File.WriteAllBytes(fileName, bytes );
		Debug.Log(camera.name +" 截图成功保存至 " + fileName);
	}


	/// <summary>
	/// scrollRect,屏幕居中某个物体
	/// </summary>
	public static void CenterOnItem(this ScrollRect scrollRect, RectTransform target ,float duration = 0.25f)
	{
		Vector3 maskWidgetCenter = scrollRect.viewport.position + (Vector3)scrollRect.viewport.rect.center;
		Debug.Log ("Mask Center Pos: " + maskWidgetCenter);

		Vector3 targetCenter = target.position;
		Debug.Log ("Item Center Pos: " + targetCenter);

		Vector3 offset = maskWidgetCenter - targetCenter;
		offset.z = 0.0f;

		Vector3 newPosition = scrollRect.content.position + offset;
		DOTween.To(() => scrollRect.content.position, x => scrollRect.content.position = x, newPosition, duration);
	}
	/// <summary>
	/// Shifts a pivot-based local position to the rect's center and maps it to world space through
	/// the parent. A pivot of (0,0) with size 100x40 shifts it by (50,20).
	/// </summary>
	private static Vector3 GetWidgetWorldPoint(RectTransform target)
	{
		var pivotDerivedOffset = new Vector3((0.5f - target.pivot.x) * target.rect.size.x, (0.5f - target.pivot.y) * target.rect.size.y, 0f);
		Vector3 localPosition = target.localPosition + pivotDerivedOffset;
		return target.parent.TransformPoint(localPosition);
	}
	/// <summary>
	/// Converts a world point into the target's local space.
	/// </summary>
	private static Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
	{
		return target.InverseTransformPoint(worldPoint);
	}
}
