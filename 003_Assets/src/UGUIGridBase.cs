/*
 * A UI grid cell whose isShow flag is kept in a serialized field and mirrored into the enabled
 * state of its lazily cached Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class UGUIGridBase : MonoBehaviour {

	private Image m_Image;
	public Image image {
		get {
			if (m_Image == null) {
				m_Image = GetComponent<Image> ();
			}
			return m_Image;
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
			image.enabled = m_IsShow;
		}
	}
}
