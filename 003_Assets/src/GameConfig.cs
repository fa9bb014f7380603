/*
 * Holds static game settings. Start lives and required map counts come from the current map pack,
 * and level experience comes from the database config. It also keeps the game mode, the online
 * flag and local player names. The changelog is stored in a SQLite table, and the publish mode is
 * kept in an ini file under streaming assets. Every changelog read loads the whole ChangeLogList
 * table again. The config reader is created on first use and then reused. Obsolete members are
 * marked as errors, so any caller fails to compile.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using UnityEngine;
using CAcidServerCommon.DB;
using Mono.Data.Sqlite;
using Random = UnityEngine.Random;

/// <summary>
/// 频繁使用的数据. 一旦变更需要进行大量修改, 因此需要处理重构问题.
/// </summary>
public class GameConfig
{
	public const int GameStartLifes_Elit = 0;
	public const int GameStartLifes_Norm = 3;


	public const string TEST_ACCOUNT = "DorleBex";

	public static readonly string CONFIG_FILE_PATH = Application.streamingAssetsPath + "/Config/config.ini";
	public static readonly string TALKMSG_FILE_PATH = Application.streamingAssetsPath + "/Text/talkMsg.csv";
	public static readonly string INFOMSG_FILE_PATH = Application.streamingAssetsPath + "/Text/infoMsg.csv";
	public static readonly string COLLECTIONS_FILE_PATH = Application.streamingAssetsPath + "/Text/collections.csv";
	public static readonly string PLOTS_FILE_PATH = Application.streamingAssetsPath + "/Text/plots.csv";

	public static readonly string CURRENT_SETTINGS_FILE_PATH = Application.persistentDataPath + "/settings.ini";

	public static readonly string CHARACTERS_HEADPORTRAIT_RESOURCEPATH = "PlayerInfo/HeadPortraits/";

	public static readonly string CHARACTERS_HEADICON_RESOURCEPATH = "PlayerInfo/CharacterIcon/";

	public static readonly string COLLECTIONS_ICON_RESOURCEPATH = "PlayerInfo/Collections/";

	private static string[] m_PlayerNameCollection = {
		"二狗",
		"潘刀",
		"咸鱼",
		"皮皮虾"
	};

	/// <summary>
	/// Elite packs give GameStartLifes_Elit (0), and every other pack type gives
	/// GameStartLifes_Norm (3).
	/// </summary>
	public static int GetGameStartLifes()
	{
		if (MapPackInfo.CurrentMapPackInfo.packType == MapPackType.Elite) {
			return GameStartLifes_Elit;
		}

		return GameStartLifes_Norm;
	}

	/// <summary>
	/// Returns the number of map names in the pack, using the current pack when none is passed. For
	/// example, a pack listing five maps gives 5, and having no pack at all gives -1.
	/// </summary>
	public static int GetNeedCompleteMapCount (MapPackInfo model = null)
	{
		if (model == null) {
			model = MapPackInfo.CurrentMapPackInfo;
		}

		// Checked again because the current pack can itself be null.
		if (model == null) {
			return -1;
		}

		int needCount = 0;
		needCount = model.mapNameList.Count;

		return needCount;
	}

	/// <summary>
	/// Passes straight through to DBGameConfig, so valid levels are whatever it accepts.
	/// </summary>
	public static int GetNextLevelNeedExp(int level)
	{
		return DBGameConfig.GetNextLevelNeedExp (level);
	}

	[Obsolete ("使用 UserInfoManager.instance.GetLoginUser().PlayerName 替代", true)]
	public static string playerName { get; set; }

	[Obsolete ("", true)]
	public static string GetRandomPlayerName ()
	{
		string ret = m_PlayerNameCollection [Random.Range (0, m_PlayerNameCollection.Length)];

		// Draws again when the pick matches the logged-in user's name, so the result always
		// differs from it.
		if (ret == UserInfoManager.instance.GetLoginUser ().PlayerName) {
			return GetRandomPlayerName ();
		}

		return ret;
	}

	private static GameMode m_GameMode = GameMode.StoryMode;

	public static GameMode gameMode {
		get {
			return m_GameMode;
		}
		set {
			m_GameMode = value;
		}
	}

	public static bool enableOnline { get; set; }

	public static readonly CAcidServerCommon.Model.User testUser = new CAcidServerCommon.Model.User () {
		PlayerName = PlayerInfo.DEFAULT_PLAYERNAME,
		UnLockState = (int)GameUnlockState.All,
		Lv = 1
	};

	public static string[] localUserNames = new string[] { "玩家A", "玩家B", "玩家C", "玩家D", "玩家E" };
	public static int localPlayerCount = 0;

	public string GetUsableLocalName ()
	{
		// Maps localPlayerCount to a name counting from one. For example, a count of 2 gives 玩家B,
		// while a count of 0 or above 5 gives an empty string.
		if ((localPlayerCount - 1) < 0 || (localPlayerCount - 1) >= localUserNames.Length) {
			return string.Empty;
		}

		return localUserNames [localPlayerCount - 1];
	}


	public static string FAST_REWARD_STRING = "闪电";
	public static string RESCUE_REWARD_STRING = "十字";


// #####################
// #
// # ChangLog
// #
// #####################

	public static List<ChangeLog> changeLogList {
		get {
			List<ChangeLog> retList = new List<ChangeLog> ();

			// Builds a fresh list on every access, one ChangeLog per row in read order. Columns
			// are read by position: version code, release date, info.
			using (SqliteDataReader reader = SqliteConnector.DBGameConfig.ReadFullTable ("ChangeLogList"))
			while (reader.Read()) {
				// A row whose read throws SqliteException is logged and skipped, so the list can
				// be shorter than the table.
				try {
					string versionCode = reader.GetString (0);
					DateTime releaseDate = reader.GetDateTime (1);
					string info = reader.GetString (2);

					ChangeLog changeLog = new ChangeLog (versionCode, releaseDate, info);

					retList.Add (changeLog);
				} catch (SqliteException ex) {
					Debug.Log (ex.Message);
				}
			}

			return retList;
		}
	}

	/// <summary>
	/// Inserts the log's string array as a new row. Returns false after logging a SqliteException,
	/// and true otherwise.
	/// </summary>
	public static bool AddChangeLog (ChangeLog log)
	{
		try {
			SqliteConnector.DBGameConfig.InsertValues ("ChangeLogList", log.ToStringArray ());
		} catch (SqliteException ex) {
			Debug.Log (ex.Message);
			return false;
		}

		return true;
	}

	public static bool AddChangeLog (string versionCode, string info)
	{
		return AddChangeLog (new ChangeLog (versionCode, info));
	}

	/// <summary>
	/// Rewrites only the info column of rows whose versionCode equals the given one. False comes
	/// only from a SqliteException.
	/// </summary>
	public static bool ModifyChangeLog (string versionCode, string info)
	{
		try {
			SqliteConnector.DBGameConfig.UpdateValues ("ChangeLogList", 
				new string[] { "info" }, 
				new string[] { info }, 
				"versionCode", "=", versionCode);
		} catch (SqliteException ex) {
			Debug.Log (ex.Message);
			return false;
		}

		return true;
	}

	public static ChangeLog latestChangeLog {
		get {
			// The latest entry is the last row in read order, or null for an empty table. Each
			// changeLogList access rereads the table, so this getter reads it up to three times.
			if (changeLogList.Count > 0) {
				return changeLogList [changeLogList.Count - 1];
			}

			return null;
		}
	}


// #####################
// #
// # Config.ini
// #
// #####################
	private static ConfigFileReader m_ConfigFile;

	/// <summary>
	/// Built on first access and reused afterwards, so all reads and writes share one reader.
	/// </summary>
	public static ConfigFileReader configFile {
		get { 
			if (m_ConfigFile == null) {
				m_ConfigFile = new ConfigFileReader (CONFIG_FILE_PATH);
			}

			return m_ConfigFile;
		}
	}

	public static PublishMode publishMode {
		get {
			string mode = configFile ["PublishMode"];
			// An empty or unknown value makes Enum.Parse throw, and names are matched
			// case-sensitively.
			PublishMode res = (PublishMode)Enum.Parse (typeof(PublishMode), mode);
			return res;
		}

		set {
			string mode = value.ToString ();
			configFile ["PublishMode"] = mode;
			// Saving right away writes every change to the ini file at once.
			configFile.Save ();
		}
	}

	public static bool IsReleaseVersion ()
	{
		return publishMode == PublishMode.Release;
	}
}

/// <summary>
/// Carries a version flag string, set by the constructor and readable through versionFlag.
/// </summary>
public class VersionFlagAttribute : Attribute
{
	public VersionFlagAttribute (string verFlag)
	{
		versionFlag = verFlag;
	}

	public string versionFlag { get; set; }
}
