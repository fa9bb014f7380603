/*
 * Clamps a position, component by component, into limits taken from this object's RectTransform.
 */
using UnityEngine;

public class FrogArea : MonoBehaviour
{
	public void FixPosition(ref Vector2 position)
	{
		position.x = Mathf.Clamp(position.x, this.MinXY.x, this.MaxXY.x);
		position.y = Mathf.Clamp(position.y, this.MinXY.y, this.MaxXY.y);
	}

	private void Start()
	{
		this.rectTransform = base.GetComponent<RectTransform>();
	}

	public Vector2 MaxXY
	{
		get
		{
			// The limit is relative to the rect's own position: offsetMax (200,100) at
			// localPosition (50,0) gives (150,100).
			return this.rectTransform.offsetMax - (Vector2)this.rectTransform.localPosition;
		}
	}

	public Vector2 MinXY
	{
		get
		{
			return this.rectTransform.offsetMin - (Vector2)this.rectTransform.localPosition;
		}
	}

	private RectTransform rectTransform;
}
