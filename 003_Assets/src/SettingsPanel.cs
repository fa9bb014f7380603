/*
 * Desktop settings dialog covering audio, display, language and key bindings, backed by
 * GameSettingsInfo.Current. Start wires the controls, fills the resolution and language dropdowns,
 * and loads the current settings into the UI and the screen. Audio, vsync and anti-aliasing
 * toggles apply at once through their listeners. Language and resolution apply only on Confirm.
 * Hide, which Confirm ends in, writes every control back into the settings, saves them and
 * refreshes player input, while Cancel restores the UI from the stored settings without saving.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

public class SettingsPanel : FullScreenDialogBase
{
    public static SettingsPanel instance { get; private set; }

    [Header("主要设置")]
    public CustomSlider mainVolumeSlider;
    public CustomSlider BGMVolumeSlider;
    public CustomSlider SEVolumeSlider;
    public Toggle muteSwitch;
    public Dropdown resolutionSelector;
    public Dropdown languageSelector;
    public Toggle fullScreenSwitch;
    public Toggle verSyncSwitch;
    public Toggle antiAliasingSwitch;

    [Header("操作设置")]
    public Toggle controlModeSwitch;
    public Toggle movementSwitch;
    public ModifyKeyButton left;
    public ModifyKeyButton right;
    public ModifyKeyButton forward;
    public ModifyKeyButton skill;
    public ModifyKeyButton revive;
    public ModifyKeyButton switchPlayer;
    public ModifyKeyButton sceneInteractive;
    public ModifyKeyButton collectionTab;
    public ModifyKeyButton scoreTab;
    public ModifyKeyButton stop;
    public ModifyKeyButton headlight;

    /// <summary>
    /// Maps each language's display name, as shown in the dropdown, to the language code given to
    /// L10NManager.
    /// </summary>
    private Dictionary<string, string> m_LanguageDic = new Dictionary<string, string>();
    /// <summary>
    /// Remembers the last confirmed resolution index so Cancel can put the dropdown back, and
    /// starts at the first entry.
    /// </summary>
    private int m_TempResolutionIndex = 0;
    /// <summary>
    /// Kept in the same order as the resolution dropdown's options, so a dropdown index can be used
    /// directly as an index here.
    /// </summary>
    List<Resolution> m_UsableResolutions = new List<Resolution>();

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        InitView();
    }


    private void InitView()
    {
        mainVolumeSlider.onValueChanged.AddListener((float value) =>
        {
            AudioManager.instance.mainVolume = (int)value;
        });
        mainVolumeSlider.onValueChanged.Invoke(0.6f);

        BGMVolumeSlider.onValueChanged.AddListener((float value) =>
        {
            AudioManager.instance.BGMVolume = (int)value;
        });
        SEVolumeSlider.onValueChanged.AddListener((float value) =>
        {
            AudioManager.instance.SEVolume = (int)value;
        });
        muteSwitch.onValueChanged.AddListener((bool isOn) =>
        {
            AudioManager.instance.isMute = isOn;
        });
        verSyncSwitch.onValueChanged.AddListener((bool isOn) =>
        {
            QualitySettings.vSyncCount = isOn ? 1 : 0;//垂直同步
        });
        /*抗锯齿设置*/
        antiAliasingSwitch.onValueChanged.AddListener((bool isOn) =>
        {
            QualitySettings.antiAliasing = isOn ? 4 : 0;//抗锯齿
        });


        controlModeSwitch.onValueChanged.AddListener((bool value) =>
        {

        });

        resolutionSelector.ClearOptions();
        m_UsableResolutions.Clear();
        List<string> optionsName = new List<string>();
        var miniRes = new Resolution { width = 960, height = 540 };
        // 960×540 is always offered first, even when the display does not list it.
        m_UsableResolutions.Add(miniRes);
        var miniName = miniRes.width + "×" + miniRes.height;
        optionsName.Add(miniName);
        foreach (var res in Screen.resolutions)
        {
            // Screen.resolutions can list the same size several times, for example once per
            // refresh rate, so only the first entry for each width and height is kept.
            if (!m_UsableResolutions.Any(r => r.width == res.width && r.height == res.height))
            {
                m_UsableResolutions.Add(res);
                var theName = res.width + "×" + res.height;
                optionsName.Add(theName);
            }
        }
        resolutionSelector.AddOptions(optionsName);

        languageSelector.ClearOptions();
        List<Dropdown.OptionData> languages = new List<Dropdown.OptionData>();
        m_LanguageDic = L10NManager.instance.GetAllLanguages();
        int languageCount = m_LanguageDic.Count;
        string[] languageNames = new string[languageCount];
        // Dropdown entries come from the dictionary keys, that is the display names, in the
        // dictionary's own order.
        m_LanguageDic.Keys.CopyTo(languageNames, 0);
        for (int i = 0; i < languageCount; i++)
        {
            languages.Add(new Dropdown.OptionData(languageNames[i]));
        }
        languageSelector.AddOptions(languages);

        ConfigUIWithGameSettingsInfo(GameSettingsInfo.Current);
    }

    public void ConfigUIWithGameSettingsInfo(GameSettingsInfo settings)
    {
        mainVolumeSlider.value = settings.mainVolume;
        BGMVolumeSlider.value = settings.BGMVolume;
        SEVolumeSlider.value = settings.SEVolume;
        AudioManager.instance.isMute = settings.isMute;
        muteSwitch.isOn = settings.isMute;
        // Finds the dropdown entry whose text matches the stored size, built the same way as the
        // option names above.
        resolutionSelector.value = resolutionSelector.options.FindIndex((Dropdown.OptionData data) =>
        {
            return data.text == settings.screenWidth + "×" + settings.screenHeight;
        });
        languageSelector.value = languageSelector.options.FindIndex((Dropdown.OptionData data) =>
        {
            // The stored language code is turned back into its display name to find the matching
            // entry.
            var displayName = L10NManager.instance.GetLanguageDisplayName(settings.language);
            return data.text == displayName;
        });

        L10NManager.instance.currentLanguage = settings.language;

        // When the toggle is on, the control mode is mouse movement, and when the movement toggle
        // is on, the right mouse button is used; SaveSettings maps these back the same way.
        controlModeSwitch.isOn = settings.controlMode == ControlMode.MouseMove ? true : false;
        movementSwitch.isOn = settings.movementButton == MouseButton.MouseLeft ? false : true;
        skill.keyCode = settings.skillKey;
        stop.keyCode = settings.stopKey;
        headlight.keyCode = settings.headlightKey;
        revive.keyCode = settings.reviveKey;
        switchPlayer.keyCode = settings.switchPlayerKey;
        fullScreenSwitch.isOn = settings.isFullScreen;
        settings.isVerAsyn = settings.isVerAsyn;//垂直同步
        verSyncSwitch.isOn = settings.isVerAsyn;
        collectionTab.keyCode = settings.collectionPanelKey;
        scoreTab.keyCode = settings.scorePanelKey;
        sceneInteractive.keyCode = settings.sceneInteractiveKey;
        antiAliasingSwitch.isOn = settings.antiAliasing;//抗锯齿

        ScreenManager.currentResolution = new Resolution
        {
            width = settings.screenWidth,
            height = settings.screenHeight
        };
        // Loading settings applies the stored resolution and full-screen flag to the screen right
        // away, at 60 Hz.
        Screen.SetResolution(settings.screenWidth, settings.screenHeight, settings.isFullScreen, 60);
    }

    public override void Confirm()
    {
        // The selected entry's display text is turned back into a language code through the
        // dictionary.
        var selectedLanguage = m_LanguageDic[languageSelector.options[languageSelector.value].text];
        L10NManager.instance.currentLanguage = selectedLanguage;

        ScreenManager.currentResolution = m_UsableResolutions[resolutionSelector.value];
        m_TempResolutionIndex = resolutionSelector.value;

        // The new resolution is applied with the current full-screen state, and a change of
        // full-screen mode is handled separately below.
        Screen.SetResolution(ScreenManager.currentResolution.width, ScreenManager.currentResolution.height, Screen.fullScreen, 60);

        // Outside the editor a full-screen change needs the user to agree, and declining puts the
        // toggle back to the real state. Both answers, and the no-change path, end in Hide, which
        // saves.
        if (fullScreenSwitch.isOn != Screen.fullScreen && !Application.isEditor)
        {
            var mode = fullScreenSwitch.isOn ? "全屏" : "窗口";
            MessageBox.ShowConfirm("显示模式切换", "切换为" + mode + "显示模式？", () =>
            {
                Screen.fullScreen = fullScreenSwitch.isOn;
                Hide();
            }, () =>
            {
                fullScreenSwitch.isOn = Screen.fullScreen;
                Hide();
            });
        }
        else
        {
            fullScreenSwitch.isOn = Screen.fullScreen;
            Hide();
        }
    }

    public override void Cancel()
    {
        fullScreenSwitch.isOn = Screen.fullScreen;
        resolutionSelector.value = m_TempResolutionIndex;
        // This calls the base Hide, not the override, so SaveSettings does not run. The UI is
        // reloaded from the stored settings once hiding finishes, dropping unconfirmed edits.
        base.Hide(() =>
        {
            this.ConfigUIWithGameSettingsInfo(GameSettingsInfo.Current);
        });
    }

    public void ResetSettings()
    {
        // Resetting replaces the current settings with defaults and reloads the UI, but saves
        // nothing until the panel is hidden.
        MessageBox.ShowConfirm(L10NManager.instance["ui_label_hint"], L10NManager.instance["ui_label_settings_reset"] + "?", () =>
        {
            GameSettingsInfo.Current = GameSettingsInfo.CreateDefault();
            this.ConfigUIWithGameSettingsInfo(GameSettingsInfo.Current);
        }, null);
    }

    public override void Hide()
    {
        base.Hide();
        SaveSettings();
    }

    private void SaveSettings()
    {
        var info = GameSettingsInfo.Current;

        info.mainVolume = (int)mainVolumeSlider.value;
        info.BGMVolume = (int)BGMVolumeSlider.value;
        info.SEVolume = (int)SEVolumeSlider.value;
        info.isMute = muteSwitch.isOn;
        // The caption shows the display name, which the dictionary turns into the stored language
        // code.
        info.language = m_LanguageDic[languageSelector.captionText.text];
        info.movementButton = movementSwitch.isOn ? MouseButton.MouseRight : MouseButton.MouseLeft;
        info.controlMode = controlModeSwitch.isOn ? ControlMode.MouseMove : ControlMode.AxisMove;
        info.skillKey = skill.keyCode;
        info.stopKey = stop.keyCode;
        info.headlightKey = headlight.keyCode;
        info.reviveKey = revive.keyCode;
        info.switchPlayerKey = switchPlayer.keyCode;
        // The resolution saved is the one last applied through Confirm or
        // ConfigUIWithGameSettingsInfo, not whatever the dropdown shows.
        info.screenWidth = ScreenManager.currentResolution.width;
        info.screenHeight = ScreenManager.currentResolution.height;
        info.isFullScreen = fullScreenSwitch.isOn;
        info.isVerAsyn = verSyncSwitch.isOn;
        info.scorePanelKey = scoreTab.keyCode;
        info.sceneInteractiveKey = sceneInteractive.keyCode;
        info.collectionPanelKey = collectionTab.keyCode;
        info.antiAliasing = antiAliasingSwitch.isOn;

        info.Save();

        // The input manager is only present in some scenes, and when it is, it reloads its
        // controls from the settings just saved.
        if (PlayerActionInputManager.instance != null)
        {
            PlayerActionInputManager.instance.SetControl();
        }
    }
}
