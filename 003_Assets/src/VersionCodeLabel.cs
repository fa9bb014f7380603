/*
 * Once at start, sets the attached Text to the latest changelog version code, a space, and the
 * publish-mode flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionCodeLabel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		GetComponent<Text> ().text = GameConfig.latestChangeLog.versionCode + " " + UnityExtendAPI.GetVersionFlag (GameConfig.publishMode);
	}
}
