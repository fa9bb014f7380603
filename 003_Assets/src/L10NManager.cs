/*
 * Acts as a scene singleton assigned in Awake. It loads every file in StreamingAssets/Language
 * whose name is a culture code into a ConfigFileReader keyed by that file name. Setting
 * currentLanguage selects the active file, picks a font and raises OnLanguageChange. Text lookups
 * go through the indexer to the active file.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using System.Globalization;

public class L10NManager : MonoBehaviour
{
    public static L10NManager instance
    {
        get;
        private set;
    }

    public static string rootPath
    {
        get;
        private set;
    }

    public Font defaultFont;

    Font m_CurrentFont;
    ConfigFileReader m_CurrentLanguageFile;
    Dictionary<string, ConfigFileReader> m_L10FileDic = new Dictionary<string, ConfigFileReader>();
    Dictionary<string, string> m_L10DisplayNameDic = new Dictionary<string, string>();

    /// <summary>
    /// This is only a starting name; no file is active until currentLanguage is set, so the indexer
    /// returns an empty string until then.
    /// </summary>
    string m_CurrentLanguage = "zh-CHS";

    List<string> m_SystemFontNames = new List<string>();

    public delegate void LanguageChangeDelegate(string languageName);
    public event LanguageChangeDelegate OnLanguageChange;

    public string currentLanguage
    {
        get
        {
            return m_CurrentLanguage;
        }
        set
        {
            m_CurrentLanguage = value;

            //修复.net 与 window 和 mac的语言兼容问题
            if (m_CurrentLanguage == "zh-CN")
            {
                m_CurrentLanguage = "zh-CHS";
            }
            else if (m_CurrentLanguage == "zh-TW")
            {
                m_CurrentLanguage = "zh-CHT";
            }

            // For an unknown name, m_CurrentLanguage still holds the requested name, but the
            // active file and font stay as before and no event is raised.
            if (m_L10FileDic.ContainsKey(m_CurrentLanguage))
            {
                m_CurrentLanguageFile = m_L10FileDic[m_CurrentLanguage];

                if (m_CurrentLanguageFile.ContainsKey("fontname"))
                {
                    var fontName = m_CurrentLanguageFile["fontname"];
                    // The font is taken from the OS only if its name is among the installed fonts
                    // collected in Awake, and it is created at size 32. Otherwise defaultFont is
                    // used.
                    if (m_SystemFontNames.Contains(fontName))
                    {
                        m_CurrentFont = Font.CreateDynamicFontFromOSFont(fontName, 32);
                    }
                    else
                    {
                        m_CurrentFont = defaultFont;
                    }
                }
                else
                {
                    m_CurrentFont = defaultFont;
                }

                if (OnLanguageChange != null)
                {
                    OnLanguageChange(m_CurrentLanguage);
                }
                Debug.Log("Language changes to " + GetLanguageDisplayName(m_CurrentLanguage));
            }
            else
            {
                Debug.Log("Language " + m_CurrentLanguage + " not found");
            }
        }
    }

    public Font currentFont
    {
        get
        {
            return m_CurrentFont;
        }
    }

    public string this[string key]
    {
        get
        {
            if (m_CurrentLanguageFile != null)
            {
                // The reader's indexer throws KeyNotFoundException when the key is missing.
                return m_CurrentLanguageFile[key];
            }

            return string.Empty;
        }
    }

    public Dictionary<string, string> GetAllLanguages()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();

        foreach (var pair in m_L10DisplayNameDic)
        {
            // The map is inverted to display name to file name; two files with the same display
            // name make Add throw.
            dic.Add(pair.Value, pair.Key);
        }

        return dic;
    }

    public string GetLanguageDisplayName(string language)
    {
        //修复.net 与 window 和 mac的语言兼容问题
        if (language == "zh-CN")
        {
            language = "zh-CHS";
        }
        else if (language == "zh-TW")
        {
            language = "zh-CHT";
        }

        if (m_L10DisplayNameDic.ContainsKey(language))
            return m_L10DisplayNameDic[language];

        return "Unkown Language";
    }

    void Awake()
    {
        instance = this;
        rootPath = Application.streamingAssetsPath + "/Language/";
        // Files load before the OS font list is filled, which works because fonts are only
        // consulted when currentLanguage is set.
        LoadAllL10NFiles();

        m_SystemFontNames.Clear();
        m_SystemFontNames.AddRange(Font.GetOSInstalledFontNames());
    }

    public void LoadAllL10NFiles()
    {
        m_L10FileDic.Clear();
        m_L10DisplayNameDic.Clear();

        string[] languageFiles = AndroidAPI.GetStreamingAssetsFiles("Language");
        Debug.Log("Find " + languageFiles.Length + "language files");
        for (int i = 0; i < languageFiles.Length; i++)
        {
            var file = languageFiles[i];
            // The first empty entry stops the loop, and any entries after it are ignored.
            if (string.IsNullOrEmpty(file)) break;
            var fileName = rootPath + file;
            // The reader is built before the culture check, so every listed file is read, and a
            // read error escapes the loop.
            ConfigFileReader reader = new ConfigFileReader(fileName);
            string displayName = "Unkown Language";
            System.Globalization.CultureInfo culture = null;
            try
            {
                // Names that are not cultures throw here and the file is skipped; "en-US" passes,
                // "readme.txt" does not.
                culture = new System.Globalization.CultureInfo(file);
            }
            catch
            {
                continue;
            }
            try
            {
                // The displayName key is optional; without it the culture's NativeName is used.
                displayName = reader["displayName"];
            }
            catch (KeyNotFoundException)
            {
                displayName = culture.NativeName;
            }

            m_L10FileDic.Add(file, reader);
            m_L10DisplayNameDic.Add(file, displayName);

            if (m_L10FileDic.Count <= 0)
            {
                Debug.LogError("There must be at least one language file at " + rootPath);
            }
        }
    }
}
