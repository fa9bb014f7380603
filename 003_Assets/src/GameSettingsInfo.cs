/*
 * Holds the game's settings as public properties, each tagged with a default value, and stores
 * them through a key-value config reader keyed by property name using reflection. Default builds
 * one instance from the attributes the first time it is read. Current reads the settings file once
 * and caches it; while the file is absent it makes sure the folder exists and builds a fresh
 * default instance instead. Save writes each attributed, non-obsolete property's ToString() text
 * to the reader and saves it. ReadFile parses each stored string back into the property's type,
 * and falls back to the attribute default, writing it back, when a value is empty or fails to
 * parse.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;
using System.Reflection;

/// <summary>
/// 默认值特性
/// </summary>
public class DefaultValueAttribute : Attribute
{
    /// <summary>
    /// The stored value is passed to PropertyInfo.SetValue unchanged, so its runtime type must fit
    /// the property, e.g. DefaultValue(100) on an int property or KeyCode.S on a KeyCode property.
    /// </summary>
    public DefaultValueAttribute(object value)
    {
        defaultValue = value;
    }
    public object defaultValue { get; private set; }
}
/// <summary>
/// 游戏设置信息
/// </summary>
public class GameSettingsInfo
{
    static GameSettingsInfo m_Default;
    static GameSettingsInfo m_Current;

    public static GameSettingsInfo Default
    {
        get
        {
            // CreateDefault always targets the current settings path and calls Save, so the first
            // read of Default also writes that file through the reader.
            return m_Default ?? (m_Default = CreateDefault());
        }
    }

    public static GameSettingsInfo Current
    {
        get
        {
            // File existence is checked on every get. While the file is absent, each access builds
            // a new default instance and replaces any cached one. Once the file exists, only the
            // first access reads it and later accesses return the cache.
            if (File.Exists(GameConfig.CURRENT_SETTINGS_FILE_PATH))
            {
                if (m_Current == null)
                {
                    Debug.Log("读取当前设置文件");
                    m_Current = ReadFile(GameConfig.CURRENT_SETTINGS_FILE_PATH);
                }
            }
            else
            {
                Debug.Log("当前设置文件不存在，使用默认设置");
                // The directory is created here so that later saves to this path have a folder to
                // write into.
                string _dirPath = Path.GetDirectoryName(GameConfig.CURRENT_SETTINGS_FILE_PATH);
                if (!Directory.Exists(_dirPath))
                {
                    Directory.CreateDirectory(_dirPath);
                }
                m_Current = CreateDefault();
            }
            return m_Current;
        }
        set
        {
            // Assigning a new value replaces the cache and persists it immediately.
            m_Current = value;
            m_Current.Save();
        }
    }

    //全部设置

    /// <summary>
    /// 存放目录
    /// </summary>
    public string filePath { get; private set; }

    #region 声音

    [DefaultValue(100)]
    public int mainVolume
    {
        get;
        set;
    }
    [DefaultValue(100)]
    public int BGMVolume
    {
        get;
        set;
    }
    [DefaultValue(100)]
    public int SEVolume
    {
        get;
        set;
    }

    [DefaultValue(false)]
    public bool isMute
    {
        get;
        set;
    }
    #endregion

    [DefaultValue("zh-CHS")]
    public string language
    {
        get;
        set;
    }
    [DefaultValue(MouseButton.MouseRight)]
    public MouseButton movementButton
    {
        get;
        set;
    }

    [DefaultValue(KeyCode.S)]
    public KeyCode skillKey
    {
        get;
        set;
    }
    [DefaultValue(KeyCode.R)]
    public KeyCode reviveKey
    {
        get;
        set;
    }

    [DefaultValue(KeyCode.Q)]
    public KeyCode switchPlayerKey
    {
        get;
        set;
    }

    [DefaultValue(1280)]
    public int screenWidth
    {
        get;
        set;
    }
    [DefaultValue(720)]
    public int screenHeight
    {
        get;
        set;
    }

    /// <summary>
    /// collectionPanelKey and scorePanelKey both default to Tab.
    /// </summary>
    [DefaultValue(KeyCode.Tab)]
    public KeyCode collectionPanelKey
    {
        get;
        set;
    }
    [DefaultValue(KeyCode.Tab)]
    public KeyCode scorePanelKey
    {
        get;
        set;
    }
    /// <summary>
    /// 场景互动键
    /// </summary>
    [DefaultValue(KeyCode.E)]
    public KeyCode sceneInteractiveKey
    {
        get;
        set;
    }

    /// <summary>
    /// 空格键停下
    /// </summary>
    [DefaultValue(KeyCode.Space)]
    public KeyCode stopKey
    {
        get;
        set;
    }

    [DefaultValue(KeyCode.LeftControl)]
    public KeyCode headlightKey
    {
        get;
        set;
    }

    [DefaultValue(ControlMode.MouseMove)]
    public ControlMode controlMode
    {
        get;
        set;
    }
    [DefaultValue(false)]
    public bool isFullScreen { get; set; }
    [DefaultValue(KeyCode.F)]
    public KeyCode secondSkillKey { get; set; }

    /// <summary>
    /// Has no backing field and reads and writes QualitySettings directly. It reads true only when
    /// vSyncCount is exactly 1, so a count of 2 reads as false.
    /// </summary>
    [DefaultValue(false)]
    public bool isVerAsyn
    {
        get
        {
            return QualitySettings.vSyncCount == 1;
        }
        set
        {
            QualitySettings.vSyncCount = value ? 1 : 0;
        }
    }
    /// <summary>
    /// Any non-zero sample count reads as true, and setting true always selects 4 samples.
    /// </summary>
    [DefaultValue(false)]
    public bool antiAliasing
    {
        get
        {
            return QualitySettings.antiAliasing != 0;
        }
        set
        {
            QualitySettings.antiAliasing = value ? 4 : 0;
        }
    }

    /// <summary>
    /// Lists every public instance property, filePath included, as "name value" with one property
    /// per line.
    /// </summary>
    public override string ToString()
    {
        StringBuilder _sb = new StringBuilder();
        PropertyInfo[] _properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (var _item in _properties)
        {
            _sb.Append(_item.Name);
            _sb.Append(" ");
            _sb.Append(_item.GetValue(this, null));
            _sb.Append("\n");
        }
        return _sb.ToString();
    }

    /// <summary>
    /// Properties keep their type defaults until ReadFile or CreateDefault fills them in.
    /// </summary>
    public GameSettingsInfo(string filePath)
    {
        this.filePath = filePath;
        file = new ConfigFileReader(filePath);
    }

    public ConfigFileReader file;
    /// <summary>
    /// 保存
    /// </summary>
    public void Save()
    {
        // filePath has no DefaultValue, so it is never written, and anything marked Obsolete is
        // skipped as well.
        PropertyInfo[] _properties = GetType().GetProperties(BindingFlags.Public
      | BindingFlags.Instance);
        foreach (var item in _properties)
        {
            object[] obj = item.GetCustomAttributes(typeof(ObsoleteAttribute), false);
            if (obj.Length > 0)
            {//忽略丢弃的属性
                continue;
            }
            object[] _defaultArray = item.GetCustomAttributes(typeof(DefaultValueAttribute), false);
            if (_defaultArray.Length > 0)
            {
                object _value = item.GetValue(this, null);
                // Values are stored as ToString text, for example enums as names ("S") and bools
                // as "True"/"False". ReadFile converts them back with UnityExtendAPI.Format and
                // the property type.
                string _valueStr = _value.ToString();
                file[item.Name] = _valueStr;
            }
        }
        file.Save();
        Debug.Log("设置文件保存成功");
    }

    public static GameSettingsInfo ReadFile(string fileName)
    {
        GameSettingsInfo _info = new GameSettingsInfo(fileName);

        PropertyInfo[] _properties = _info.GetType().GetProperties(BindingFlags.Public
       | BindingFlags.Instance);

        // Once any default has been written back, isChange stays true, so the file is saved after
        // that property and again after every later one.
        bool isChange = false;
        foreach (var item in _properties)
        {
            try
            {
                string _str = _info.file[item.Name];
                // A missing or empty entry takes the attribute default and writes it back to the
                // reader.
                if (string.IsNullOrEmpty(_str))
                {//文本为空
                    object _value = GetDefaultValue(item.Name);
                    item.SetValue(_info, _value, null);
                    _info.file[item.Name] = _value.ToString();
                    isChange = true;
                }
                else
                {
                    object _value = UnityExtendAPI.Format(_str, item.PropertyType);
                    item.SetValue(_info, _value, null);
                }
            }
            catch
            {
                // Any failure to parse or set falls back to the default. If the property has no
                // default, it is left as it was.
                object _value = GetDefaultValue(item.Name);
                if (_value != null)
                {
                    item.SetValue(_info, _value, null);
                    _info.file[item.Name] = _value.ToString();
                    isChange = true;
                }
            }
            if (isChange)
            {
                _info.file.Save();
            }
        }
        return _info;
    }

    /// <summary>
    /// 创建默认值
    /// </summary>
    public static GameSettingsInfo CreateDefault()
    {
        // Counts attributes whose default is null and collects their names for the log line.
        int _nullCount = 0;
        string _info = string.Empty;
        GameSettingsInfo _file = new GameSettingsInfo(GameConfig.CURRENT_SETTINGS_FILE_PATH);
        PropertyInfo[] _properties = _file.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (var item in _properties)
        {
            object[] _defaultArray = item.GetCustomAttributes(typeof(DefaultValueAttribute), false);
            object _value = null;
            if (_defaultArray.Length > 0)
            {
                DefaultValueAttribute _defaultValu = (DefaultValueAttribute)_defaultArray[0];
                _value = _defaultValu.defaultValue;
                if (_value == null)
                {
                    _nullCount++;
                    _info += item.Name + " ";
                }
                // Setting through the property means isVerAsyn and antiAliasing also change
                // QualitySettings here.
                item.SetValue(_file, _value, null);
                _file.file[item.Name] = _value.ToString();
            }
        }
        Debug.Log("默认设置文件生成成功" + _info);
        _file.Save();
        return _file;
    }

    /// <summary>
    /// Looks the property up by exact public name and returns null for an unknown name or a
    /// property without a DefaultValue.
    /// </summary>
    public static object GetDefaultValue(string propertyName)
    {
        object _value = null;
        PropertyInfo type = typeof(GameSettingsInfo).GetProperty(propertyName);
        if (type == null)
        {
            return null;
        }
        object[] _defaultArray = type.GetCustomAttributes(typeof(DefaultValueAttribute), false);
        if (_defaultArray.Length > 0)
        {
            DefaultValueAttribute _defaultValu = (DefaultValueAttribute)_defaultArray[0];
            _value = _defaultValu.defaultValue;
        }
        return _value;
    }
}
