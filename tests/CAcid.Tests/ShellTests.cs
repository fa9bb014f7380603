/*
 * Drives the game shell end to end through a simulated engine host. Each test calls Game.Start to
 * build the global objects, then pushes frames, key presses and elapsed time through EngineHost
 * and checks the effects on the managers, panels, databases and Steam layer. Static state carries
 * from test to test: GameSettingsInfo.Current, the open DBGameConfig connection, PlayerPrefs and
 * static events. So each test unsubscribes its handlers, and some restore the default settings or
 * close the database before they end. TypeKeys and CloseGameConfig wrap keyboard typing and the
 * database close that several tests need.
 */
using System;
using System.IO;
using Assets.Scripts.Console;
using Assets.Scripts.Framework;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CAcid.Tests
{
    public class ShellTests
    {
        [Fact]
        public void StartMakesGlobalObjectsOnceAndQuitClosesTheDatabases()
        {
            int firstRuns = 0, quits = 0;
            System.Action onFirstRun = () => firstRuns++, onQuit = () => quits++;
            // Setting FirstRun to 1 forces the first-run path. The handler then counting exactly
            // one run, and the flag reading 0 afterwards, shows that Start ran that path once and
            // cleared the flag.
            PlayerPrefs.SetInt("FirstRun", 1);
            GlobalObjectsController.OnApplicationFirstRunEvent += onFirstRun;
            GlobalObjectsController.OnApplicationQuitEvent += onQuit;
            Game.Start();
            // The first-run handler is removed right after Start so no later Start can reach it.
            // The quit handler stays subscribed until the quit frames have run.
            GlobalObjectsController.OnApplicationFirstRunEvent -= onFirstRun;

            Assert.NotNull(GameObject.Find("[GlobalObjects]"));
            Assert.NotNull(AudioManager.instance);
            Assert.Equal(1, firstRuns);
            Assert.Equal(0, PlayerPrefs.GetInt("FirstRun", 1));
            Assert.Equal(PublishMode.Release, GameConfig.publishMode);
            Assert.Equal(LogType.Error, Debug.unityLogger.filterLogType);
            Assert.NotNull(SqliteConnector.DBGameConfig);
            Assert.Equal(GameSettingsInfo.Current.language, L10NManager.instance.currentLanguage);
            Assert.Equal(GameSettingsInfo.Current.BGMVolume, AudioManager.instance.BGMVolume);
            Assert.NotEqual(0, AudioManager.instance.BGMVolume);

            // Quit does not end at once: QuitRequested is still false straight after the call. It
            // only turns true after frames are stepped, by which time the quit event has fired
            // exactly once.
            Application.Quit();
            Assert.False(EngineHost.QuitRequested);
            EngineHost.StepFrames(3);
            GlobalObjectsController.OnApplicationQuitEvent -= onQuit;
            Assert.Equal(1, quits);
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void SettingsFileKeepsItsValuesAndFillsMissingKeysWithDefaults()
        {
            // The file holds only mainVolume. The raw ConfigFileReader check on BGMVolume shows
            // that the missing key was filled with its default and written back into the file, not
            // only into the returned object.
            string path = Path.Combine(Game.PersistentPath, "settings-rule.ini");
            File.WriteAllText(path, "mainVolume=42\r\n");

            var info = GameSettingsInfo.ReadFile(path);

            Assert.Equal(42, info.mainVolume);
            Assert.Equal(GameSettingsInfo.GetDefaultValue("BGMVolume"), info.BGMVolume);
            Assert.Equal(info.BGMVolume.ToString(), new ConfigFileReader(path)["BGMVolume"]);

            // a file read with another separator is written back with it
            File.WriteAllText(path, "mainVolume:42\r\n");
            var colon = new ConfigFileReader(path, ':');
            colon["mainVolume"] = "7";
            colon.Save();
            // Reading the file back with the same ':' separator and finding 7 shows that Save
            // wrote the entry in the form the colon reader parses.
            Assert.Equal("7", new ConfigFileReader(path, ':')["mainVolume"]);
        }

        [Fact]
        public void SwitchToSceneNameShowsTheLoadingScreenThenActivatesTheScene()
        {
            Game.Start();
            // The registered scene builds one marker object when it loads. Finding that marker
            // later proves the scene was really activated.
            EngineHost.RegisterScene("SwitchTarget", () => new GameObject("TargetMarker"));
            int globalEvents = 0;
            Action onSwitched = () => globalEvents++;
            SceneSwitcher.GlobalEvent += onSwitched;
            var switcher = SceneSwitcher.instance;

            switcher.SwitchToSceneName("SwitchTarget");
            // One frame after the call, the loading label is already visible. After three seconds
            // the load is complete: the label reads 100% and is hidden, the previous scene's
            // HomeUIPanel is gone, [GlobalObjects] has survived the switch, and GlobalEvent has
            // fired once.
            EngineHost.Step();
            Assert.True(switcher.loadingLabel.gameObject.activeSelf);
            EngineHost.StepSeconds(3);
            SceneSwitcher.GlobalEvent -= onSwitched;

            Assert.Equal("SwitchTarget", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("TargetMarker"));
            Assert.Null(GameObject.Find("HomeUIPanel"));
            Assert.NotNull(GameObject.Find("[GlobalObjects]"));
            Assert.Equal("100%", switcher.loadingLabel.text);
            Assert.False(switcher.loadingLabel.gameObject.activeSelf);
            Assert.Equal(1, globalEvents);
        }

        [Fact]
        public void SettingsPanelAppliesAndSavesTheSettingsAndRebindsAKey()
        {
            Game.Start();
            var panel = SettingsPanel.instance;
            panel.Show();

            panel.mainVolumeSlider.value = 37;
            panel.languageSelector.value = panel.languageSelector.options.FindIndex(o => o.text == "English");
            // Selecting the skill button and clicking it starts a rebind. The K press stepped in
            // the next frame becomes the new key, and the button's label then shows K.
            EventSystem.current.SetSelectedGameObject(panel.skill.gameObject);
            panel.skill.onClick.Invoke();
            EngineHost.SetKey(KeyCode.K, true);
            EngineHost.Step();
            // Confirm pushes the values into the live managers and writes the settings file read
            // back below. The extra second lets the panel finish before the checks.
            panel.Confirm();
            EngineHost.StepSeconds(1);

            Assert.Equal(37, AudioManager.instance.mainVolume);
            Assert.Equal("en-US", L10NManager.instance.currentLanguage);
            Assert.Equal("K", panel.skill.nameLabel.text);
            var saved = GameSettingsInfo.ReadFile(GameConfig.CURRENT_SETTINGS_FILE_PATH);
            Assert.Equal(37, saved.mainVolume);
            Assert.Equal("en-US", saved.language);
            Assert.Equal(KeyCode.K, saved.skillKey);

            // The mobile panel, started again, keeps the saved language.
            Game.Start();
            // Game.Set assigns the named fields on the hand-built objects. The selector gets its
            // two buttons and display label before it is activated, and the mobile panel gets its
            // toggles and selector before it is activated.
            var selector = Game.Make("Language", typeof(Text), typeof(StringSelector)).GetComponent<StringSelector>();
            foreach (var f in new[] { "m_LeftButton", "m_RightButton" }) Game.Set(selector, f, new GameObject(f).AddComponent<Button>());
            Game.Set(selector, "m_DisplayLabel", selector.GetComponent<Text>());
            selector.gameObject.SetActive(true);
            var mobile = Game.Make("Mobile", typeof(SettingsPanelMobile)).GetComponent<SettingsPanelMobile>();
            mobile.background = new GameObject("Background", typeof(CanvasGroup), typeof(Image)).GetComponent<CanvasGroup>();
            mobile.window = new GameObject("Window").transform;
            foreach (var f in new[] { "m_BGMToggle", "m_SEToggle" }) Game.Set(mobile, f, new GameObject(f).AddComponent<Toggle>());
            Game.Set(mobile, "m_LanguageSelector", selector);
            mobile.gameObject.SetActive(true);
            // After the mobile panel's first frame, the language is still en-US, so starting that
            // panel keeps the language from the saved settings.
            EngineHost.Step();
            Assert.Equal("en-US", L10NManager.instance.currentLanguage);
            // Puts default settings back in memory so later tests do not inherit en-US and a main
            // volume of 37.
            GameSettingsInfo.Current = GameSettingsInfo.CreateDefault();
        }

        [Fact]
        public void ResetSettingsRestoresTheDefaultsAlsoAfterAResetSettingWasEdited()
        {
            Game.Start();
            var panel = SettingsPanel.instance;
            // ResetSettings asks for confirmation through a MessageBox. Clicking OK and waiting
            // half a second lets the box close, because, as the confirm-box test shows, the OK
            // action runs only once the box is hidden.
            void Reset()
            {
                panel.ResetSettings();
                UnityEngine.Object.FindObjectOfType<MessageBox>().okButton.onClick.Invoke();
                EngineHost.StepSeconds(0.5f);
            }

            Reset();
            panel.Show();
            panel.mainVolumeSlider.value = 12;
            panel.Confirm();
            EngineHost.StepSeconds(0.5f);
            // This second reset follows a confirmed edit to 12. The default of 100 must then show
            // in both the slider and GameSettingsInfo.Current.
            Reset();

            Assert.Equal(100, panel.mainVolumeSlider.value);
            Assert.Equal(100, GameSettingsInfo.Current.mainVolume);
        }

        [Fact]
        public void LanguageSwitchUpdatesALabelAlsoAfterTheFilesAreReloaded()
        {
            Game.Start();
            var label = new GameObject("HintLabel", typeof(RectTransform), typeof(Text)).AddComponent<L10NLabel>();
            label.key = "ui_label_hint";
            var l10n = L10NManager.instance;
            l10n.currentLanguage = "en-US";
            // One frame after the language is set, the label has picked up the English text for
            // its key.
            EngineHost.Step();
            Assert.Equal("Hint", label.GetComponent<Text>().text);

            l10n.LoadAllL10NFiles();
            // After the files are reloaded, switching the language still reaches the existing
            // label without a frame step. The request for zh-CN is stored as zh-CHS, the label
            // takes the language's font, and exactly two languages are loaded.
            l10n.currentLanguage = "zh-CN";

            Assert.Equal("zh-CHS", l10n.currentLanguage);
            Assert.Equal("提示", label.GetComponent<Text>().text);
            Assert.Same(l10n.currentFont, label.GetComponent<Text>().font);
            Assert.Equal(2, l10n.GetAllLanguages().Count);
        }

        [Fact]
        public void AudioManagerPlaysAndStopsTheBgmAndPlaysASound()
        {
            Game.Start();
            var audio = AudioManager.instance;
            // Volumes use a 0–100 scale that maps onto the 0–1 range of AudioSource. BGMVolume 80
            // gives player.volume 0.8, and SEVolume 50 gives a sound effect volume of 0.5.
            audio.BGMVolume = 80;
            audio.SEVolume = 50;
            var player = audio.GetComponent<AudioSource>();

            audio.PlayBGM(BGM.EndlessWinter_1);
            // Playing and stopping the BGM are checked only after time has been stepped. After the
            // stop, the source is silent and currentBGM is null.
            EngineHost.StepSeconds(1.5f);
            Assert.True(player.isPlaying);
            Assert.Equal("EndlessWinter_1", audio.currentBGM.name);
            Assert.Equal(0.8f, player.volume, 3);

            audio.StopBGM();
            EngineHost.StepSeconds(1);
            Assert.False(player.isPlaying);
            Assert.Null(audio.currentBGM);

            // Play2DSE returns a source that is already playing, with its clip and volume set,
            // without any frame being stepped.
            var se = audio.Play2DSE(SE.find);
            Assert.Equal("find", se.clip.name);
            Assert.Equal(0.5f, se.volume, 3);
            Assert.True(se.isPlaying);
        }

        [Fact]
        public void ConsoleRunsATypedCommandShowsItsResultAndShowsLogsWhileLogToView()
        {
            Game.Start();
            var console = ConsoleWindow.instance;

            // The backquote key opens the console. The second line ends in a newline, which
            // TypeKeys turns into Return to submit the command.
            TypeKeys("`");
            TypeKeys("settargetframe 240\n");

            Assert.True(console.isVisible);
            // The command asks for 240 but the result is 120, so the frame target is capped at
            // 120. The lower-case command name also matches SetTargetFrame, used elsewhere.
            Assert.Equal("targetFrame------>120", console.messages[^1]);
            Assert.Equal(120, Application.targetFrameRate);
            TypeKeys("togglefpsdisplay\n");
            Assert.Equal("FPS show------>True", console.messages[^1]);
            // The error logged before logToView is switched on must not reach the console. The one
            // logged afterwards must appear, prefixed with a red [Error] tag.
            Debug.LogError("hidden");
            GameFramework.instance.logToView = true;
            Debug.LogError("shown");
            Assert.DoesNotContain(console.messages, m => m.Contains("hidden"));
            Assert.Contains(console.messages, m => m.StartsWith("<color=red>[Error]</color>shown"));
        }

        [Fact]
        public void AchievementsAndStatsGoThroughSteamAndResetOnClickClearsThemAfterConfirm()
        {
            Game.Start();
            new GameObject("KeysListener").AddComponent<MultiKeysListener>();
            var reset = new GameObject("ResetButton").AddComponent<ResetAllAchievementOnClick>();
            // The persona name is changed and then changed back. The handler keeps only the last
            // name it was given, so it must end up holding the old name.
            string newName = null, oldName = SteamFriends.GetPersonaName();
            Action<string> onName = name => newName = name;
            SteamConnector.OnNameChanged += onName;
            SteamFriends.SetPersonaName("Renamed");
            SteamFriends.SetPersonaName(oldName);
            SteamConnector.OnNameChanged -= onName;
            Assert.Equal(oldName, newName);

            var keys = new[] { KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.F };
            // A, S, D and F are held together for one frame, which unlocks ACH_HITKEYBOARD through
            // MultiKeysListener. They are released afterwards so no later frame sees them still
            // held.
            foreach (var key in keys) EngineHost.SetKey(key, true);
            EngineHost.Step();
            foreach (var key in keys) EngineHost.SetKey(key, false);
            // SetIntStat to 1, then AddIntStat of 2, gives 1 + 2 = 3.
            SteamConnector.SetIntStat(Stat.CLICK_COUNT, 1);
            SteamConnector.AddIntStat(Stat.CLICK_COUNT, 2);
            Assert.True(SteamUserStats.GetAchievement("ACH_HITKEYBOARD", out bool hit) && hit);
            Assert.Equal(3, SteamConnector.GetIntStat(Stat.CLICK_COUNT));

            // The click opens a confirm box. Only after OK is pressed and the box has closed are
            // the achievement cleared and the stat back at 0.
            reset.OnPointerClick(null);
            EngineHost.Step();
            UnityEngine.Object.FindObjectOfType<MessageBox>().okButton.onClick.Invoke();
            EngineHost.StepSeconds(0.5f);
            Assert.True(SteamUserStats.GetAchievement("ACH_HITKEYBOARD", out hit) && !hit);
            Assert.Equal(0, SteamConnector.GetIntStat(Stat.CLICK_COUNT));
        }

        [Fact]
        public void VersionCodeLabelShowsTheLatestChangeLogOfTheDatabase()
        {
            Game.Start();
            // AddChangeLog adds version 9.9.9. The label reads the newest entry in its first frame
            // and shows it followed by the publish mode, so the text is already set before the
            // database is closed.
            Assert.True(GameConfig.AddChangeLog("9.9.9", "test entry"));
            var label = new GameObject("VersionCodeLabel", typeof(RectTransform), typeof(Text)).AddComponent<VersionCodeLabel>();
            EngineHost.Step();
            CloseGameConfig();

            Assert.Equal("9.9.9 Release", label.GetComponent<Text>().text);
        }

        [Fact]
        public void ConfirmBoxRunsTheOkActionOnceHiddenAndHintShowsItsText()
        {
            Game.Start();
            int oks = 0, cancels = 0;
            MessageBox.ShowConfirm("Title", "Sure?", () => oks++, () => cancels++);
            EngineHost.StepSeconds(0.5f);
            var box = UnityEngine.Object.FindObjectOfType<MessageBox>();
            Assert.Equal("Sure?", box.contentLabel.text);

            box.okButton.onClick.Invoke();
            // The second click must not run the action a second time. The action does not run at
            // click time either: it runs once, only after the box has hidden. The box is then
            // destroyed, which Unity's overloaded == reports as null.
            box.okButton.onClick.Invoke();
            Assert.Equal(0, oks);
            EngineHost.StepSeconds(0.5f);
            Assert.Equal(1, oks);
            Assert.Equal(0, cancels);
            Assert.True(box == null);

            MessageBox.ShowHint("Hint", "Done");
            // ShowHint builds its box at once, with no frame step, and that box has no cancel
            // button.
            box = UnityEngine.Object.FindObjectOfType<MessageBox>();
            Assert.Equal("Done", box.contentLabel.text);
            Assert.Null(box.cancelButton);
        }

        [Fact]
        public void CollectionManagerReadsTheCsvAndKeepsAFoundCollection()
        {
            Game.Start();
            // Achievements are cleared first, so ACH_GET_ONE_COLLECTION can only be unlocked by
            // the pickup below.
            SteamConnector.ResetAllAchievements();
            new GameObject("ActionGroupController").AddComponent<ActionGroupController>();
            var manager = new GameObject("CollectionManager").AddComponent<CollectionManager>();
            // After one frame, the manager has read its CSV of three collections. Collection 2
            // maps to the word key collection_word_2.
            EngineHost.Step();
            Assert.Equal(3, manager.AllCollectionModels.Count);
            Assert.Equal("collection_word_2", manager.FindCollectionModelById(2).showWordKey);

            int found = 0;
            Action<int> onCount = count => found = count;
            CollectionManager.OnCollectionCountChange += onCount;
            // Taking collection 2 raises the found count to 1. A JSON round trip of the returned
            // model keeps its ID and its NewGet state.
            var model = manager.PlayerGetCollection(2);
            CollectionManager.OnCollectionCountChange -= onCount;
            var saved = new CollectionModel();
            saved.LoadFromJsonData(model.SaveToJsonData());

            Assert.Equal(1, found);
            Assert.True(SteamUserStats.GetAchievement("ACH_GET_ONE_COLLECTION", out bool got) && got);
            Assert.Equal(2, saved.collectionID);
            Assert.Equal(CollectionState.NewGet, saved.CollectionState);
        }

        [Fact]
        public void ConsoleAnswersBadArgumentsAndUnknownCommandsWithoutRunning()
        {
            Game.Start();
            var console = ConsoleWindow.instance;
            // The rate starts at 30, so the final check proves that none of the rejected commands
            // changed it. A non-numeric argument and a missing argument both get the
            // wrong-arguments reply; an unknown name gets its own reply.
            Application.targetFrameRate = 30;

            console.ExecuteCommand("SetTargetFrame fast");
            Assert.StartsWith("Wrong arguments for SetTargetFrame", console.messages[^1]);
            console.ExecuteCommand("SetTargetFrame");
            Assert.StartsWith("Wrong arguments for SetTargetFrame", console.messages[^1]);
            console.ExecuteCommand("Fly 3");
            Assert.Equal("Unknown command: Fly", console.messages[^1]);
            Assert.Equal(30, Application.targetFrameRate);
        }

        [Fact]
        public void SqliteConnectorBindsUpdateValuesAndCopiesTheDatabaseAgainOnceChanged()
        {
            Game.Start();
            // The value contains quotes and SQL text. Getting it back unchanged shows that
            // UpdateValues and ReadTable bind values as parameters instead of splicing them into
            // the statement.
            const string info = "it's'; DROP TABLE ChangeLogList; --";
            var db = SqliteConnector.DBGameConfig;
            db.UpdateValues("ChangeLogList", new[] { "info" }, new[] { info }, "versionCode", "=", "0.1.0");
            var reader = db.ReadTable("ChangeLogList", new[] { "info" }, new[] { "versionCode" }, new[] { "=" }, new[] { "0.1.0" });
            Assert.True(reader.Read());
            Assert.Equal(info, reader.GetString(0));
            CloseGameConfig();

            var original = File.ReadAllBytes(SqliteConnector.DB_ROOT_PATH + "GameConfig.db");
            var copy = SqliteConnector.DB_COPY_PATH + "GameConfig.db";
            // After the close, the copy differs from the root database because of the update.
            // Reading latestChangeLog reopens the database, which copies the root file over again:
            // the bytes then match, and the version is back to 0.2.0.
            Assert.NotEqual(original, File.ReadAllBytes(copy));
            Assert.Equal("0.2.0", GameConfig.latestChangeLog.versionCode);
            Assert.Equal(original, File.ReadAllBytes(copy));
        }

        // Closes the game config database as the quit does, so that the next use copies it again.
        static void CloseGameConfig()
        {
            SqliteConnector.DBGameConfig.CloseConnection();
            SqliteConnector.DBGameConfig = null;
        }

        // Types the text on the keyboard, one key press a character, in one frame.
        static void TypeKeys(string text)
        {
            foreach (char c in text)
            {
                // A newline maps to Return. Any other character is cast straight to a KeyCode,
                // which fits lower-case letters, digits, space and backquote, because those
                // KeyCode values equal their character codes.
                var key = c == '\n' ? KeyCode.Return : (KeyCode)c;
                EngineHost.SetKey(key, true);
                // Each key is pressed and released before the single Step, so every character
                // registers as a key-down within the same frame.
                EngineHost.SetKey(key, false);
            }
            EngineHost.Step();
        }
    }
}
