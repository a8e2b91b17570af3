using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalnoVik.Host
{
    /// <summary>
    /// Starts the server stand-in (unless --join), then the game from LoadingScene, and plays typed
    /// commands on the device until quit or the end of the input.
    ///   --join         use a server another start program already runs on --port
    ///   --profile NAME the device's storage (PlayerPrefs and downloads), for a second player
    /// Other arguments are the server's settings (--port N, --status N, --message TEXT, ...).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool join = false;
            string profile = "player";
            List<string> serverArgs = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--join") join = true;
                else if (args[i] == "--profile") profile = args[++i];
                else serverArgs.Add(args[i]);
            }

            string root = FindRepositoryRoot();
            ServerSettings settings = ServerSettings.FromArgsAndEnvironment(serverArgs.ToArray());
            if (settings.DataRoot == null)
                settings.DataRoot = Path.Combine(root, "001_JalnoVik");
            settings.Clock = GameClock();
            RunningServer server = join ? null : GameServer.Program.Start(settings);
            try
            {
                Device device = Start(root, settings.Port, Path.Combine(root, ".device", profile), Console.Out);
                Console.WriteLine(Device.Help);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (Console.IsInputRedirected)
                        Console.WriteLine("> " + line);
                    if (!device.Run(line))
                        break;
                }
            }
            finally
            {
                if (server != null)
                    server.Stop();
            }
            return 0;
        }

        /// <summary>
        /// Sets the device up against the server on that port and opens the first scene.
        /// </summary>
        public static Device Start(string root, int port, string storage, TextWriter output)
        {
            Directory.CreateDirectory(storage);
            Engine.PersistentDataPath = storage;
            Engine.ResourcesPath = Resources(root, port, storage);
            Scenes.Register();
            Engine.AwaitingReplies = NetworkLink.Awaiting;
            SceneManager.LoadScene("LoadingScene");
            Device device = new Device(output);
            device.Settle();
            return device;
        }

        /// <summary>
        /// The hosted server's clock: the real time now, moved on by the game time stepped from
        /// now on, so the server's time rules count the time the game counts.
        /// </summary>
        public static Func<DateTime> GameClock()
        {
            DateTime start = DateTime.UtcNow;
            double stepped = Engine.SteppedSeconds;
            return () => start.AddSeconds(Engine.SteppedSeconds - stepped);
        }

        /// <summary>
        /// The shipped resources name the server at port 5080 (its TCP endpoint at 5081); for another
        /// port the device gets a copy that names that one.
        /// </summary>
        private static string Resources(string root, int port, string storage)
        {
            string shipped = Path.Combine(root, "001_JalnoVik", "Resources");
            if (port == 5080)
                return shipped;

            string copy = Path.Combine(storage, "Resources");
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(shipped, "*.json"))
            {
                string text = File.ReadAllText(file).Replace("127.0.0.1:5080", "127.0.0.1:" + port)
                    .Replace("\"serverPort\": " + ServerSettings.TcpPortFor(5080), "\"serverPort\": " + ServerSettings.TcpPortFor(port));
                File.WriteAllText(Path.Combine(copy, Path.GetFileName(file)), text);
            }
            return copy;
        }

        public static string FindRepositoryRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (dir != null && !Directory.Exists(Path.Combine(dir, "001_JalnoVik")))
                dir = Path.GetDirectoryName(dir);
            return dir ?? Directory.GetCurrentDirectory();
        }
    }
}
