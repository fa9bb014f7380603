// Accounts and online play (J11-J22) against the servers' stand-in, started in this process on free loopback ports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CAcid.Servers;
using CAcidServerCommon.DB;
using CAcidServerCommon.Model;
using DallaRo.Network.Common.Models.Lobby;
using DallaRo.Network.Plugin.Lobby;
using DallaRo.Network.Server.Models;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CAcid.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own servers, a fresh
    /// engine and restored config; the assembly attribute in Game.cs turns off parallel runs, so
    /// the static engine and config are never shared by two tests at once.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the servers are listening before
        /// Game.Start runs and before their URLs and ports are copied into the config below.
        /// </summary>
        readonly ServerHost host = ServerHost.Start(new ServerSettings { RelayAddress = Online.OwnAddress });
        /// <summary>
        /// Holds the value each overwritten config key had before this test, so Dispose can put it
        /// back and one test's server URLs do not carry over into the next.
        /// </summary>
        readonly Dictionary<string, string> savedConfig = new Dictionary<string, string>();

        public OnlineTests()
        {
            // The engine reset comes first, because Online.Services below adds its objects to the
            // scene and a reset after it would remove them.
            Game.Start();
            foreach (var pair in new Dictionary<string, string> {
                { "LobbyApiUrl", host.Lobby.Url }, { "ServerPublicIP", "127.0.0.1" }, { "CmsApiUrl", host.Cms.Url },
                { "StunHost", "127.0.0.1" }, { "StunPort", host.Stun.Port.ToString() } })
            {
                // The old value is read before the write; otherwise Dispose would have nothing to
                // restore.
                savedConfig[pair.Key] = GameConfig.configFile[pair.Key];
                GameConfig.configFile[pair.Key] = pair.Value;
            }
            // Runs after the config swap, and its HttpSendManager takes its base address from
            // host.Game.Url.
            Online.Services(host);
        }

        public void Dispose()
        {
            // Writes every saved key back, undoing each override the constructor made.
            foreach (var pair in savedConfig) GameConfig.configFile[pair.Key] = pair.Value;
            // Stops the servers this instance started, freeing their ports.
            host.Dispose();
        }

        [Fact]
        public void J11_LoginPanelLogsInRemembersTheAccountAndOpensMultiplayer()
        {
            // Creates the account on the game server first; Register blocks until the server
            // answers, so the login below finds it.
            Online.Register("alice", "secret");
            // Part builds the panel with every UI field it reads already filled.
            var login = Online.Part<LoginPanel>();
            login.m_AccountInput.text = "alice";
            login.m_PwdInput.text = "secret";
            // With this toggle on, a successful login writes the account file checked at the end.
            login.m_RemberAccount.isOn = true;

            login.m_LoginButton.onClick.Invoke();
            // The empty "MultiplayerMode" scene registered in Online.Services lets the scene
            // switch finish with nothing to load.
            Online.Until(() => SceneManager.GetActiveScene().name == "MultiplayerMode");

            Assert.Equal("alice", UserInfoManager.instance.GetLoginUser().PlayerName);
            // 3 is the Lv that Online.Register puts on every account it creates.
            Assert.Equal(3, PlayerInfo.instance.level);
            // The file holds account, password and player name, comma-separated; Register set
            // PlayerName to the account name, hence "alice,secret,alice".
            Assert.Equal("alice,secret,alice", File.ReadAllText(TelvaTix.ACCOUNT_FILE_PATH).Trim());
        }

        [Fact]
        public void J12_RegisterPanelRegistersThenATakenNameAndAWrongPasswordAreRefused()
        {
            // The login panel has to exist before registering, since a successful registration is
            // detected by the login panel showing.
            var login = Online.Part<LoginPanel>();
            var register = Online.Part<RegisterPanel>();
            register.m_AccountInput.text = "bob";
            register.m_PwdInput.text = "pwd123";
            // The first press registers "bob", and success shows the login panel.
            register.m_SureButton.onClick.Invoke();
            Online.Until(() => login.isShow);

            // The fields still hold "bob", so the second press asks for a name that now exists and
            // has to end in the refusal hint.
            register.m_SureButton.onClick.Invoke();
            Online.Until(() => HintTextUI.instance.textComponent.text == "用户名已存在");

            login.m_AccountInput.text = "bob";
            login.m_PwdInput.text = "wrong";
            // A wrong password has to bring its own hint and leave no user logged in.
            login.m_LoginButton.onClick.Invoke();
            Online.Until(() => HintTextUI.instance.textComponent.text == "用户名或密码错误");
            Assert.Null(UserInfoManager.instance.GetLoginUser());
        }
        [Fact]
        public void J13_OfflinePlayTakesTheRememberedNameAndAnOfflineRenameIsKeptInTheDatabase()
        {
            // The remembered account line is account, password, player name; offline play takes
            // the third field, "Carol".
            TelvaTix.WriteText(TelvaTix.ACCOUNT_FILE_PATH, "carol,pw,Carol");
            var offline = Online.Part<EnableOnlineOnClick>();
            // With online play off, the click below logs in offline and no request reaches the
            // server.
            offline.enableOnline = false;
            // The click is made with no event data.
            offline.OnPointerClick(null);

            Assert.False(UserInfoManager.instance.hasLogin);
            Assert.Equal("Carol", UserInfoManager.instance.GetLoginUser().PlayerName);
            Online.Chat(host, "Carol");
            var panel = Online.Part<PlayerInfoShowPanel>();
            panel.m_PlayerNameInput.onEndEdit.Invoke("Dave");
            // An offline rename does not leave the panel's blocking overlay up, because there is
            // no server reply to wait for.
            Assert.False(panel.BlockObj.activeSelf);
            // The shared connection is closed and cleared, and the name is set to "other", so
            // "Dave" can only come back from what the rename stored.
            SqliteConnector.DBPlayerInfo.CloseConnection();
            SqliteConnector.DBPlayerInfo = null;
            PlayerInfo.instance.playerName = "other";
            PlayerInfo.instance.LoadPlayerInfo();
            Assert.Equal("Dave", PlayerInfo.instance.playerName);
        }

        [Fact]
        public void J14_OnlineProfileEditReachesTheServerAndComesBackFromIt()
        {
            // With online play on, profile edits go to the game server rather than the local
            // database.
            GameConfig.enableOnline = true;
            // The user the server returned on registration becomes the logged-in user.
            UserInfoManager.instance.SetLoginUser(Online.Register("erin", "pw1234"));
            Online.Chat(host, "erin");
            var panel = Online.Part<PlayerInfoShowPanel>();
            panel.ChangePortrait("PlayerInfo/HeadPortraits/boss");
            // The overlay drops once the server has answered the portrait change; the name change
            // is waited for the same way.
            Online.Until(() => !panel.BlockObj.activeSelf);
            panel.m_PlayerNameInput.onEndEdit.Invoke("Erin");
            Online.Until(() => !panel.BlockObj.activeSelf);
            // Overwriting the local name means the check below passes only if UpdateFromServer
            // brings "Erin" back from the server.
            PlayerInfo.instance.playerName = "stale";

            UserInfoManager.instance.UpdateFromServer();
            Online.Until(() => PlayerInfo.instance.playerName == "Erin");
            Assert.Equal("PlayerInfo/HeadPortraits/boss", UserInfoManager.instance.GetLoginUser().HeadPortrait);
            // The panel's label follows the name the server returned.
            Assert.Equal("Erin", panel.m_NameLabel.text);
        }

        [Fact]
        public void J16_ChatMessageGoesThroughTheServerToEveryClientAndStartsTheCooldown()
        {
            var chat = Online.Chat(host, "frank");
            // The chat server reports the address it sees the client coming from, which on
            // loopback is 127.0.0.1.
            Assert.Equal("127.0.0.1", chat.publicIP);
            chat.inputField.text = "hi <all>";
            chat.sendButton.onClick.Invoke();
            // The shown text has U+200B after "<", so "<all>" never appears in the label exactly
            // as it was typed.
            Online.Until(() => chat.chatLabel.text.Contains("hi <\u200Ball>"));

            Assert.Contains("frank", chat.chatLabel.text);
            // Sending starts the cooldown, which disables the button.
            Assert.False(chat.sendButton.interactable);
            // Engine time is advanced one second past the interval, so the cooldown has surely
            // ended.
            EngineHost.StepSeconds(chat.sendInterval + 1);
            Assert.True(chat.sendButton.interactable);

            // a message split over two reads, and two messages in one read, are each shown whole
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            listener.Start();
            // Reconnecting is off, so closing the peer at the end of the block starts no new
            // connection attempts.
            var other = Online.Part<LobbyChatClient>(c => { c.serverIP = "127.0.0.1"; c.serverPort = ((IPEndPoint)listener.LocalEndpoint).Port; c.autoReconnect = false; });
            other.Connect("gina", 1);
            using (var peer = listener.AcceptTcpClient())
            {
                // Turns one body into the bytes of a complete chat message as the server would
                // send it.
                Func<string, byte[]> line = body => System.Text.Encoding.UTF8.GetBytes(new DallaRo.Network.Common.Models.Chat.ChatMessage(
                    DallaRo.Network.Common.Defines.Chat.MessageHeader.USER, "hank", 1, body).ToMsgString());
                // first carries "one"; rest carries "two" and "three" back to back, to arrive in a
                // single read.
                byte[] first = line("one"), rest = line("two").Concat(line("three")).ToArray();
                // Only the first five bytes go out, and the pause lets the client read that
                // partial message alone before the rest arrives.
                peer.GetStream().Write(first, 0, 5);
                Thread.Sleep(100);
                // The remainder of "one" and both whole messages go in one write, so a single read
                // has to be split into three messages.
                peer.GetStream().Write(first.Skip(5).Concat(rest).ToArray());
                // "three" is the last message, so once it shows the earlier two have been handled
                // as well.
                Online.Until(() => other.chatLabel.text.Contains("three"));
            }
            // The scripted peer is no longer needed once all three messages have been shown.
            listener.Stop();
            Assert.Contains("one", other.chatLabel.text);
            Assert.Contains("two", other.chatLabel.text);

            // a dropped connection is made again and beats again; a disconnect, or a destroyed client, stays away
            var server = new LobbyChatServer();
            // Started on port 0 for a free port; the port is kept so the next server can bind the
            // same one.
            server.Start(0);
            int port = server.Port;
            // Reconnects are tried every second; autoReconnect is not set here, unlike the other
            // clients.
            var again = Online.Part<LobbyChatClient>(c => { c.serverIP = "127.0.0.1"; c.serverPort = port; c.reconnectInterval = 1; });
            again.Connect("ivan", 1);
            Online.Until(() => server.ConnectedCount == 1);
            server.Stop();
            // Stopping the server drops the connection, and the heartbeat being cancelled shows
            // the client noticed.
            Online.Until(() => !again.IsInvoking("SendHeartbeatMessage"));
            server = new LobbyChatServer();
            server.Start(port);
            // A new server on the same port gets the client back, and the heartbeat restarts.
            Online.Until(() => server.ConnectedCount == 1 && again.IsInvoking("SendHeartbeatMessage"));
            // Counts Error events raised from here on; both clients below should raise none.
            int tries = 0;
            again.Error += () => tries++;
            // An explicit Disconnect must not lead to a reconnect.
            again.Disconnect();
            var last = Online.Part<LobbyChatClient>(c => { c.serverIP = "127.0.0.1"; c.serverPort = port; });
            last.Connect("judy", 1);
            // A count of one with last started means the disconnected client stayed away.
            Online.Until(() => server.ConnectedCount == 1 && last.isStarted);
            last.Error += () => tries++;
            // Destroying the client's object has to close its connection without raising Error.
            UnityEngine.Object.Destroy(last.gameObject);
            // A condition that never holds with mustHold off simply runs frames for half a second
            // and returns, leaving time for any reconnect to show up.
            Online.Until(() => false, 0.5f, false);
            Assert.Equal(0, server.ConnectedCount);
            Assert.Equal(0, tries);
            server.Stop();
        }

        [Fact]
        public void J17_NatTypeTesterAsksTheStunServer()
        {
            // NotObtain is the value that means no answer yet, so the wait below ends at the first
            // result.
            NatType obtained = NatType.NotObtain;
            Action<NatType> onObtain = t => obtained = t;
            // The event is static and subscribed before the tester exists, so its first result
            // cannot be missed; the handler is removed right after so it does not outlive the
            // test.
            NatTypeTester.OnObtainNatType += onObtain;
            Online.Part<NatTypeTester>();
            Online.Until(() => obtained != NatType.NotObtain);
            NatTypeTester.OnObtainNatType -= onObtain;

            // The STUN server in this process answers as a full-cone NAT on loopback.
            Assert.Equal(NatType.FullCone, obtained);
            Assert.Equal("127.0.0.1", NatTypeTester.publicIP);
        }
        [Fact]
        public void J15_GuestLoginCreatesGameDataThatTheNextLoginReadsBack()
        {
            // An empty stored name makes the guest login create a new guest.
            PlayerPrefs.SetString("UserName", string.Empty);
            // Building GuestParts adds the three managers, which start the guest login.
            Online.Part<GuestParts>();
            Online.Until(() => GameDataManager.currentGameData != null);
            Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("UserName")));
            int time = 0;
            // The callback gets the server's time; a positive value shows the request went
            // through.
            GameDataManager.GetServerTime(t => time = t);
            Online.Until(() => time > 0);
            // True here means the local count changed; the short wait after it gives the update
            // time to reach the server.
            Assert.True(GameDataManager.AddRepairTicket(2));
            Online.Until(() => false, 0.3f, false);

            // A fresh engine and fresh services, so nothing held in the last session's objects can
            // answer the next login.
            Game.Start();
            Online.Services(host);
            // Cleared so the wait below can only end with data read back from the server.
            GameDataManager.currentGameData = null;
            Online.Part<GuestParts>();
            Online.Until(() => GameDataManager.currentGameData != null);
            // 2 is the ticket count the first session sent.
            Assert.Equal(2, GameDataManager.currentGameData.repair_ticket);

            // a server that has lost the data refuses the next update, and the local data stays
            var emptyCms = new GameCmsServer();
            emptyCms.Start(0);
            GameConfig.configFile["CmsApiUrl"] = emptyCms.Url;
            // The call still returns true because the local count changes first.
            Assert.True(GameDataManager.AddRepairTicket(1));
            Online.Until(() => false, 0.3f, false);
            emptyCms.Stop();
            // Local data stays at 3, the earlier 2 plus this 1, despite the refusal; with ?. a
            // null data object fails the comparison instead of throwing.
            Assert.Equal(3, GameDataManager.currentGameData?.repair_ticket);
        }

        [Fact]
        public void J18_InternetRoomsAreListedAndARelayedJoinReachesTheRoom()
        {
            // Online play with the built-in test user selects the internet room page.
            GameConfig.enableOnline = true;
            UserInfoManager.instance.SetLoginUser(GameConfig.testUser);
            var lobby = Online.Lobby(host);
            // Index 0 is the online page, because Lobby adds it first under Pages, before the LAN
            // page and the game room page.
            var page = (OnlineGamePage)lobby.pageSwitcher.GetPageAtIndex(0);
            // the room's host, behind a NAT that needs the relay, has its relay client take an endpoint there
            using var roomHost = new UdpClient(new IPEndPoint(Online.OwnAddress, 0)) { Client = { ReceiveTimeout = 5000 } };
            var relay = new IPEndPoint(Online.OwnAddress, host.Relay.Port);
            // A two-byte datagram to the relay; its reply carries the endpoint used below as the
            // room's external address.
            roomHost.Send(BitConverter.GetBytes((ushort)65535), 2, relay);
            // The first ushort of the reply is skipped, then a string and a ushort are read as the
            // external IP and port.
            var reply = new BinaryReader(new MemoryStream(roomHost.Receive(ref relay)));
            reply.ReadUInt16();
            // A symmetric NAT is the type that sends joins through the relay.
            var room = new GameRoomInfo { roomID = "r1", roomName = "Room", maxPlayerCapacity = 4, natType = (int)NatType.Symmetric, externalIP = reply.ReadString(), externalPort = reply.ReadUInt16() };
            // -1 means no answer yet; each callback writes the server's result code.
            int created = -1, refused = -1;
            page.StartCoroutine(CAGameLobbyManager.netLobbyManager.CreateRoom(room, r => created = r));
            // A room with no ID must be refused, giving 0, while the full room gives 1.
            page.StartCoroutine(CAGameLobbyManager.netLobbyManager.CreateRoom(new GameRoomInfo { roomName = "No id" }, r => refused = r));
            Online.Until(() => created >= 0 && refused >= 0);
            Assert.Equal(1, created);
            Assert.Equal(0, refused);

            page.refreshListButton.onClick.Invoke();
            Online.Until(() => page.gameRoomContainer.GetComponentsInChildren<GameRoomToggleItem>().Length > 0);
            var shown = page.gameRoomContainer.GetComponentsInChildren<GameRoomToggleItem>()[0];
            Assert.Equal("Room", shown.roomNameLabel.text);
            // The label reads current over maximum players: no one has joined a room with room for
            // 4.
            Assert.Equal("0/4", shown.playerCountLabel.text);
            // Shown items have to be wired into the page's toggle group so only one can be
            // selected.
            Assert.Same(page.toggleGroup, shown.toggle.group);

            // the room's public address is not this player's, so the join goes through the relay; the room's game server
            // is the one of this process
            Online.Until(() => LobbyChatClient.instance.publicIP == "127.0.0.1");
            shown.toggle.isOn = true;
            // while the room's game server doesn't answer, the join fails and the lobby handles the disconnect
            page.joinOnlineGameBtn.onClick.Invoke();
            // No game server is listening yet, so three frames are enough for the join to fail and
            // the disconnect hint to appear.
            EngineHost.StepFrames(3);
            var hint = UnityEngine.Object.FindObjectOfType<MessageBox>();
            Assert.Equal(L10NManager.instance["ui_hint_disconnectfromhost"], hint.contentLabel.text);
            hint.okButton.onClick.Invoke();
            // Starts a game server in this process on the lobby's port, so the second join can
            // reach a room.
            NetworkServer.Listen(lobby.networkPort);
            page.joinOnlineGameBtn.onClick.Invoke();
            Online.Until(() => GameRoomPage.instance.gameObject.activeSelf);
            // isProxy confirms the join went through the relay client.
            Assert.True(lobby.isProxy);
            // the client's game traffic to its relay client reaches the room's host
            using var game = new UdpClient();
            // Game traffic is sent to the relay client's local port on loopback.
            game.Send(new byte[] { 1, 2, 3 }, 3, new IPEndPoint(IPAddress.Loopback, UNetProxyClient.instance.localPort));
            // The same three bytes arrive at the room's host socket, passed on by the relay.
            Assert.Equal(new byte[] { 1, 2, 3 }, roomHost.Receive(ref relay));
        }

        [Fact]
        public void J19_LanRoomsAreListedAndExpireAndAHostLeavesARoomAndCreatesASecond()
        {
            // With online play off the lobby uses the LAN page.
            GameConfig.enableOnline = false;
            UserInfoManager.instance.SetLoginUser(GameConfig.testUser);
            Online.Lobby(host);
            var page = LANGamePage.instance;
            using (var udp = new System.Net.Sockets.UdpClient())
            {
                // Rooms sent to port 8888 show up on the LAN page; this first packet cannot be
                // parsed as a room and must add no entry.
                udp.Send(new byte[] { 1, 2, 3 }, 3, "127.0.0.1", 8888); // a stray packet that is no room
                for (int i = 1; i <= 6; i++)
                {
                    byte[] bytes = DallaRo.Network.Common.Utils.FormatterHelper.Serialize(new GameRoomInfo { roomName = "LAN" + i, internalIP = "10.0.0." + i, maxPlayerCapacity = 4 });
                    udp.Send(bytes, bytes.Length, "127.0.0.1", 8888);
                }
            }
            Online.Until(() => page.CheckGameRoomByIP("10.0.0.6") != null);

            page.refreshListButton.onClick.Invoke();
            var items = page.gameRoomContainer.GetComponentsInChildren<GameRoomToggleItem>();
            // Six rows means the stray packet added none.
            Assert.Equal(6, items.Length);
            // Rows keep the order in which the rooms arrived, so the sixth is LAN6.
            Assert.Equal("LAN6", items[5].roomNameLabel.text);
            Assert.False(page.noneGameLabel.activeSelf);
            // Engine time is advanced past the keep and refresh intervals together, so every room
            // expires without being sent again.
            EngineHost.StepSeconds(page.reserveInterval + page.refreshInterval);
            Assert.Null(page.CheckGameRoomByIP("10.0.0.6"));
            Assert.True(page.noneGameLabel.activeSelf);

            // Two passes: each creates a room from the form, sees the host alone in it, leaves
            // through the confirm box and lands back on an empty page, proving a second room can
            // follow the first.
            for (int room = 0; room < 2; room++)
            {
                page.gameRoomInfoInput.confirmButton.onClick.Invoke();
                Online.Until(() => GameRoomPage.instance.lobbyPlayers.Count == 1);
                GameRoomPage.instance.backButton.onClick.Invoke();
                UnityEngine.Object.FindObjectOfType<MessageBox>().okButton.onClick.Invoke();
                Online.Until(() => page.gameObject.activeSelf && GameRoomPage.instance.lobbyPlayers.Count == 0);
            }
        }

        [Fact]
        public void J20_HostedRoomShowsTheCardsWithTheSecondPlayersNameAndStartsWhenAllAreReady()
        {
            GameConfig.enableOnline = false;
            UserInfoManager.instance.SetLoginUser(GameConfig.testUser);
            var room = new GameRoomInfo { roomID = "r2", roomName = "Room", maxPlayerCapacity = 4 };
            // The first shipped map pack is used as the room's pack.
            MapPackInfo.CurrentMapPackInfo = CommonTools.LoadMapPackData()[0];
            // The room info is set during setup, so it is in place before the lobby wakes.
            var lobby = Online.Host(host, l => l.hostGameRoomInfo = room);
            var page = GameRoomPage.instance;
            int created = -1;
            // Registers the room with the lobby server; 1 is the success code.
            lobby.StartCoroutine(CAGameLobbyManager.netLobbyManager.CreateRoom(room, r => created = r));
            Online.Until(() => created == 1 && page.lobbyPlayers.Count == 1);
            // The host's own card starts out ready.
            Assert.True(page.lobbyPlayers[0].readyToBegin);

            // the second player's client joins and gets ready, and its card sends its name
            Online.Join(lobby).CmdChangeName("Bob");
            Online.Until(() => page.lobbyPlayers[1].playerNameLabel.text == "Bob");

            page.startButton.onClick.Invoke();
            List<GameRoomInfo> listed = null;
            // The room list is requested again on every poll, with three frames for the request
            // coroutine, until the room is marked as playing.
            Online.Until(() =>
            {
                lobby.StartCoroutine(CAGameLobbyManager.netLobbyManager.GetRoomList(l => listed = l));
                EngineHost.StepFrames(3);
                return listed != null && listed[0].isPlaying;
            });
            // The host and the joined client make two players.
            Assert.Equal(2, listed[0].currentPlayerCount);
        }

        [Fact]
        public void J21_TwoPlayersPlayThePackWithARescueAndTheResultsPlayTheExpGained()
        {
            GameConfig.enableOnline = true;
            UserInfoManager.instance.SetLoginUser(Online.Register("hank", "pw1234"));
            // The first shipped pack becomes the current pack and is kept for checking the maps
            // played.
            var pack = MapPackInfo.CurrentMapPackInfo = CommonTools.LoadMapPackData()[0];
            var temp = Online.Part<GameScoreTempFormPanel>();
            var results = Online.Part<GameScoreFormPanel>(p =>
            {
                // The row prefab is built inactive and registered, and the bare slider child is
                // replaced by a full ExpSliderHelper.
                p.playerGameScoreModelItemPrefab = Online.Part<PlayerGameScoreItemUI>(null, false).gameObject;
                Online.Drop(p.expSliderHelper);
                p.expSliderHelper = Online.Part<ExpSliderHelper>();
            });
            // Running is on, so this car runs its own Start and Update.
            var car = Game.Car("Car", true).gameObject;
            // Registered under the prefab path and as the only player prefab, so each spawn builds
            // this car.
            EngineHost.RegisterPrefab("Prefabs/Car", car);
            PrefabRepertory.instance.playerPrefabs = new[] { car };
            // The host's play scene is the one PlayScene registers.
            var lobby = Online.Host(host, l => l.playScene = Online.PlayScene());
            var card = Online.Join(lobby);
            GameRoomPage.instance.startButton.onClick.Invoke();
            // each map runs once the second player's client reports it loaded
            Func<bool> running = () => { card.CmdSyncMapInitProgress(100); return MapCreater.instance != null && MapCreater.instance.isRun; };
            Online.Until(running);
            // The first map's name is kept to detect the switch to the next map.
            string first = MapCreater.instance.mapName;

            // A score of 7 sent as a temporary score has to reach both the in-game table and the
            // results table.
            GameManager.instance.selfScoreModel.gameScore = 7;
            GameManager.instance.SendTempScore();
            Online.Until(() => temp.modelList.Count > 0);
            Assert.Equal(7, temp.modelList[0].gameScore);
            Assert.Equal(7, results.modelList[0].gameScore);

            // each player picks a car; the host's dies, and the other car's touch on its wreck revives it
            CALobbyPlayer.self.SpawnPlayer(1);
            card.CmdSpawnPlayer(1);
            Online.Until(() => GameManager.instance.allPlayers.Count == 2);
            var self = PlayerAction.self;
            var rescuer = GameManager.instance.allPlayers.Find(p => p != self);
            // Killing the host's car brings up its dead point, which the rescuer then touches.
            self.SetIsDead(true);
            Online.Until(() => self.deadPoint.gameObject.activeSelf);
            // The trigger handler is called directly with the rescuer's collider, as a physics
            // contact would call it.
            self.deadPoint.SendMessage("OnTriggerEnter2D", rescuer.GetComponent<Collider2D>());
            Online.Until(() => !self.isDead && !self.deadPoint.gameObject.activeSelf);
            // The rescue is credited to the rescuer's score.
            Assert.Equal(1, PlayerActionScore.FindScoreWithPlayer(rescuer).rescureCount);

            GameManager.instance.OnMapEvent(GameManager.MapEvent.CompleteMap);
            // Ten seconds are allowed because loading the next map takes longer than the default
            // five.
            Online.Until(() => running() && MapCreater.instance.mapName != first, 10);
            // The maps played so far match the pack's list in any order.
            Assert.Equal(pack.mapNameList.OrderBy(n => n), GameManager.instance.usedMapNameList.OrderBy(n => n));

            // the last map done, the match is won and the local row's bar plays the exp gained
            GameManager.instance.OnMapEvent(GameManager.MapEvent.CompleteMap);
            Online.Until(() => results.isShow, 10);
            // Two seconds of engine time let the exp bar animation play.
            EngineHost.StepSeconds(2);
            var local = GameManager.instance.selfScoreModel;
            Assert.True(local.mapExp > 0);
            Assert.Equal("+" + local.mapExp, results.expSliderHelper.InfoText.text);
            // The bar's value is the percentage of the next level's need: with, for example,
            // levelScore 40, mapExp 20 and a need of 100, it is round(100 × 60 / 100) = 60.
            Assert.Equal(Mathf.Round(100f * (local.levelScore + local.mapExp) / GameConfig.GetNextLevelNeedExp(local.level)), results.expSliderHelper.Value);
        }

        [Fact]
        public void ScoreTableIsOrderedByScoreAndExpFollowsPackLevelAndHalvesOnALoss()
        {
            // A level-1 pack, which the exp check at the end depends on.
            MapPackInfo.CurrentMapPackInfo = new MapPackInfo { packName = "Pack", GUID = MapPackInfo.GetNewGuid(), level = 1 };
            // A lost game is the state in which the exp below is given.
            Online.Part<GameManager>().currentGameState = GameManager.GamingState.GameLost;
            var row = Online.Part<PlayerTempGameScoreItemUI>();
            // The row is registered under the path the table loads rows from.
            EngineHost.RegisterPrefab("Prefabs/ScoreRow", row.gameObject);
            var table = Online.Part<GameScoreTempFormPanel>(p => p.playerGameScoreModelItemPrefab = row.gameObject);
            var models = new List<PlayerGameScoreModel> { new PlayerGameScoreModel { playerName = "a", gameScore = 3, portraitPath = "" }, new PlayerGameScoreModel { playerName = "b", gameScore = 9, portraitPath = "" } };
            // Scores a:3 and b:9 give rows b then a, with b ranked 1.
            table.SetPlayerGameInfoModels(models);
            table.OnTableShow();
            var rows = table.playerScoreItemList.ToArray();
            Assert.Equal(new[] { "b", "a" }, Array.ConvertAll(rows, r => r.playerNameText.text));
            Assert.Equal("1", rows[0].rankText.text);
            // Adding c:5 puts it between b and a, so row 1 becomes c.
            models.Add(new PlayerGameScoreModel { playerName = "c", gameScore = 5, portraitPath = "" });
            table.SetPlayerGameInfoModels(models);
            table.OnTableShow();
            Assert.Equal("c", table.playerScoreItemList[1].playerNameText.text);

            // Only b's score is in the static list, so only b gets exp.
            PlayerActionScore.allPlayersScores.Clear();
            PlayerActionScore.allPlayersScores.Add(new PlayerActionScore { score = models[1] });
            PlayerActionScore.AddExpToPlayers();
            // b gets 6 exp from the level-1 pack in the GameLost state.
            Assert.Equal(6, models[1].mapExp);
        }

        [Fact]
        public void J22_MapPackGoesUpAndDownAndItsScoresComeBack()
        {
            GameConfig.enableOnline = true;
            // Multiplayer mode with online play on sends map pack requests to the server.
            GameConfig.gameMode = GameMode.MultiPlaying;
            User user = Online.Register("gina", "pw1234");
            UserInfoManager.instance.SetLoginUser(user);
            // A new GUID keeps this pack apart from any other on the server.
            var pack = new MapPackInfo { packName = "Pack", GUID = MapPackInfo.GetNewGuid() };
            pack.mapNameList.AddRange(new[] { "m1", "m2" });
            var handle = new MapPackRequestSendHandle();
            // Uploading and downloading are synchronous calls, so no frames have to run.
            Assert.True(handle.UploadMapPackInfo(pack).IsSuccess);
            var downloaded = handle.DownloadMapPack(pack.GUID);
            // GUID and name are compared together as one array.
            Assert.Equal(new[] { pack.GUID, "Pack" }, new[] { downloaded.GUID, downloaded.packName });
            Assert.Equal(pack.mapNameList, downloaded.mapNameList);

            // The server-side pack model is a separate type, identified here by the GUID alone.
            var record = new PlayerMapInfo { Score = 30, MapProgress = 2, FastSecond = 50, User = user, MapPack = new CAcidServerCommon.Model.MapPackInfo { GUID = pack.GUID } };
            bool sent = false;
            // Posts the score record; the callback's first argument reports success.
            HttpSendManager.instance.SendAsync("MapPackInfo/UpdateScoreWithAddUserScore", new JsonString { String = LitJson.JsonMapper.ToJson(record) }, "POST", (ok, m) => sent = ok);
            Online.Until(() => sent);
            TopFiveScore top = null;
            // Both the top-five fetch and the local score update go out before the wait, which
            // ends when both have come back.
            handle.GetBestScoreInServer(pack.GUID, t => top = t);
            pack.UpdateAllTypeUserPlayerInfo();
            Online.Until(() => top != null && pack.scoreArr[0] == 30);
            // gina is the only player with a score on this pack.
            Assert.Equal(new[] { "gina" }, top.playerNameList_Norm);
            Assert.Equal(2, pack.progressArr[0]);
        }

        /// <summary>The guest login's scene objects.</summary>
        class GuestParts : MonoBehaviour
        {
            /// <summary>
            /// Runs when Part activates the object, adding the three managers that carry out the
            /// guest login.
            /// </summary>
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
            // An empty scene, so switching to multiplayer mode succeeds with nothing loaded.
            EngineHost.RegisterScene("MultiplayerMode", () => { });
            var go = Node("OnlineServices", null);
            // Kept inactive until baseAddress is set, so the managers wake with the server address
            // in place.
            go.SetActive(false);
            go.AddComponent<HttpSendManager>().baseAddress = host.Game.Url;
            go.AddComponent<UserInfoManager>();
            go.AddComponent<HttpManager>();
            go.SetActive(true);
            var hint = Node("HintText", null);
            // The hint is built the same way: its Text is set before activation.
            hint.SetActive(false);
            hint.AddComponent<Image>();
            hint.AddComponent<HintTextUI>().textComponent = Node("Text", hint.transform).AddComponent<Text>();
            hint.SetActive(true);
            // One frame, so the new components' Start methods run before the test continues.
            EngineHost.Step();
        }

        /// <summary>A scene part: its component with every public UI field filled; a dialog also gets a background and a window.</summary>
        public static T Part<T>(Action<T> setup = null, bool active = true) where T : MonoBehaviour
        {
            // The root object is named after the component type.
            var go = Node(typeof(T).Name, null);
            // Inactive, so every field is filled before the component's Awake and OnEnable run.
            go.SetActive(false);
            var part = go.AddComponent<T>();
            // Dialogs get their base class's background and window here, because the field loop
            // below only sees fields declared on T.
            var dialog = part as FullScreenDialogBase;
            if (dialog != null)
            {
                dialog.background = Node("Background", go.transform).AddComponent<CanvasGroup>();
                dialog.background.gameObject.AddComponent<Image>();
                dialog.window = Node("Window", go.transform).transform;
            }
            // DeclaredOnly leaves out inherited fields.
            foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // Skips private fields without SerializeField and any field that already has a
                // value.
                if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(part) != null) continue;
                // Each child is named after its field, so code can later find it with
                // transform.Find.
                var child = Node(f.Name, go.transform);
                // A GameObject field takes the child itself.
                if (f.FieldType == typeof(GameObject)) f.SetValue(part, child);
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    // Buttons and sliders get Text children named Label, NameLabel and ValueLabel.
                    if (f.FieldType == typeof(Button) || f.FieldType == typeof(CustomSlider))
                        foreach (var label in new[] { "Label", "NameLabel", "ValueLabel" }) Node(label, child.transform).AddComponent<Text>();
                    // A component the child already has is reused: a RectTransform field gets the
                    // child's own RectTransform instead of a second one.
                    f.SetValue(part, child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
                }
                else UnityEngine.Object.DestroyImmediate(child);
            }
            // Setup runs while the object is still inactive, so it can change fields before the
            // component wakes.
            if (setup != null) setup(part);
            if (!active)
            {
                // Inactive parts are registered as prefabs under "Prefabs/" plus the type name and
                // returned without running a frame.
                EngineHost.RegisterPrefab("Prefabs/" + typeof(T).Name, go);
                return part;
            }
            // Activating wakes the component, and one frame runs its Start.
            go.SetActive(true);
            EngineHost.Step();
            return part;
        }

        /// <summary>The multiplayer scene with the lobby manager hosting, on the game room page as a room form leaves it.</summary>
        public static CAGameLobbyManager Host(ServerHost host, Action<CAGameLobbyManager> setup = null)
        {
            var lobby = Lobby(host, setup);
            // The host flag is set before switching pages and starting the host.
            lobby.isHost = true;
            GameRoomPage.instance.Enable();
            // Index 2 is the game room page, the third page Lobby adds.
            lobby.pageSwitcher.SwitchToIndex(2);
            lobby.StartHost();
            // Three frames let the host start and its own player appear.
            EngineHost.StepFrames(3);
            return lobby;
        }

        /// <summary>A second player's client joined to the hosted room and ready, as its card.</summary>
        public static CALobbyPlayer Join(CAGameLobbyManager lobby)
        {
            // A second client on loopback announces it is ready and asks for a player.
            var page = GameRoomPage.instance;
            var second = new NetworkClient();
            second.Connect("127.0.0.1", lobby.networkPort);
            second.Send(MsgType.Ready, new EmptyMessage());
            second.Send(MsgType.AddPlayer, new IntegerMessage(0));
            // The host's card is at index 0, so the joined client's card is at index 1.
            Until(() => page.lobbyPlayers.Count == 2);
            // Readiness is sent for the joined card's own slot.
            second.Send(MsgType.LobbyReadyToBegin, new LobbyReadyToBeginMessage { slotId = page.lobbyPlayers[1].slot, readyState = true });
            return page.lobbyPlayers[1];
        }

        /// <summary>The multiplayer scene: the lobby manager switching the internet rooms, LAN rooms and game room pages,
        /// each room form listing the shipped map packs, and the relay client pointed at the relay.</summary>
        public static CAGameLobbyManager Lobby(ServerHost host, Action<CAGameLobbyManager> setup = null)
        {
            // The chat client and the relay client exist before the lobby wakes; the relay is
            // reached at OwnAddress.
            Part<LobbyChatClient>(c => { c.serverIP = "127.0.0.1"; c.serverPort = host.Chat.Port; c.autoReconnect = false; });
            Part<UNetProxyClient>(p => { p.proxyServerIP = OwnAddress.ToString(); p.proxyServerPort = host.Relay.Port; });
            // The pages' root stays inactive until all three pages are under it, and is activated
            // at the end.
            var pages = Node("Pages", null);
            pages.SetActive(false);
            var lobby = Part<CAGameLobbyManager>(l =>
            {
                l.pageSwitcher = pages.AddComponent<PageSwitcher>();
                l.needActivatingObjects = new GameObject[0];
                // The portrait button gets an Image as well, which the bare field child does not
                // have.
                l.lobbyPlayerPrefab = Part<CALobbyPlayer>(p => p.headPotraitButton.gameObject.AddComponent<Image>(), false);
                if (setup != null) setup(l);
            });
            // Registered as prefabs for the scene to create from; the chat room manager's bare UI
            // child is removed.
            PrefabRepertory.instance.gameManager = Part<GameManager>(null, false).gameObject;
            PrefabRepertory.instance.chatRoomManager = Part<ChatRoomManager>(m => Drop(m.currentUI), false).gameObject;
            Part<ChatRoomUIRoot>();
            // One toggle item prefab is shared by the online and LAN pages.
            var item = Part<GameRoomToggleItem>(i => i.lineSprites = new Sprite[0], false).gameObject;
            // The order of these three parents fixes the page indices: online 0, LAN 1, game room
            // 2.
            Part<OnlineGamePage>(p => { p.gameRoomToggleItemPrefab = item; p.gameRoomContainer.gameObject.AddComponent<IndexToggleGroup>(); p.gameRoomInfoInput = RoomForm(p.gameRoomInfoInput); }).transform.SetParent(pages.transform, false);
            Part<LANGamePage>(p => { p.gameRoomToggleItemPrefab = item; p.gameRoomContainer.gameObject.AddComponent<ToggleGroup>(); p.gameRoomInfoInput = RoomForm(p.gameRoomInfoInput); }).transform.SetParent(pages.transform, false);
            Part<GameRoomPage>(p =>
            {
                // The bare panel child is replaced by a fully built PlayerInfoShowPanel.
                Drop(p.playerInfoShowPanel);
                p.playerInfoShowPanel = Part<PlayerInfoShowPanel>();
                // Adds a Text at TitleBG/TitleLabel under the page.
                Node("TitleLabel", Node("TitleBG", p.transform).transform).AddComponent<Text>();
            }).transform.SetParent(pages.transform, false);
            pages.SetActive(true);
            // One frame after activation so the pages start.
            EngineHost.Step();
            return lobby;
        }

        /// <summary>Registers the play scene (engine data), returning its name: the map with the grid and component prefabs
        /// the shipped maps use, the camera, the cursor, the input, the loading page, the car picker, the result animation, the car's
        /// status, death and HUD displays, the joystick and the debug panel.</summary>
        public static string PlayScene()
        {
            // The grids are registered under their bare names, not under "Prefabs/".
            EngineHost.RegisterPrefab("GroundGrid", Part<GroundGrid>(g => g.gameObject.AddComponent<SpriteRenderer>(), false).gameObject);
            EngineHost.RegisterPrefab("TerrainGrid", Part<TerrainGrid>(g =>
            {
                g.gameObject.AddComponent<SpriteRenderer>();
                // Finds m_SubGridGroup by name, which works because Part names each field's child
                // after the field; nine sub-grids are added there.
                for (int i = 0; i < 9; i++) Node("Sub" + i, g.transform.Find("m_SubGridGroup")).AddComponent<SpriteRenderer>();
            }, false).gameObject);
            // The start point is tagged "StartPoint".
            MapComponent<StartPoint>(c => c.tag = "StartPoint");
            MapComponent<EndPoint>();
            MapComponent<RoadSign>();
            // Built once as inactive prefabs; the scene loader copies them every time the scene
            // loads.
            var parts = new GameObject[]
            {
                Part<MapCreater>(m =>
                {
                    Node("ComponentLayer", m.transform).AddComponent<SpriteRendererGroup>();
                    Node("HelperLayer", m.transform);
                    // Adds four BoxCollider2D components to the m_MapBorder child.
                    for (int i = 0; i < 4; i++) m.transform.Find("m_MapBorder").gameObject.AddComponent<BoxCollider2D>();
                }, false).gameObject,
                Part<GameCamera>(c =>
                {
                    // The camera is tagged MainCamera and gets a Camera and both image effect
                    // components.
                    c.tag = "MainCamera";
                    c.gameObject.AddComponent<Camera>();
                    c.gameObject.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
                    c.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>();
                }, false).gameObject,
                Part<CursorController>(null, false).gameObject,
                Part<TempObjPool>(null, false).gameObject,
                Part<PlayerActionInputManager>(null, false).gameObject,
                Part<StoryEventController>(null, false).gameObject,
                Part<LoadingPage>(null, false).gameObject,
                Part<CharacterSelector>(null, false).gameObject,
                Part<GameResultUIAnimationController>(r => r.gameObject.AddComponent<Animator>(), false).gameObject,
                Part<PlayerStatusPanel>(null, false).gameObject,
                Part<DeadDisplay>(null, false).gameObject,
                Part<HUDManager>(null, false).gameObject,
                Part<SingleJoystick>(j => j.gameObject.AddComponent<SingleJoystickTouchController>(), false).gameObject,
                Part<DebugPanel>(d => Drop(d.currentPlayer), false).gameObject,
            };
            EngineHost.RegisterScene("PlayScene", () =>
            {
                // Each load creates fresh copies of every part, so a reloaded scene starts clean.
                foreach (var part in parts) UnityEngine.Object.Instantiate(part);
                var terrains = Node("TerrainPicker", null).AddComponent<TerrainPicker>();
                // The private m_AllTerrains field is given one TerrainInfo through reflection.
                typeof(TerrainPicker).GetField("m_AllTerrains", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(terrains, new[] { new TerrainInfo() });
                Content(terrains);
            });
            // The returned name becomes the lobby's playScene.
            return "PlayScene";
        }

        /// <summary>A map component's prefab, found where MapCreater loads it.</summary>
        static void MapComponent<T>(Action<T> setup = null) where T : ComponentBase
        {
            // Registered under "Prefabs/Components/" plus the type name.
            EngineHost.RegisterPrefab("Prefabs/Components/" + typeof(T).Name, Part<T>(c =>
            {
                foreach (var type in new[] { typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Animator), typeof(ActionGroup) }) c.gameObject.AddComponent(type);
                // A child collider tagged "RuntimeCollider" is added to every component.
                Node("RuntimeCollider", c.transform).AddComponent<BoxCollider2D>().tag = "RuntimeCollider";
                if (setup != null) setup(c);
            }, false).gameObject);
        }

        /// <summary>Gives a picker its scroll view's content.</summary>
        static void Content(TogglePickerBase picker)
        {
            // The picker's own transform serves as its content.
            typeof(TogglePickerBase).GetField("m_ContentTran", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(picker, picker.transform);
        }

        /// <summary>A room form in place of the bare one, its map picker listing the shipped map packs.</summary>
        static GameRoomInfoInput RoomForm(GameRoomInfoInput bare)
        {
            // The bare form child is removed before the full form takes its place.
            Drop(bare);
            return Part<GameRoomInfoInput>(f =>
            {
                f.gameObject.AddComponent<CanvasGroup>();
                // Two IndexToggles go under the password switch.
                for (int i = 0; i < 2; i++) Node("Toggle" + i, f.needPasswordSwitch.transform).AddComponent<IndexToggle>();
                // The map picker's items are built from a registered prefab with a Toggle.
                f.mapFilePicker.toggleItemPrefab = Part<MapPackToggleItem>(i => i.gameObject.AddComponent<Toggle>(), false).gameObject;
                Content(f.mapFilePicker);
            });
        }

        /// <summary>Drops the bare child that Part made for a field the scene fills with a part of its own.</summary>
        public static void Drop(Component bare)
        {
            // DestroyImmediate removes the whole child now instead of at the end of the frame.
            UnityEngine.Object.DestroyImmediate(bare.gameObject);
        }

        /// <summary>This machine's first address other than loopback: UNetProxyClient takes a datagram from loopback for
        /// local game traffic, so the relay answers only from another address.</summary>
        public static readonly IPAddress OwnAddress = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)) ?? IPAddress.Loopback;

        /// <summary>A user registered on the game server, as it answered.</summary>
        public static User Register(string name, string password)
        {
            // The reply stays null until the server answers, which ends the wait below.
            string reply = null;
            // Lv 3 is why logged-in users read level 3.
            var user = new User { UserName = name, PassWord = password, PlayerName = name, Lv = 3 };
            HttpSendManager.instance.SendAsync("User/Regist", new JsonString { String = LitJson.JsonMapper.ToJson(user) }, "POST", (ok, m) => reply = m);
            Until(() => reply != null);
            // The reply is decoded twice: first as a ReturnMessage, then its BackJsonStr as the
            // User.
            return LitJson.JsonMapper.ToObject<User>(LitJson.JsonMapper.ToObject<ReturnMessage>(reply).BackJsonStr);
        }

        /// <summary>The lobby chat client connected to the chat server, its public IP received.</summary>
        public static LobbyChatClient Chat(ServerHost host, string name)
        {
            var chat = Part<LobbyChatClient>();
            chat.serverIP = "127.0.0.1";
            chat.serverPort = host.Chat.Port;
            chat.autoReconnect = false;
            // Reconnecting is off, so a dropped connection stays dropped.
            chat.Connect(name, 3);
            // The public IP is set once the chat server answers, so a non-null value marks the
            // connection as made.
            Until(() => chat.publicIP != null);
            return chat;
        }

        public static GameObject Node(string name, Transform parent)
        {
            // A RectTransform, so the node can hold UI components.
            var go = new GameObject(name, typeof(RectTransform));
            // SetParent with false keeps the node's local position and scale.
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Runs frames until the condition holds; the servers answer on other threads.</summary>
        public static void Until(Func<bool> condition, float seconds = 5f, bool mustHold = true)
        {
            // A wall-clock deadline, because the servers answer on their own threads whatever the
            // engine time.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                // With mustHold off, running out of time just returns, so Until(() => false, 0.5f,
                // false) runs frames for half a second.
                if (DateTime.UtcNow > end && !mustHold) return;
                // Otherwise running out of time fails the test with "timed out".
                Assert.True(DateTime.UtcNow < end, "timed out");
                EngineHost.Step();
                // A short sleep between frames gives the server threads time to run.
                Thread.Sleep(2);
            }
        }
    }
}
