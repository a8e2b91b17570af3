// Stand-in for the game's servers (application data server, account service and game API).
// This file is the stand-in's whole in-memory state: the account service's accounts and
// sessions, and the game API's players, their login links and tokens. Every request handler
// takes Sync while it reads or changes the state; tests may read it the same way.

using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
    public class Account
    {
        public string DalvevanID;
        public string Email;
        public string Password;
        public string Nick;
        public bool Suspended;
        public DateTime CreatedUtc;
    }

    public class PasswordResetRequest
    {
        public string Email;
        public DateTime RequestedUtc;
    }

    public class ServerState
    {
        public const string MethodDalvevan = "DalvevanID";
        public const string MethodFacebook = "Facebook";

        /// <summary>Lock for every read or change of the collections below.</summary>
        public readonly object Sync = new object();

        /// <summary>Account service: accounts by e-mail (lower case).</summary>
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>(StringComparer.Ordinal);

        /// <summary>Account service: issued SessionIDs and the DalvevanID of their account.</summary>
        public readonly Dictionary<string, string> Sessions = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Account service: forgot-password requests, oldest first (no mail is sent).</summary>
        public readonly List<PasswordResetRequest> PasswordResets = new List<PasswordResetRequest>();

        /// <summary>Game API: players by UserID.</summary>
        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>(StringComparer.Ordinal);

        /// <summary>Game API: "LoginMethod:LoginID" to UserID.</summary>
        public readonly Dictionary<string, string> PlayerLogins = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Game API: issued tokens (one live token per player) to UserID.</summary>
        public readonly Dictionary<string, string> Tokens = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Game API: challenges between friends, oldest first (ChallengeID = position + 1).</summary>
        public readonly List<Challenge> Challenges = new List<Challenge>();

        /// <summary>Game API: the tournaments, their rounds and rooms (GameApi.Progress.cs).</summary>
        public readonly TournamentBoard Tournaments;

        /// <summary>Game API: registered QR cards (QRID to the UserID that registered it).</summary>
        public readonly Dictionary<string, string> QRCards = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Game API: store transactions whose diamonds were credited (/api/store/buy-diamond).</summary>
        public readonly HashSet<string> StoreTransactions = new HashSet<string>(StringComparer.Ordinal);

        private readonly Func<DateTime> clock;
        private int userCounter;

        public ServerState(Func<DateTime> clock)
        {
            this.clock = clock;
            Tournaments = new TournamentBoard(Now);
        }

        /// <summary>The time every rule of the server reads (ServerSettings.Clock).</summary>
        public DateTime Now { get { return clock(); } }

        public Account FindAccountByEmail(string email)
        {
            Account account;
            return email != null && Accounts.TryGetValue(email.Trim().ToLowerInvariant(), out account) ? account : null;
        }

        public Account FindAccountByDalvevanID(string dalvevanID)
        {
            foreach (Account account in Accounts.Values)
            {
                if (account.DalvevanID == dalvevanID)
                {
                    return account;
                }
            }
            return null;
        }

        /// <summary>A new Dalvevan ID of the form nick#0001 (the number counts accounts with the same nick).</summary>
        public string NewDalvevanID(string nick)
        {
            int same = 0;
            foreach (Account account in Accounts.Values)
            {
                if (string.Equals(account.Nick, nick, StringComparison.OrdinalIgnoreCase))
                {
                    same++;
                }
            }
            return nick + "#" + (same + 1).ToString("0000", CultureInfo.InvariantCulture);
        }

        public string IssueSession(Account account)
        {
            string sessionID = Guid.NewGuid().ToString("N");
            Sessions[sessionID] = account.DalvevanID;
            return sessionID;
        }

        /// <summary>The account a SessionID was issued for, or null.</summary>
        public Account AccountForSession(string sessionID)
        {
            string dalvevanID;
            if (string.IsNullOrEmpty(sessionID) || !Sessions.TryGetValue(sessionID, out dalvevanID))
            {
                return null;
            }
            return FindAccountByDalvevanID(dalvevanID);
        }

        public Player FindPlayer(string userID)
        {
            Player player;
            return userID != null && Players.TryGetValue(userID, out player) ? player : null;
        }

        public static string LoginKey(string method, string loginID)
        {
            return method + ":" + loginID;
        }

        public Player FindPlayerByLogin(string method, string loginID)
        {
            string userID;
            return PlayerLogins.TryGetValue(LoginKey(method, loginID), out userID) ? FindPlayer(userID) : null;
        }

        public Player FindPlayerByUsername(string username)
        {
            foreach (Player player in Players.Values)
            {
                if (string.Equals(player.Username, username, StringComparison.OrdinalIgnoreCase))
                {
                    return player;
                }
            }
            return null;
        }

        public string NewUserID()
        {
            userCounter++;
            return "USR" + userCounter.ToString("000000", CultureInfo.InvariantCulture);
        }

        public void AddPlayer(Player player)
        {
            Players[player.UserID] = player;
            PlayerLogins[LoginKey(player.LoginMethod, player.LoginID)] = player.UserID;
        }

        /// <summary>Issues a new token for the player; the player's earlier token stops working.</summary>
        public string IssueToken(Player player)
        {
            List<string> old = new List<string>();
            foreach (KeyValuePair<string, string> entry in Tokens)
            {
                if (entry.Value == player.UserID)
                {
                    old.Add(entry.Key);
                }
            }
            foreach (string token in old)
            {
                Tokens.Remove(token);
            }
            string newToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            Tokens[newToken] = player.UserID;
            return newToken;
        }

        /// <summary>The player a token belongs to, or null for an unknown token.</summary>
        public Player PlayerForToken(string token)
        {
            string userID;
            if (string.IsNullOrEmpty(token) || !Tokens.TryGetValue(token, out userID))
            {
                return null;
            }
            return FindPlayer(userID);
        }
    }
}
