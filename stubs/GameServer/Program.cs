// Stands in for the game server's process entry: serves data/ and the game commands on 127.0.0.1.
using System;
using System.IO;

namespace GameServer
{
    /// <summary>
    /// Takes --port and --data, or else the nearest parent data folder with static.json, then
    /// starts the server and blocks forever.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") data = args[i + 1];
            }
            var server = Server.Start(port, data ?? FindData());
            Console.WriteLine("Game server stand-in on " + server.Url + ", data: " + server.DataDir);
            Console.WriteLine("Press Ctrl+C to stop.");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        static string FindData()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    if (File.Exists(Path.Combine(d.FullName, "data", "static.json")))
                        return Path.Combine(d.FullName, "data");
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }
    }
}
