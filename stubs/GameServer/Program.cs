// Stand-in for the game's servers (application data server, account service and game API).
// This file starts the stand-in: one ASP.NET Core program bound to 127.0.0.1 only, on the port
// of the settings, that serves on that one port
//   /appdata/...                     application data server (ApplicationInfo.json, StaticDataJSON)
//   /bundles/..., /localization/...  asset bundles and the language bundles
//   /accounts/API/*.php              Dalvevan account service
//   /api/...                         game API (ServerUrls)
// and, on the next port (ServerSettings.TcpPortFor), the TCP endpoint of the network manager.
// Main runs it until Ctrl+C (or, with --write-bundles, writes the blank asset bundles and exits);
// Start runs it in-process (for tests) and returns a handle to stop it.

using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Program
    {
        private static readonly Regex RepeatedSlashes = new Regex("/{2,}");

        public static int Main(string[] args)
        {
            ServerSettings settings;
            try
            {
                settings = ServerSettings.FromArgsAndEnvironment(args);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("GameServer: " + exception.Message);
                return 2;
            }

            if (settings.WriteBundles)
            {
                string folder = System.IO.Path.Combine(settings.DataRoot, "AssetBundles");
                int count = new BundleCatalog(new StaticData(settings.DataRoot)).Write(folder);
                Console.WriteLine("GameServer: wrote " + count + " bundles and the " + BundleCatalog.DefaultLanguage + " language files to " + folder);
                return 0;
            }

            using (RunningServer server = Start(settings))
            {
                Console.WriteLine("GameServer listening on " + server.BaseUrl + " (data: " + settings.DataRoot + ")");
                server.App.WaitForShutdownAsync().GetAwaiter().GetResult();
            }
            return 0;
        }

        /// <summary>Starts the stand-in on 127.0.0.1:port (0 = a free port) with dataRoot and the other settings from the environment.</summary>
        public static RunningServer Start(int port, string dataRoot)
        {
            ServerSettings settings = ServerSettings.FromArgsAndEnvironment(new[] { "--port", port.ToString(System.Globalization.CultureInfo.InvariantCulture), "--data", dataRoot });
            return Start(settings);
        }

        /// <summary>Starts the stand-in with the given settings and returns once it accepts requests.</summary>
        public static RunningServer Start(ServerSettings settings)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(Program).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, settings.Port));

            ServerState state = new ServerState(settings.Clock);
            StaticData staticData = new StaticData(settings.DataRoot);

            WebApplication app = builder.Build();

            // Some client addresses are joined with a double slash ("<bundles>/" + "/AssetBundleInfo.json").
            app.Use((context, next) =>
            {
                string path = context.Request.Path.Value;
                if (path != null && path.Contains("//"))
                {
                    context.Request.Path = new PathString(RepeatedSlashes.Replace(path, "/"));
                }
                return next(context);
            });
            app.UseRouting();

            new AppDataServer(settings, staticData).Map(app);
            new AssetBundleServer(settings).Map(app);
            new AccountService(state).Map(app);
            new GameApi(state, staticData).Map(app);

            app.StartAsync().GetAwaiter().GetResult();

            IServerAddressesFeature addresses = app.Services.GetService(typeof(IServer)) is IServer server ? server.Features.Get<IServerAddressesFeature>() : null;
            int boundPort = settings.Port;
            if (addresses != null && addresses.Addresses.Count > 0)
            {
                boundPort = new Uri(addresses.Addresses.First()).Port;
            }
            return new RunningServer(app, state, settings, boundPort) { Tcp = new TcpEndpoint(state, ServerSettings.TcpPortFor(boundPort)) };
        }
    }

    /// <summary>A started stand-in: its state, its address, and Stop.</summary>
    public sealed class RunningServer : IDisposable, IAsyncDisposable
    {
        public WebApplication App { get; private set; }
        public ServerState State { get; private set; }
        public ServerSettings Settings { get; private set; }
        public int Port { get; private set; }

        /// <summary>The TCP endpoint of the network manager, on ServerSettings.TcpPortFor(Port).</summary>
        public TcpEndpoint Tcp { get; internal set; }

        /// <summary>http://127.0.0.1:port (the game API base address).</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        public string ApplicationDataServerAddress { get { return BaseUrl + AppDataServer.Prefix; } }
        public string AssetBundleServerAddress { get { return BaseUrl + AssetBundleServer.BundlePrefix; } }
        public string LocalizationAssetBundleServerAddress { get { return BaseUrl + AssetBundleServer.LocalizationPrefix; } }
        public string AccountServiceAddress { get { return BaseUrl + AccountService.Prefix + "/"; } }

        private bool stopped;

        public RunningServer(WebApplication app, ServerState state, ServerSettings settings, int port)
        {
            App = app;
            State = state;
            Settings = settings;
            Port = port;
        }

        public async Task StopAsync()
        {
            if (stopped)
            {
                return;
            }
            stopped = true;
            if (Tcp != null)
            {
                Tcp.Dispose();
            }
            await App.StopAsync();
            await App.DisposeAsync();
        }

        public void Stop()
        {
            StopAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Stop();
        }

        public ValueTask DisposeAsync()
        {
            return new ValueTask(StopAsync());
        }
    }
}
