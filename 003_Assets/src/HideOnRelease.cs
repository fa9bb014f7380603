/*
 * Deactivates its GameObject on wake whenever GameConfig reports a release build.
 */
using UnityEngine;

public class HideOnRelease : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        gameObject.SetActive(!GameConfig.IsReleaseVersion());
    }
	
}
