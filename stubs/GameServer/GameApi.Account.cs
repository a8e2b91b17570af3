// Stand-in for the game's servers (application data server, account service and game API).
// This file is the account area of the game API: POST /api/account/login and
// /api/account/register. Both check the SessionID against what the account service issued (for
// LoginMethod "Facebook" any non-empty token), then answer {Result, Token, PlayerData}; a login
// whose player does not exist yet answers ErrorCode 1000 so the client opens RegisterScene. A login
// by Dalvevan ID with an empty SessionID (the developer harness's offline login) skips the account
// service: it is the account of that Dalvevan ID, refused when there is none.

using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;

namespace GameServer
{
    public partial class GameApi
    {
        public const int ErrorCodeNotRegistered = 1000;

        private void MapAccount(IEndpointRouteBuilder routes)
        {
            routes.MapPost("/api/account/login", async (HttpContext context) => await Wire.WriteJson(context, Login(await Wire.ReadClientDocument(context), state.Now)));
            routes.MapPost("/api/account/register", async (HttpContext context) => await Wire.WriteJson(context, Register(await Wire.ReadClientDocument(context), state.Now)));
        }

        /// <summary>
        /// {LoginID, LoginMethod, SessionID} → {Result:true, Token, PlayerData} or a failure. An
        /// empty SessionID with LoginMethod "DalvevanID" logs in without an account-service session
        /// (ApplicationController's offline login): LoginID must be an account's Dalvevan ID.
        /// </summary>
        public BsonDocument Login(BsonDocument request, DateTime utcNow)
        {
            return WithLogin(request, true, (method, loginID, account) =>
            {
                Player player = state.FindPlayerByLogin(method, loginID);
                if (player == null)
                {
                    BsonDocument reply = Wire.Failure("Player is not registered yet");
                    reply["ErrorCode"] = ErrorCodeNotRegistered;
                    return reply;
                }
                return Success(player, utcNow);
            });
        }

        /// <summary>
        /// {Username, Nationality, Gender, AvatarSkin, AvatarHead, AvatarBody, LoginMethod, LoginID,
        /// SessionID} → creates the player and answers {Result:true, Token, PlayerData}.
        /// </summary>
        public BsonDocument Register(BsonDocument request, DateTime utcNow)
        {
            return WithLogin(request, false, (method, loginID, account) =>
            {
                if (state.FindPlayerByLogin(method, loginID) != null)
                {
                    return Wire.Failure("This account already has a player");
                }
                string error;
                Player player = playerFactory.Create(state, request, method, loginID, account, utcNow, out error);
                if (player == null)
                {
                    return Wire.Failure(error);
                }
                state.AddPlayer(player);
                return Success(player, utcNow);
            });
        }

        /// <summary>
        /// Answers a login or register request whose login checks out (see ResolveLogin), under
        /// the state's lock; a failure otherwise.
        /// </summary>
        private BsonDocument WithLogin(BsonDocument request, bool sessionless, Func<string, string, Account, BsonDocument> answer)
        {
            if (request == null)
            {
                return Wire.Failure("Invalid request body");
            }
            lock (state.Sync)
            {
                string method;
                string loginID;
                Account account;
                string error = ResolveLogin(request, out method, out loginID, out account, sessionless);
                return error != null ? Wire.Failure(error) : answer(method, loginID, account);
            }
        }

        private BsonDocument Success(Player player, DateTime utcNow)
        {
            player.UserStatus = 0;
            return new BsonDocument
            {
                { "Result", true },
                { "Token", state.IssueToken(player) },
                { "PlayerData", player.ToDocument(state, utcNow) }
            };
        }

        /// <summary>
        /// Checks LoginMethod, LoginID and SessionID. For "DalvevanID" the session must be one the
        /// account service issued, and LoginID that account's Dalvevan ID or its e-mail (the
        /// register scene sends the e-mail); the player is keyed by the Dalvevan ID. For
        /// "Facebook" LoginID is the Facebook user id and any non-empty SessionID passes. With
        /// sessionless, an empty SessionID takes the account whose Dalvevan ID is LoginID.
        /// Returns null when the login is good, otherwise the error message.
        /// </summary>
        private string ResolveLogin(BsonDocument request, out string method, out string loginID, out Account account, bool sessionless = false)
        {
            method = Wire.GetString(request, "LoginMethod") ?? string.Empty;
            loginID = Wire.GetString(request, "LoginID") ?? string.Empty;
            string sessionID = Wire.GetString(request, "SessionID") ?? string.Empty;
            account = null;

            if (method == ServerState.MethodDalvevan)
            {
                account = sessionless && sessionID.Length == 0 ? state.FindAccountByDalvevanID(loginID) : state.AccountForSession(sessionID);
                if (account == null)
                {
                    return "Invalid session, please log in again";
                }
                if (loginID != account.DalvevanID && !string.Equals(loginID, account.Email, StringComparison.OrdinalIgnoreCase))
                {
                    return "Invalid session, please log in again";
                }
                if (account.Suspended)
                {
                    return "Account has been suspended, please contact support";
                }
                loginID = account.DalvevanID;
                return null;
            }
            if (method == ServerState.MethodFacebook)
            {
                if (loginID.Length == 0 || sessionID.Length == 0)
                {
                    return "Invalid session, please log in again";
                }
                return null;
            }
            return "Invalid login method";
        }
    }
}
