/*
 * Static helpers shared across the game: persistent-data paths for account, save and thumbnail
 * files, a network gate, enum description lookup, time and angle formatting, a delayed-action
 * coroutine and simple text file reading and writing. The file helpers log and swallow exceptions,
 * returning false or null instead of throwing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System.IO;

/// <summary>
/// 通用工具库
/// </summary>
public static class TelvaTix
{
	public static readonly string ACCOUNT_FILE_PATH = Application.persistentDataPath + "/PlayerAccount/account";
	public static readonly string SAVE_FILE_PATH = Application.persistentDataPath + "/Save/";
	public static readonly string THUMBNAILS_PATH = Application.persistentDataPath + "/Thumbnails/";

	public static bool CheckCanRunNetAction ()
	{ 
		// True only in multiplayer mode while the Unity networking server is active.
		if (GameConfig.gameMode != GameMode.MultiPlaying) {
			return false;
		} 
		return UnityEngine.Networking.NetworkServer.active;
	}

	public static string Description (this Enum e)
	{
		var type = e.GetType ();
		// Finds the enum field whose name matches the value and returns its first
		// DescriptionAttribute text, or null if it has none.
		var member = type.GetFields ().FirstOrDefault (a => a.Name == Enum.GetName (type, e));
		var attributes = member.GetCustomAttributes (typeof(DescriptionAttribute), false);
		if (attributes == null || attributes.Length < 1)
			return null;
		var attribute = (DescriptionAttribute)attributes [0];
		return attribute.Description;
	}

	public static string GetTimeBySecond (int s)
	{
		// E.g. 125 gives "02:05"; minutes are not wrapped into hours, so 3725 gives "62:05".
		int secondInt = s % 60;
		int minuteInt = s / 60;

		string min = minuteInt.ToString ("D2");
		string second = secondInt.ToString ("D2");
		return min + ":" + second;
	}

	/// <summary>
	/// 获取矢量的欧拉角
	/// </summary>
	/// <returns>The angles.</returns>
	/// <param name="direction">Direction.</param>
	public static Vector3 GetTrue2DEulerAngles (Vector3 direction)
	{
		// Subtracting 90 makes straight up (0,1) map to 0 and right (1,0) to -90 degrees about z.
		return new Vector3 (0, 0, Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg - 90);
	}

	public static Vector3 GetTrue2DEulerAngles (Transform selfTransform, Transform targeTransform)
	{
		return GetTrue2DEulerAngles (targeTransform.position - selfTransform.position); 
	}

	public static float GetAngleByEulerAngle (this Vector3 vec)
	{
		// Adds back the 90, giving the plain atan2 angle in degrees: (1,0) gives 0 and (0,1) gives
		// 90.
		return GetTrue2DEulerAngles (vec).z + 90;
	}

	public static IEnumerator DelayDoAction_Coroutine (float delayTime, System.Action action)
	{ 
		// Only runs when started with StartCoroutine; the wait uses scaled time.
		yield return new WaitForSeconds (delayTime);
		action ();
	}

	public static float GetSliderValueOnShow (this float value)
	{
		return (float)(Math.Round (value, 1));
	}

	public static bool WriteFile (string path, string filename, string msg)
	{
		try {
			string dir = String.Empty;
			// The directory comes from path alone, so it covers path+filename only when path ends
			// in a separator, as SAVE_FILE_PATH does; FileMode.Create overwrites any existing
			// file.
			if (!Directory.Exists (dir = System.IO.Path.GetDirectoryName (path))) {
				Directory.CreateDirectory (dir);
			}
			FileStream aFile = new FileStream (path + filename, FileMode.Create);

			StreamWriter sw = new StreamWriter (aFile);
			sw.WriteLine (msg);
			sw.Close ();
			aFile.Close ();
		
			return true;
		
		} catch (Exception ex) {
			Debug.Log (ex);
			Debug.Log ("写出文本失败");
			return false;
		}
	}

	public static bool WriteText (string path, string msg)
	{
		try { 
			string dir = String.Empty;
			if (!Directory.Exists (dir = System.IO.Path.GetDirectoryName (path))) {
				Directory.CreateDirectory (dir);
			}
			FileStream aFile = new FileStream (path, FileMode.Create);

			StreamWriter sw = new StreamWriter (aFile);
			sw.WriteLine (msg);
			sw.Close ();
			aFile.Close ();
			return true;
		} catch (Exception ex) {
			Debug.Log (ex);
			Debug.Log ("输出记录文件失败");
			return false;
		} 
	}

	public static string ReadText (string path)
	{
		try { 
			FileStream aFile = new FileStream (path, FileMode.Open);
			StreamReader sr = new StreamReader (aFile);
			// TrimEnd drops the newline that WriteLine added, along with any other trailing
			// whitespace.
			string result = sr.ReadToEnd ().TrimEnd ();
			aFile.Close ();
			sr.Close ();

			return result;
		} catch (Exception ex) {
			Debug.Log (ex);
			Debug.Log ("读取记录文件失败");
			return null;
		} 
	}
}
