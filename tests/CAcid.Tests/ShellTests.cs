using System.IO;
using UnityEngine;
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
            PlayerPrefs.SetInt("FirstRun", 1);
            GlobalObjectsController.OnApplicationFirstRunEvent += onFirstRun;
            GlobalObjectsController.OnApplicationQuitEvent += onQuit;
            Game.Start();
            GlobalObjectsController.OnApplicationFirstRunEvent -= onFirstRun;

            Assert.NotNull(GameObject.Find("[GlobalObjects]"));
            Assert.NotNull(AudioManager.instance);
            Assert.Equal(1, firstRuns);
            Assert.Equal(0, PlayerPrefs.GetInt("FirstRun", 1));
            Assert.Equal(PublishMode.Release, GameConfig.publishMode);
            Assert.Equal(LogType.Error, Debug.unityLogger.filterLogType);
            Assert.NotNull(SqliteConnector.DBGameConfig);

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
            string path = Path.Combine(Game.PersistentPath, "settings-rule.ini");
            File.WriteAllText(path, "mainVolume=42\r\n");

            var info = GameSettingsInfo.ReadFile(path);

            Assert.Equal(42, info.mainVolume);
            Assert.Equal(GameSettingsInfo.GetDefaultValue("BGMVolume"), info.BGMVolume);
            Assert.Equal(info.BGMVolume.ToString(), new ConfigFileReader(path)["BGMVolume"]);
        }
    }
}
