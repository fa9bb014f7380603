/*
 * Awake fills a static field that the read-only property exposes; reads before any Awake get null.
 */
using UnityEngine;

public class MiniMapController : MonoBehaviour {
	static Camera m_MiniMapCamera;

	public static Camera miniMapCamera { get { return m_MiniMapCamera; } }

	void Awake () {
		// Each instance's Awake overwrites the one shared camera reference.
		m_MiniMapCamera = GameObject.FindGameObjectWithTag ("MiniMapCamera").GetComponent<Camera>();
	}
}
