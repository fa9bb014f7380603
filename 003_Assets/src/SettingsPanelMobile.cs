/*
 * Mobile settings panel offering only music on/off, sound effects on/off and language. Init fixes
 * several quality, frame-rate, control-mode and volume values, then ties each toggle and the
 * language selector to both AudioManager or L10NManager and GameSettingsInfo.Current. Changes take
 * effect right away but are saved to storage only when the panel is hidden.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingsPanelMobile : FullScreenDialogBase
{
    public static SettingsPanelMobile instance { get; private set; }

    [SerializeField]
    private Toggle m_BGMToggle;
    [SerializeField]
    private Toggle m_SEToggle;
    [SerializeField]
    private StringSelector m_LanguageSelector;

    private Dictionary<string, string> m_LanguageDic = new Dictionary<string, string>();

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        Init();
    }


    private void Init()
    {
        //关闭垂直同步
        QualitySettings.vSyncCount = 0;
        //开启抗锯齿
        QualitySettings.antiAliasing = 2;
        // Mobile always uses axis movement and full master volume, whatever the stored settings
        // say.
        Application.targetFrameRate = 30;

        GameSettingsInfo.Current.controlMode = ControlMode.AxisMove;

        AudioManager.instance.mainVolume = 100;
        AudioManager.instance.isMute = false;

        // Stored volumes are treated as on/off: any value above 0 counts as on, and the toggle
        // writes back only 100 or 0.
        bool BGM_flag = GameSettingsInfo.Current.BGMVolume > 0;
        AudioManager.instance.isBGMOn = BGM_flag;
        m_BGMToggle.onValueChanged.AddListener((flag) =>
        {
            AudioManager.instance.isBGMOn = flag;
            GameSettingsInfo.Current.BGMVolume = flag? 100:0;
        });
        // The listener is attached before isOn is set, so if this changes the toggle's state the
        // listener runs and the stored volume becomes 100 or 0; a stored 40, for example, would
        // become 100.
        m_BGMToggle.isOn = BGM_flag;

        bool SE_flag = GameSettingsInfo.Current.SEVolume > 0;
        AudioManager.instance.isSEOn = SE_flag;
        m_SEToggle.onValueChanged.AddListener((flag) =>
        {
            AudioManager.instance.isSEOn = flag;
            GameSettingsInfo.Current.SEVolume = flag ? 100 : 0;
        });
        m_SEToggle.isOn = SE_flag;

        m_LanguageDic = L10NManager.instance.GetAllLanguages();
        int languageCount = m_LanguageDic.Count;
        string[] languageNames = new string[languageCount];
        m_LanguageDic.Keys.CopyTo(languageNames, 0);
        for (int i = 0; i < languageCount; i++)
        {
            m_LanguageSelector.options.Add(languageNames[i]);
        }
        var currentLanguage = GameSettingsInfo.Current.language;
        // Stored region codes zh-CN and zh-TW are rewritten to zh-CHS and zh-CHT before looking up
        // the display name and setting the language.
        if (currentLanguage == "zh-CN")
        {
            currentLanguage = "zh-CHS";
        }
        else if(currentLanguage == "zh-TW")
        {
            currentLanguage = "zh-CHT";
        }
        m_LanguageSelector.value = L10NManager.instance.GetLanguageDisplayName(currentLanguage);
        L10NManager.instance.currentLanguage = currentLanguage; 
        // This listener is attached after the initial value is set, so the startup selection does
        // not write back into the settings.
        m_LanguageSelector.onValueChanged.AddListener((value) =>
        {
            var selectedLanguage = m_LanguageDic[value];
            L10NManager.instance.currentLanguage = selectedLanguage;
            GameSettingsInfo.Current.language = selectedLanguage;
        });

    }

    public override void Hide()
    {
        // Settings are saved before the base class hides the panel.
        GameSettingsInfo.Current.Save();
        base.Hide();
    }
}
