// Stand-in for the game's servers (application data server, account service and game API).
// This file is the TCP endpoint of the framework's network manager (QualetraNetworkManager), on
// 127.0.0.1 at the port ServerSettings.TcpPortFor gives for the HTTP port. The wire format is the
// framework's: ASCII JSON documents {UniqueID:int, Data:doc}, each ended by '~'. Every request is
// answered with its own UniqueID; messages the server sends unasked carry UniqueID -1.
// Data.Action of a request:
//   Login   {Token} (a game API token) or {LoginID, LoginMethod}: the connection becomes the
//           player's; an earlier connection of the same player gets {Action:"ForceDisconnect"}.
//           Answers {Result:true, UserID, Username} or {Result:false, ErrorMessage}.
//   other   answers {Result:false, ErrorMessage} (not logged in, or an action not served here).
// Push sends a message unasked to a player's connection.

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace GameServer
{
    public sealed class TcpEndpoint : IDisposable
    {
        public const int PushID = -1;
        private const char Terminator = '~';

        private readonly ServerState state;
        private readonly TcpListener listener;
        private readonly object gate = new object();
        private readonly List<Connection> connections = new List<Connection>();
        private readonly Dictionary<string, Connection> players = new Dictionary<string, Connection>(StringComparer.Ordinal);
        private bool stopped;

        private sealed class Connection
        {
            public TcpClient Client;
            public string UserID;
        }

        public TcpEndpoint(ServerState state, int port)
        {
            this.state = state;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public int Port { get; private set; }

        /// <summary>UserIDs with a logged-in connection.</summary>
        public List<string> ConnectedPlayers
        {
            get
            {
                lock (gate)
                {
                    return new List<string>(players.Keys);
                }
            }
        }

        /// <summary>Sends {UniqueID:-1, Data:data} to the player's connection; false when the player has none.</summary>
        public bool Push(string userID, BsonDocument data)
        {
            Connection connection;
            lock (gate)
            {
                if (userID == null || !players.TryGetValue(userID, out connection))
                {
                    return false;
                }
            }
            return Send(connection, PushID, data);
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Connection connection = new Connection { Client = client };
                lock (gate)
                {
                    if (stopped)
                    {
                        client.Close();
                        return;
                    }
                    connections.Add(connection);
                }
                _ = Task.Run(() => ReadLoop(connection));
            }
        }

        private async Task ReadLoop(Connection connection)
        {
            byte[] buffer = new byte[1024];
            StringBuilder pending = new StringBuilder();
            try
            {
                NetworkStream stream = connection.Client.GetStream();
                int count;
                while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.ASCII.GetString(buffer, 0, count));
                    string text = pending.ToString();
                    int end;
                    while ((end = text.IndexOf(Terminator)) >= 0)
                    {
                        Handle(connection, text.Substring(0, end));
                        text = text.Substring(end + 1);
                    }
                    pending.Clear().Append(text);
                }
            }
            catch (Exception)
            {
            }
            Close(connection);
        }

        private void Handle(Connection connection, string message)
        {
            BsonDocument request;
            try
            {
                request = BsonSerializer.Deserialize<BsonDocument>(message);
            }
            catch (Exception)
            {
                return;
            }
            int? uniqueID = Wire.GetInt(request, "UniqueID");
            if (uniqueID == null)
            {
                return;
            }
            BsonDocument data = request.Contains("Data") && request["Data"].IsBsonDocument ? request["Data"].AsBsonDocument : null;
            Send(connection, uniqueID.Value, Answer(connection, data));
        }

        private BsonDocument Answer(Connection connection, BsonDocument data)
        {
            string action = Wire.GetString(data, "Action");
            if (action == null)
            {
                return Wire.Failure("Data.Action is missing");
            }
            if (action == "Login")
            {
                return Login(connection, data);
            }
            if (connection.UserID == null)
            {
                return Wire.Failure("Not logged in: send Login first");
            }
            return Wire.Failure("This server does not answer the action " + action + " over TCP");
        }

        private BsonDocument Login(Connection connection, BsonDocument data)
        {
            Player player;
            lock (state.Sync)
            {
                string token = Wire.GetString(data, "Token");
                player = token != null
                    ? state.PlayerForToken(token)
                    : state.FindPlayerByLogin(Wire.GetString(data, "LoginMethod"), Wire.GetString(data, "LoginID"));
            }
            if (player == null)
            {
                return Wire.Failure("Player not found");
            }
            Connection earlier;
            lock (gate)
            {
                players.TryGetValue(player.UserID, out earlier);
                players[player.UserID] = connection;
                connection.UserID = player.UserID;
            }
            if (earlier != null && earlier != connection)
            {
                Send(earlier, PushID, new BsonDocument { { "Action", "ForceDisconnect" } });
            }
            return new BsonDocument { { "Result", true }, { "UserID", player.UserID }, { "Username", player.Username ?? string.Empty } };
        }

        private bool Send(Connection connection, int uniqueID, BsonDocument data)
        {
            BsonDocument message = new BsonDocument { { "UniqueID", uniqueID }, { "Data", data } };
            byte[] bytes = Encoding.ASCII.GetBytes(Wire.ToJson(message) + Terminator);
            try
            {
                lock (connection)
                {
                    connection.Client.GetStream().Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Close(Connection connection)
        {
            lock (gate)
            {
                connections.Remove(connection);
                if (connection.UserID != null && players.TryGetValue(connection.UserID, out Connection bound) && bound == connection)
                {
                    players.Remove(connection.UserID);
                }
            }
            connection.Client.Close();
        }

        public void Dispose()
        {
            List<Connection> open;
            lock (gate)
            {
                stopped = true;
                open = new List<Connection>(connections);
            }
            listener.Stop();
            foreach (Connection connection in open)
            {
                Close(connection);
            }
        }
    }
}
