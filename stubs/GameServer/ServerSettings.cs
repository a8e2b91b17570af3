// Stand-in for the game's servers (application data server, account service and game API).
// This file holds the stand-in's settings and reads them from the command line (--port N,
// --data PATH, --status N, --message TEXT, --app-version X, --no-phrase-file LANG (the language
// stays listed but its phrase info answers 404), and --write-bundles, which writes
// the blank asset bundles into <data>/AssetBundles and exits) or from the environment
// (GAMESERVER_PORT, GAMESERVER_DATA, GAMESERVER_STATUS, GAMESERVER_MESSAGE,
// GAMESERVER_APP_VERSION). A command-line argument wins over the environment.

using System;
using System.Globalization;
using System.IO;

namespace GameServer
{
    public class ServerSettings
    {
        public const int DefaultPort = 5080;

        /// <summary>The TCP endpoint's port for an HTTP port: the next one (5081 beside 5080, as in the ApplicationConfiguration resource).</summary>
        public static int TcpPortFor(int httpPort)
        {
            return httpPort + 1;
        }

        /// <summary>TCP port on 127.0.0.1. 0 lets the system pick a free port.</summary>
        public int Port = DefaultPort;

        /// <summary>The folder that holds StaticDataJSON/ and AssetBundles/ (normally 001_JalnoVik).</summary>
        public string DataRoot;

        /// <summary>ApplicationInfo.json ServerStatus: 0 = normal, 1 = announcement (the client stops loading and shows ServerMessage).</summary>
        public int ServerStatus = 0;

        /// <summary>ApplicationInfo.json ServerMessage.</summary>
        public string ServerMessage = string.Empty;

        /// <summary>ApplicationInfo.json Version: the newest client version. A client whose Application.version is lower is out of date.</summary>
        public double ApplicationVersion = 1.0;

        /// <summary>--no-phrase-file: a listed language whose &lt;lang&gt;PhraseInfo.json is not served.</summary>
        public string LanguageWithoutPhraseFile;

        /// <summary>--write-bundles: write the blank bundles (BundleCatalog) instead of serving.</summary>
        public bool WriteBundles;

        /// <summary>The server's one clock (UTC), read by every time rule: real time, unless the
        /// process that hosts the server moves it with its game's time.</summary>
        public Func<DateTime> Clock = () => DateTime.UtcNow;

        public static ServerSettings FromArgsAndEnvironment(string[] args)
        {
            ServerSettings settings = new ServerSettings();

            string port = Environment.GetEnvironmentVariable("GAMESERVER_PORT");
            string data = Environment.GetEnvironmentVariable("GAMESERVER_DATA");
            string status = Environment.GetEnvironmentVariable("GAMESERVER_STATUS");
            string message = Environment.GetEnvironmentVariable("GAMESERVER_MESSAGE");
            string version = Environment.GetEnvironmentVariable("GAMESERVER_APP_VERSION");

            for (int i = 0; args != null && i < args.Length; i++)
            {
                string name = args[i];
                if (name == "--write-bundles")
                {
                    settings.WriteBundles = true;
                    continue;
                }
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (name)
                {
                    case "--port": port = value; i++; break;
                    case "--data": data = value; i++; break;
                    case "--status": status = value; i++; break;
                    case "--message": message = value; i++; break;
                    case "--app-version": version = value; i++; break;
                    case "--no-phrase-file": settings.LanguageWithoutPhraseFile = value; i++; break;
                    default: throw new ArgumentException("Unknown argument: " + name + " (known: --port N, --data PATH, --status N, --message TEXT, --app-version X, --no-phrase-file LANG, --write-bundles)");
                }
                if (value == null)
                {
                    throw new ArgumentException("Missing value after " + name);
                }
            }

            if (!string.IsNullOrEmpty(port))
            {
                settings.Port = int.Parse(port, CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(status))
            {
                settings.ServerStatus = int.Parse(status, CultureInfo.InvariantCulture);
            }
            if (message != null)
            {
                settings.ServerMessage = message;
            }
            if (!string.IsNullOrEmpty(version))
            {
                settings.ApplicationVersion = double.Parse(version, CultureInfo.InvariantCulture);
            }
            settings.DataRoot = string.IsNullOrEmpty(data) ? FindDefaultDataRoot(Directory.GetCurrentDirectory()) : Path.GetFullPath(data);
            return settings;
        }

        /// <summary>
        /// Walks up from the start folder to the folder that contains 001_JalnoVik and returns
        /// that 001_JalnoVik folder.
        /// </summary>
        public static string FindDefaultDataRoot(string startFolder)
        {
            DirectoryInfo folder = new DirectoryInfo(Path.GetFullPath(startFolder));
            while (folder != null)
            {
                string candidate = Path.Combine(folder.FullName, "001_JalnoVik");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
                folder = folder.Parent;
            }
            throw new DirectoryNotFoundException("No folder containing 001_JalnoVik above " + startFolder + "; pass --data PATH or set GAMESERVER_DATA.");
        }
    }
}
