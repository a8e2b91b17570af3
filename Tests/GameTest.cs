using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using JalnoVik.Host;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JalnoVik.Tests
{
    /// <summary>
    /// A job's test: the server stand-in on a free port, and a freshly started device (the
    /// game's static state as after a restart) driven through the start program's commands.
    /// </summary>
    public abstract class GameTest : EngineTest
    {
        /// <summary>The next port to try: below the system's range of client ports, so the TCP
        /// endpoint on the port after it is not taken by a client connection.</summary>
        private static int nextPort = 20000 + Environment.ProcessId % 1000 * 10;

        protected readonly RunningServer server;
        protected readonly StringWriter output = new StringWriter();
        protected Device device;

        protected GameTest(params string[] serverSettings)
        {
            RestartProcessStatics();
            string root = JalnoVik.Host.Program.FindRepositoryRoot();
            ServerSettings settings = ServerSettings.FromArgsAndEnvironment(serverSettings.Concat(new[] { "--port", FreePortPair().ToString(), "--data", Path.Combine(root, "001_JalnoVik") }).ToArray());
            settings.Clock = JalnoVik.Host.Program.GameClock();
            server = GameServer.Program.Start(settings);
            device = JalnoVik.Host.Program.Start(root, server.Port, dataPath, output);
        }

        /// <summary>A port that is free with the one after it (the server's TCP endpoint).</summary>
        private static int FreePortPair()
        {
            while (!CanListen(nextPort) || !CanListen(nextPort + 1))
                nextPort += 2;
            nextPort += 2;
            return nextPort - 2;
        }

        private static bool CanListen(int port)
        {
            System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
            try
            {
                listener.Start();
                return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Closes the app and opens it again, on this device's storage or on another device's.
        /// </summary>
        protected void Restart(string storage)
        {
            Engine.Reset();
            CyroNix.Utility.Messenger.Cleanup();
            RestartProcessStatics();
            device = JalnoVik.Host.Program.Start(JalnoVik.Host.Program.FindRepositoryRoot(), server.Port, storage, output);
        }

        public override void Dispose()
        {
            base.Dispose();
            server.Stop();
        }

        protected void SignUp(string nick, string email, string password)
        {
            Play("tap InstructionBox LoadingButtonEvent",
                "tap CreateNewAccountButton LoginButtonEvent",
                "type UsernameTextField LoginTextEvent " + nick,
                "type EmailTextField LoginTextEvent " + email,
                "type PasswordTextField LoginTextEvent " + password,
                "tap SignUpButton RegisterButtonEvent");
        }

        protected void RegisterTeam(string team)
        {
            Play("tap Flag#28 FlagButtonEvent",
                "type UsernameTextField@playerNameText UsernameEvent " + team,
                "tap NextButton NextButtonEvent",
                "tap FemaleButton#1 GenderButtonEvent",
                "tap SkinButton#2 SkinColorEvent",
                "tap ConfirmButton ConfirmButtonEvent");
        }

        /// <summary>
        /// A new user signs up and registers a team: the main menu is open afterwards.
        /// </summary>
        protected void NewPlayerInMainMenu(string nick, string email, string team)
        {
            SignUp(nick, email, "secret12");
            RegisterTeam(team);
        }

        /// <summary>
        /// Runs start-program commands, one a line.
        /// </summary>
        protected void Play(params string[] commands)
        {
            foreach (string command in commands)
            {
                device.Run(command);
            }
        }

        /// <summary>
        /// Runs start-program commands and returns what the device printed meanwhile (toasts,
        /// opened addresses, the log viewer).
        /// </summary>
        protected string Printed(params string[] commands)
        {
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Play(commands);
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        protected string Shown
        {
            get { return string.Join("\n", device.Screen()); }
        }

        protected bool IsLoaded(string scene)
        {
            return SceneManager.GetSceneByName(scene).isLoaded;
        }

        private static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

        /// <summary>
        /// Records the game's and framework's static fields as a freshly started process has
        /// them, before any test runs.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RecordProcessStatics()
        {
            foreach (FieldInfo field in GameStatics())
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(field.DeclaringType.TypeHandle);
                initialStatics[field] = field.GetValue(null);
            }
        }

        /// <summary>
        /// Static fields go back to their initial values (collections empty again), as when the
        /// app process starts again.
        /// </summary>
        private static void RestartProcessStatics()
        {
            foreach (KeyValuePair<FieldInfo, object> initial in initialStatics)
            {
                object value = initial.Value is System.Collections.ICollection ? Activator.CreateInstance(initial.Value.GetType()) : initial.Value;
                initial.Key.SetValue(null, value);
            }
        }

        private static IEnumerable<FieldInfo> GameStatics()
        {
            foreach (Assembly assembly in new[] { typeof(CyroNix.ApplicationManager).Assembly, typeof(JalnoVik.Data.PlayerData).Assembly })
            {
                foreach (Type type in assembly.GetTypes().SelectMany(ClosedTypes).Distinct())
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsLiteral && !field.IsInitOnly)
                            yield return field;
                    }
                }
            }
        }

        private static IEnumerable<Type> ClosedTypes(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (!t.ContainsGenericParameters)
                    yield return t;
            }
        }
    }
}
