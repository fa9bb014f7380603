// Accounts and online play (J11-J22) against the servers' stand-in, started in this process on free loopback ports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using CAcid.Servers;
using CAcidServerCommon.DB;
using CAcidServerCommon.Model;
using DallaRo.Network.Common.Models.Lobby;
using DallaRo.Network.Server.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CAcid.Tests
{
    public class OnlineTests : IDisposable
    {
        readonly ServerHost host = ServerHost.Start();
        readonly Dictionary<string, string> savedConfig = new Dictionary<string, string>();

        public OnlineTests()
        {
            Game.Start();
            foreach (var pair in new Dictionary<string, string> {
                { "LobbyApiUrl", host.Lobby.Url }, { "ServerPublicIP", "127.0.0.1" }, { "CmsApiUrl", host.Cms.Url },
                { "StunHost", "127.0.0.1" }, { "StunPort", host.Stun.Port.ToString() } })
            {
                savedConfig[pair.Key] = GameConfig.configFile[pair.Key];
                GameConfig.configFile[pair.Key] = pair.Value;
            }
            Online.Services(host);
        }

        public void Dispose()
        {
            foreach (var pair in savedConfig) GameConfig.configFile[pair.Key] = pair.Value;
            host.Dispose();
        }

        [Fact]
        public void J11_LoginPanelLogsInRemembersTheAccountAndOpensMultiplayer()
        {
            Online.Register("alice", "secret");
            var login = Online.Part<LoginPanel>();
            login.m_AccountInput.text = "alice";
            login.m_PwdInput.text = "secret";
            login.m_RemberAccount.isOn = true;

            login.m_LoginButton.onClick.Invoke();
            Online.Until(() => SceneManager.GetActiveScene().name == "MultiplayerMode");

            Assert.Equal("alice", UserInfoManager.instance.GetLoginUser().PlayerName);
            Assert.Equal(3, PlayerInfo.instance.level);
            Assert.Equal("alice,secret,alice", File.ReadAllText(TelvaTix.ACCOUNT_FILE_PATH).Trim());
        }

        [Fact]
        public void J12_RegisterPanelRegistersThenATakenNameAndAWrongPasswordAreRefused()
        {
            var login = Online.Part<LoginPanel>();
            var register = Online.Part<RegisterPanel>();
            register.m_AccountInput.text = "bob";
            register.m_PwdInput.text = "pwd123";
            register.m_SureButton.onClick.Invoke();
            Online.Until(() => login.isShow);

            register.m_SureButton.onClick.Invoke();
            Online.Until(() => HintTextUI.instance.textComponent.text == "用户名已存在");

            login.m_AccountInput.text = "bob";
            login.m_PwdInput.text = "wrong";
            login.m_LoginButton.onClick.Invoke();
            Online.Until(() => HintTextUI.instance.textComponent.text == "用户名或密码错误");
            Assert.Null(UserInfoManager.instance.GetLoginUser());
        }
        [Fact]
        public void J13_OfflinePlayTakesTheRememberedNameAndAnOfflineRenameIsKeptInTheDatabase()
        {
            TelvaTix.WriteText(TelvaTix.ACCOUNT_FILE_PATH, "carol,pw,Carol");
            var offline = Online.Part<EnableOnlineOnClick>();
            offline.enableOnline = false;
            offline.OnPointerClick(null);

            Assert.False(UserInfoManager.instance.hasLogin);
            Assert.Equal("Carol", UserInfoManager.instance.GetLoginUser().PlayerName);
            Online.Chat(host, "Carol");
            var panel = Online.Part<PlayerInfoShowPanel>();
            panel.m_PlayerNameInput.onEndEdit.Invoke("Dave");
            Assert.False(panel.BlockObj.activeSelf);
            PlayerInfo.instance.playerName = "other";
            PlayerInfo.instance.LoadPlayerInfo();
            Assert.Equal("Dave", PlayerInfo.instance.playerName);
        }

        [Fact]
        public void J14_OnlineProfileEditReachesTheServerAndComesBackFromIt()
        {
            GameConfig.enableOnline = true;
            UserInfoManager.instance.SetLoginUser(Online.Register("erin", "pw1234"));
            Online.Chat(host, "erin");
            var panel = Online.Part<PlayerInfoShowPanel>();
            panel.ChangePortrait("PlayerInfo/HeadPortraits/boss");
            Online.Until(() => !panel.BlockObj.activeSelf);
            panel.m_PlayerNameInput.onEndEdit.Invoke("Erin");
            Online.Until(() => !panel.BlockObj.activeSelf);
            PlayerInfo.instance.playerName = "stale";

            UserInfoManager.instance.UpdateFromServer();
            Online.Until(() => PlayerInfo.instance.playerName == "Erin");
            Assert.Equal("PlayerInfo/HeadPortraits/boss", UserInfoManager.instance.GetLoginUser().HeadPortrait);
            Assert.Equal("Erin", panel.m_NameLabel.text);
        }

        [Fact]
        public void J16_ChatMessageGoesThroughTheServerToEveryClientAndStartsTheCooldown()
        {
            var chat = Online.Chat(host, "frank");
            Assert.Equal("127.0.0.1", chat.publicIP);
            chat.inputField.text = "hi <all>";
            chat.sendButton.onClick.Invoke();
            Online.Until(() => chat.chatLabel.text.Contains("hi <\u200Ball>"));

            Assert.Contains("frank", chat.chatLabel.text);
            Assert.False(chat.sendButton.interactable);
            EngineHost.StepSeconds(chat.sendInterval + 1);
            Assert.True(chat.sendButton.interactable);
        }

        [Fact]
        public void J17_NatTypeTesterAsksTheStunServer()
        {
            NatType obtained = NatType.NotObtain;
            Action<NatType> onObtain = t => obtained = t;
            NatTypeTester.OnObtainNatType += onObtain;
            Online.Part<NatTypeTester>();
            Online.Until(() => obtained != NatType.NotObtain);
            NatTypeTester.OnObtainNatType -= onObtain;

            Assert.Equal(NatType.FullCone, obtained);
            Assert.Equal("127.0.0.1", NatTypeTester.publicIP);
        }
        [Fact]
        public void J15_GuestLoginCreatesGameDataThatTheNextLoginReadsBack()
        {
            PlayerPrefs.SetString("UserName", string.Empty);
            Online.Part<GuestParts>();
            Online.Until(() => GameDataManager.currentGameData != null);
            Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("UserName")));
            int time = 0;
            GameDataManager.GetServerTime(t => time = t);
            Online.Until(() => time > 0);
            Assert.True(GameDataManager.AddRepairTicket(2));
            Online.Until(() => false, 0.3f, false);

            Game.Start();
            Online.Services(host);
            GameDataManager.currentGameData = null;
            Online.Part<GuestParts>();
            Online.Until(() => GameDataManager.currentGameData != null);
            Assert.Equal(2, GameDataManager.currentGameData.repair_ticket);
        }

        [Fact]
        public void J18_InternetRoomsAreCreatedOnTheLobbyAndListedOnTheOnlinePage()
        {
            var chat = Online.Part<LobbyChatClient>(c => { c.serverIP = "127.0.0.1"; c.serverPort = host.Chat.Port; c.autoReconnect = false; });
            Online.Part<CAGameLobbyManager>();
            var item = Online.Part<GameRoomToggleItem>();
            EngineHost.RegisterPrefab("Prefabs/GameRoomToggleItem", item.gameObject);
            var page = Online.Part<OnlineGamePage>(p => { p.gameRoomToggleItemPrefab = item.gameObject; p.gameRoomContainer.gameObject.AddComponent<IndexToggleGroup>(); });
            int created = -1, refused = -1;
            page.StartCoroutine(CAGameLobbyManager.netLobbyManager.CreateRoom(new GameRoomInfo { roomID = "r1", roomName = "Room", maxPlayerCapacity = 4 }, r => created = r));
            page.StartCoroutine(CAGameLobbyManager.netLobbyManager.CreateRoom(new GameRoomInfo { roomName = "No id" }, r => refused = r));
            Online.Until(() => created >= 0 && refused >= 0);
            Assert.Equal(1, created);
            Assert.Equal(0, refused);

            page.refreshListButton.onClick.Invoke();
            Online.Until(() => page.gameRoomContainer.GetComponentsInChildren<GameRoomToggleItem>().Length > 0);
            var shown = page.gameRoomContainer.GetComponentsInChildren<GameRoomToggleItem>()[0];
            Assert.Equal("Room", shown.roomNameLabel.text);
            Assert.Equal("0/4", shown.playerCountLabel.text);
            Assert.Same(page.toggleGroup, shown.toggle.group);
            Online.Until(() => chat.publicIP == "127.0.0.1");
        }

        [Fact]
        public void J19_LanRoomsHeardOnTheBroadcastPortAreListedAndExpireWhenSilent()
        {
            Online.Part<CAGameLobbyManager>();
            var item = Online.Part<GameRoomToggleItem>();
            EngineHost.RegisterPrefab("Prefabs/LanRoomToggleItem", item.gameObject);
            var page = Online.Part<LANGamePage>(p => { p.gameRoomToggleItemPrefab = item.gameObject; p.gameRoomInfoInput = Online.Part<GameRoomInfoInput>(); p.gameRoomContainer.gameObject.AddComponent<ToggleGroup>(); });
            using (var udp = new System.Net.Sockets.UdpClient())
            {
                for (int i = 1; i <= 6; i++)
                {
                    byte[] bytes = DallaRo.Network.Common.Utils.FormatterHelper.Serialize(new GameRoomInfo { roomName = "LAN" + i, internalIP = "10.0.0." + i, maxPlayerCapacity = 4 });
                    udp.Send(bytes, bytes.Length, "127.0.0.1", 8888);
                }
            }
            Online.Until(() => page.CheckGameRoomByIP("10.0.0.6") != null);

            page.refreshListButton.onClick.Invoke();
            var items = page.gameRoomContainer.GetComponentsInChildren<GameRoomToggleItem>();
            Assert.Equal(6, items.Length);
            Assert.Equal("LAN6", items[5].roomNameLabel.text);
            Assert.False(page.noneGameLabel.activeSelf);
            EngineHost.StepSeconds(page.reserveInterval + page.refreshInterval);
            Assert.Null(page.CheckGameRoomByIP("10.0.0.6"));
            Assert.True(page.noneGameLabel.activeSelf);
        }

        [Fact]
        public void J20_HostedRoomShowsThePlayerCardAndStartsWhenAllAreReady()
        {
            GameConfig.enableOnline = false;
            UserInfoManager.instance.SetLoginUser(GameConfig.testUser);
            var room = new GameRoomInfo { roomID = "r2", roomName = "Room", maxPlayerCapacity = 4 };
            var page = Online.Part<GameRoomPage>();
            var lobby = Online.Host(l => { l.isHost = true; l.hostGameRoomInfo = room; l.lobbyPlayerPrefab = Online.Part<CALobbyPlayer>(null, false); });
            int created = -1;
            lobby.StartCoroutine(CAGameLobbyManager.netLobbyManager.CreateRoom(room, r => created = r));
            Online.Until(() => created == 1 && page.lobbyPlayers.Count == 1);
            Assert.True(page.lobbyPlayers[0].readyToBegin);

            page.startButton.onClick.Invoke();
            List<GameRoomInfo> listed = null;
            Online.Until(() =>
            {
                lobby.StartCoroutine(CAGameLobbyManager.netLobbyManager.GetRoomList(l => listed = l));
                EngineHost.StepFrames(3);
                return listed != null && listed[0].isPlaying;
            });
            Assert.Equal(1, listed[0].currentPlayerCount);
        }

        [Fact]
        public void J21_TempScoreGoesToTheHostAndComesBackToTheScoreTables()
        {
            MapPackInfo.CurrentMapPackInfo = new MapPackInfo { packName = "Pack", GUID = MapPackInfo.GetNewGuid() };
            MapPackInfo.CurrentMapPackInfo.mapNameList.Add("m1");
            var temp = Online.Part<GameScoreTempFormPanel>();
            Online.Part<GameScoreFormPanel>();
            Online.Host(null);
            PlayerActionScore.InitAllPlayers();

            GameManager.instance.selfScoreModel = new PlayerGameScoreModel { connectionId = PlayerActionScore.allPlayersScores[0].connectionId, playerName = "me", gameScore = 7 };
            GameManager.instance.SendTempScore();
            Online.Until(() => temp.modelList.Count > 0);
            Assert.Equal(7, temp.modelList[0].gameScore);
            Assert.Equal(7, GameScoreFormPanel.instance.modelList[0].gameScore);
        }

        [Fact]
        public void ScoreTableIsOrderedByScoreAndExpFollowsPackLevelAndHalvesOnALoss()
        {
            MapPackInfo.CurrentMapPackInfo = new MapPackInfo { packName = "Pack", GUID = MapPackInfo.GetNewGuid(), level = 1 };
            Online.Part<GameManager>().currentGameState = GameManager.GamingState.GameLost;
            var row = Online.Part<PlayerTempGameScoreItemUI>();
            EngineHost.RegisterPrefab("Prefabs/ScoreRow", row.gameObject);
            var table = Online.Part<GameScoreTempFormPanel>(p => p.playerGameScoreModelItemPrefab = row.gameObject);
            var models = new List<PlayerGameScoreModel> { new PlayerGameScoreModel { playerName = "a", gameScore = 3, portraitPath = "" }, new PlayerGameScoreModel { playerName = "b", gameScore = 9, portraitPath = "" } };
            table.SetPlayerGameInfoModels(models);
            table.OnTableShow();
            var rows = table.playerScoreItemList.ToArray();
            Assert.Equal(new[] { "b", "a" }, Array.ConvertAll(rows, r => r.playerNameText.text));
            Assert.Equal("1", rows[0].rankText.text);

            PlayerActionScore.allPlayersScores.Clear();
            PlayerActionScore.allPlayersScores.Add(new PlayerActionScore { score = models[1] });
            PlayerActionScore.AddExpToPlayers();
            Assert.Equal(6, models[1].mapExp);
        }

        [Fact]
        public void J22_MapPackGoesUpAndDownAndItsScoresComeBack()
        {
            GameConfig.enableOnline = true;
            GameConfig.gameMode = GameMode.MultiPlaying;
            User user = Online.Register("gina", "pw1234");
            UserInfoManager.instance.SetLoginUser(user);
            var pack = new MapPackInfo { packName = "Pack", GUID = MapPackInfo.GetNewGuid() };
            pack.mapNameList.Add("m1");
            var handle = new MapPackRequestSendHandle();
            Assert.True(handle.UploadMapPackInfo(pack).IsSuccess);
            Assert.Equal(pack.GUID, handle.DownloadMapPack(pack.GUID).GUID);

            var record = new PlayerMapInfo { Score = 30, MapProgress = 2, FastSecond = 50, User = user, MapPack = new CAcidServerCommon.Model.MapPackInfo { GUID = pack.GUID } };
            bool sent = false;
            HttpSendManager.instance.SendAsync("MapPackInfo/UpdateScoreWithAddUserScore", new JsonString { String = LitJson.JsonMapper.ToJson(record) }, "POST", (ok, m) => sent = ok);
            Online.Until(() => sent);
            TopFiveScore top = null;
            handle.GetBestScoreInServer(pack.GUID, t => top = t);
            pack.UpdateAllTypeUserPlayerInfo();
            Online.Until(() => top != null && pack.scoreArr[0] == 30);
            Assert.Equal(new[] { "gina" }, top.playerNameList_Norm);
            Assert.Equal(2, pack.progressArr[0]);
        }

        /// <summary>The guest login's scene objects.</summary>
        class GuestParts : MonoBehaviour
        {
            void Awake()
            {
                gameObject.AddComponent<UserManager>();
                gameObject.AddComponent<GameDataManager>();
                gameObject.AddComponent<NetStateListener>();
            }
        }
    }

    /// <summary>The online scenes' objects, built as the engine would load them.</summary>
    static class Online
    {
        public static void Services(ServerHost host)
        {
            EngineHost.RegisterScene("MultiplayerMode", () => { });
            var go = Node("OnlineServices", null);
            go.SetActive(false);
            go.AddComponent<HttpSendManager>().baseAddress = host.Game.Url;
            go.AddComponent<UserInfoManager>();
            go.AddComponent<HttpManager>();
            go.SetActive(true);
            var hint = Node("HintText", null);
            hint.SetActive(false);
            hint.AddComponent<Image>();
            hint.AddComponent<HintTextUI>().textComponent = Node("Text", hint.transform).AddComponent<Text>();
            hint.SetActive(true);
            EngineHost.Step();
        }

        /// <summary>A scene part: its component with every public UI field filled; a dialog also gets a background and a window.</summary>
        public static T Part<T>(Action<T> setup = null, bool active = true) where T : MonoBehaviour
        {
            var go = Node(typeof(T).Name, null);
            go.SetActive(false);
            var part = go.AddComponent<T>();
            var dialog = part as FullScreenDialogBase;
            if (dialog != null)
            {
                dialog.background = Node("Background", go.transform).AddComponent<CanvasGroup>();
                dialog.background.gameObject.AddComponent<Image>();
                dialog.window = Node("Window", go.transform).transform;
            }
            foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(part) != null) continue;
                var child = Node(f.Name, go.transform);
                if (f.FieldType == typeof(GameObject)) f.SetValue(part, child);
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    if (f.FieldType == typeof(Button) || f.FieldType == typeof(CustomSlider))
                        foreach (var label in new[] { "Label", "NameLabel", "ValueLabel" }) Node(label, child.transform).AddComponent<Text>();
                    f.SetValue(part, child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
                }
                else UnityEngine.Object.DestroyImmediate(child);
            }
            if (setup != null) setup(part);
            if (!active)
            {
                EngineHost.RegisterPrefab("Prefabs/" + typeof(T).Name, go);
                return part;
            }
            go.SetActive(true);
            EngineHost.Step();
            return part;
        }

        /// <summary>The lobby manager hosting, with the room chat UI and the game manager and room chat prefabs it spawns.</summary>
        public static CAGameLobbyManager Host(Action<CAGameLobbyManager> setup)
        {
            var lobby = Part(setup);
            PrefabRepertory.instance.gameManager = Part<GameManager>(null, false).gameObject;
            PrefabRepertory.instance.chatRoomManager = Part<ChatRoomManager>(null, false).gameObject;
            lobby.StartHost();
            Part<ChatRoomUIRoot>();
            EngineHost.StepFrames(3);
            return lobby;
        }

        /// <summary>A user registered on the game server, as it answered.</summary>
        public static User Register(string name, string password)
        {
            string reply = null;
            var user = new User { UserName = name, PassWord = password, PlayerName = name, Lv = 3 };
            HttpSendManager.instance.SendAsync("User/Regist", new JsonString { String = LitJson.JsonMapper.ToJson(user) }, "POST", (ok, m) => reply = m);
            Until(() => reply != null);
            return LitJson.JsonMapper.ToObject<User>(LitJson.JsonMapper.ToObject<ReturnMessage>(reply).BackJsonStr);
        }

        /// <summary>The lobby chat client connected to the chat server, its public IP received.</summary>
        public static LobbyChatClient Chat(ServerHost host, string name)
        {
            var chat = Part<LobbyChatClient>();
            chat.serverIP = "127.0.0.1";
            chat.serverPort = host.Chat.Port;
            chat.autoReconnect = false;
            chat.Connect(name, 3);
            Until(() => chat.publicIP != null);
            return chat;
        }

        public static GameObject Node(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Runs frames until the condition holds; the servers answer on other threads.</summary>
        public static void Until(Func<bool> condition, float seconds = 5f, bool mustHold = true)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end && !mustHold) return;
                Assert.True(DateTime.UtcNow < end, "timed out");
                EngineHost.Step();
                Thread.Sleep(2);
            }
        }
    }
}
