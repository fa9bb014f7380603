/*
 * Grid cell whose visibility is its SpriteRenderer's enabled flag. Setting isShow stores the value
 * and toggles the renderer, which is fetched once and cached.
 */
using UnityEngine;

public class SRGridBase : MonoBehaviour {

	private SpriteRenderer m_SpriteRenderer;
	public SpriteRenderer spriteRenderer {
		get {
			if (m_SpriteRenderer == null) {
				m_SpriteRenderer = GetComponent<SpriteRenderer> ();
			}
			return m_SpriteRenderer;
		}
	}

	[SerializeField][SetProperty("isShow")]
	protected bool m_IsShow = false;
	public virtual bool isShow {
		get {
			return m_IsShow;
		}
		set {
			m_IsShow = value;
			spriteRenderer.enabled = m_IsShow;
		}
	}
}
