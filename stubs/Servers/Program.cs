// Stand-in of the game's servers: the console program `dotnet run --project stubs/Servers [--game N ...]`.
// Plain replacement so the game's code runs here.
using System;
using System.Threading;

namespace CAcid.Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerSettings settings;
            try
            {
                settings = ServerSettings.Parse(args);
            }
            catch (Exception)
            {
                Console.Error.WriteLine(ServerSettings.Usage);
                return 1;
            }

            using (ServerHost host = ServerHost.Start(settings))
            {
                Console.WriteLine("game server API  " + host.Game.Url);
                Console.WriteLine("game-cms API     " + host.Cms.Url);
                Console.WriteLine("lobby web API    " + host.Lobby.Url);
                Console.WriteLine("lobby chat (TCP) 127.0.0.1:" + host.Chat.Port);
                Console.WriteLine("relay (UDP)      " + settings.RelayAddress + ":" + host.Relay.Port);
                Console.WriteLine("STUN (UDP)       127.0.0.1:" + host.Stun.Port);
                Console.WriteLine("Ctrl+C stops.");

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.Wait();
            }
            return 0;
        }
    }
}
