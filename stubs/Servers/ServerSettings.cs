// Stand-in of the game's servers: the ports of each service. Plain replacement so the game's code runs here.
using System;
using System.Net;

namespace CAcid.Servers
{
    /// <summary>
    /// Ports of the stand-in services (0 lets the system choose a free one), and the relay's address.
    /// </summary>
    public class ServerSettings
    {
        public int Game;
        public int Cms;
        public int Lobby;
        public int Chat;
        public int Relay;
        public int Stun;

        /// <summary>
        /// UNetProxyClient takes any datagram from a loopback address for local game traffic, so a client
        /// reaches the relay only at an address of this machine other than 127.x.
        /// </summary>
        public IPAddress RelayAddress = IPAddress.Loopback;

        /// <summary>
        /// Defaults of `dotnet run --project stubs/Servers`, all in this one place.
        /// </summary>
        public static ServerSettings Defaults()
        {
            return new ServerSettings { Game = 8082, Cms = 8080, Lobby = 8081, Chat = 1702, Relay = 1703, Stun = 3478 };
        }

        public const string Usage = "usage: Servers [--game N] [--cms N] [--lobby N] [--chat N] [--relay N] [--stun N] [--relay-ip A]   (port 0 = a free port)";

        /// <summary>
        /// The defaults, overridden by "--name value" pairs.
        /// </summary>
        public static ServerSettings Parse(string[] args)
        {
            ServerSettings settings = Defaults();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 >= args.Length)
                    throw new ArgumentException(Usage);

                string value = args[i + 1];
                switch (args[i])
                {
                    case "--game": settings.Game = int.Parse(value); break;
                    case "--cms": settings.Cms = int.Parse(value); break;
                    case "--lobby": settings.Lobby = int.Parse(value); break;
                    case "--chat": settings.Chat = int.Parse(value); break;
                    case "--relay": settings.Relay = int.Parse(value); break;
                    case "--stun": settings.Stun = int.Parse(value); break;
                    case "--relay-ip": settings.RelayAddress = IPAddress.Parse(value); break;
                    default: throw new ArgumentException(Usage);
                }
            }
            return settings;
        }
    }
}
