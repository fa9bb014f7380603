// Stand-in of the game's servers: starts and stops every service in this process (the console program and tests).
// Plain replacement so the game's code runs here.
using System;
using System.Net;

namespace CAcid.Servers
{
    public sealed class ServerHost : IDisposable
    {
        public GameServer Game { get; private set; }
        public GameCmsServer Cms { get; private set; }
        public LobbyWebServer Lobby { get; private set; }
        public LobbyChatServer Chat { get; private set; }
        public RelayServer Relay { get; private set; }
        public StunServer Stun { get; private set; }

        /// <summary>
        /// Starts every service. With no settings each takes a free port on 127.0.0.1; the properties tell which.
        /// </summary>
        public static ServerHost Start(ServerSettings settings = null)
        {
            settings = settings ?? new ServerSettings();
            var host = new ServerHost();
            host.Chat = new LobbyChatServer();
            host.Chat.Start(settings.Chat);
            host.Game = new GameServer();
            host.Game.Start(settings.Game);
            host.Cms = new GameCmsServer();
            host.Cms.Start(settings.Cms);
            host.Lobby = new LobbyWebServer(() => host.Chat.ConnectedCount);
            host.Lobby.Start(settings.Lobby);
            host.Relay = new RelayServer();
            host.Relay.Start(settings.RelayAddress, settings.Relay);
            host.Stun = new StunServer();
            host.Stun.Start(IPAddress.Loopback, settings.Stun);
            return host;
        }

        public void Stop()
        {
            Game.Stop();
            Cms.Stop();
            Lobby.Stop();
            Chat.Stop();
            Relay.Stop();
            Stun.Stop();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
