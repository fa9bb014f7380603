/*
 * Calls Java methods on the current Unity Android activity to list streaming asset files and to
 * show toasts. The activity is fetched once through the UnityPlayer class and then cached.
 */
using UnityEngine;

public static class AndroidAPI
{
	const string CURRENT_ACTIVITY = "currentActivity";
	const string UNITY_PLAYER = "com.unity3d.player.UnityPlayer";

	const string GET_FILES = "getFiles";
	const string SHOW_TOAST = "showToast";

	static AndroidJavaObject m_JavaObject;
	/// <summary>
	/// The activity is looked up on first use and cached. The temporary class handle is disposed,
	/// but the activity reference is kept for later calls.
	/// </summary>
	public static AndroidJavaObject javaObject{ get {
			if (m_JavaObject == null) {
				using (AndroidJavaClass playerClass = new AndroidJavaClass (UNITY_PLAYER)) {
					m_JavaObject = playerClass.GetStatic<AndroidJavaObject> (CURRENT_ACTIVITY);
				}
			}

			return m_JavaObject;
		}
	}

	public static string[] GetStreamingAssetsFiles (string path)
	{
		// Needs the activity to have a getFiles method that takes a string and returns a string
		// array.
		string[] files = javaObject.Call<string[]> (GET_FILES, path);
		return files;
	}

	public static void ShowToast(string text)
	{
		javaObject.Call (SHOW_TOAST, text);
	}
}
