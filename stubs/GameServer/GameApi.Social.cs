// Stand-in for the game's servers (application data server, account service and game API).
// This file is the social area of the game API: friends (list, search, add, confirm, reject,
// block, unblock, remove) and challenges between two friends (send, cancel, check, accept,
// reject, check-status, submit-score, check-score). Friend requests and challenges live in the
// two players' records and in ServerState.Challenges, so what one player does is what the
// other one's next poll sees.

using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;

namespace GameServer
{
    public enum ChallengeStatus
    {
        Pending,
        Accepted,
        Rejected,
        Canceled
    }

    public class Challenge
    {
        public int ChallengeID;
        public string ChallengerID;
        public string TargetID;
        public int SportID;
        public ChallengeStatus Status = ChallengeStatus.Pending;
        /// <summary>The submitted scores; null until that side has finished its game.</summary>
        public int? ChallengerScore;
        public int? TargetScore;
        public DateTime CreatedUtc;
    }

    public partial class GameApi
    {
        public const int SearchResultLimit = 20;

        partial void MapSocial(IEndpointRouteBuilder routes)
        {
            routes.MapGet("/api/friend/list", (HttpContext context) => Protected(context, (player, request) => FriendList(player)));
            routes.MapGet("/api/player/search/{name}", (HttpContext context, string name) => Protected(context, (player, request) => SearchPlayer(player, name)));
            routes.MapPost("/api/friend/add", (HttpContext context) => Protected(context, AddFriend));
            routes.MapPost("/api/friend/confirm", (HttpContext context) => Protected(context, (player, request) => AnswerFriendRequest(player, request, true)));
            routes.MapPost("/api/friend/reject", (HttpContext context) => Protected(context, (player, request) => AnswerFriendRequest(player, request, false)));
            routes.MapPost("/api/friend/block", (HttpContext context) => Protected(context, (player, request) => BlockFriend(player, request, true)));
            routes.MapPost("/api/friend/unblock", (HttpContext context) => Protected(context, (player, request) => BlockFriend(player, request, false)));
            routes.MapPost("/api/friend/remove", (HttpContext context) => Protected(context, RemoveFriend));

            routes.MapPost("/api/challenge/send", (HttpContext context) => Protected(context, (player, request) => SendChallenge(player, request, state.Now)));
            routes.MapPost("/api/challenge/cancel", (HttpContext context) => Protected(context, CancelChallenge));
            routes.MapGet("/api/challenge/check", (HttpContext context) => Protected(context, (player, request) => CheckChallenge(player)));
            routes.MapPost("/api/challenge/accept", (HttpContext context) => Protected(context, (player, request) => AnswerChallenge(player, request, true)));
            routes.MapPost("/api/challenge/reject", (HttpContext context) => Protected(context, (player, request) => AnswerChallenge(player, request, false)));
            routes.MapGet("/api/challenge/check-status/{id}", (HttpContext context, string id) => Protected(context, (player, request) => CheckChallengeStatus(player, id)));
            routes.MapPost("/api/challenge/submit-score", (HttpContext context) => Protected(context, SubmitChallengeScore));
            routes.MapGet("/api/challenge/check-score/{id}", (HttpContext context, string id) => Protected(context, (player, request) => CheckChallengeScore(player, id)));
        }

        /// <summary>GET /api/friend/list → {Result, FriendData:{FriendList, FriendRequest}}.</summary>
        private BsonDocument FriendList(Player player)
        {
            BsonArray friends = new BsonArray();
            foreach (FriendLink link in player.Friends)
            {
                Player friend = state.FindPlayer(link.UserID);
                if (friend != null)
                {
                    friends.Add(friend.ToFriendDocument(link.IsBlocked));
                }
            }
            BsonArray requests = new BsonArray();
            foreach (string userID in player.FriendRequests)
            {
                Player asker = state.FindPlayer(userID);
                if (asker != null)
                {
                    requests.Add(asker.ToFriendDocument(false));
                }
            }
            BsonDocument friendData = new BsonDocument { { "FriendList", friends }, { "FriendRequest", requests } };
            return new BsonDocument { { "Result", true }, { "FriendData", friendData } };
        }

        /// <summary>
        /// GET /api/player/search/{name} → {Result, PlayerList:[{UserID, Username, UserStatus, Level}]}:
        /// the other players whose team name holds the text (any case).
        /// </summary>
        private BsonDocument SearchPlayer(Player player, string name)
        {
            string text = (name ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return Wire.Failure("Enter a name to search");
            }
            BsonArray found = new BsonArray();
            foreach (Player other in state.Players.Values)
            {
                if (other != player && other.Username != null
                    && other.Username.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0
                    && found.Count < SearchResultLimit)
                {
                    found.Add(new BsonDocument
                    {
                        { "UserID", other.UserID },
                        { "Username", other.Username },
                        { "UserStatus", other.UserStatus },
                        { "Level", other.Level }
                    });
                }
            }
            return new BsonDocument { { "Result", true }, { "PlayerList", found } };
        }

        /// <summary>POST /api/friend/add {UserID}: asks that player to be this player's friend.</summary>
        private BsonDocument AddFriend(Player player, BsonDocument request)
        {
            Player target = state.FindPlayer(Wire.GetString(request, "UserID"));
            if (target == null)
            {
                return Wire.Failure("Player not found");
            }
            if (target == player)
            {
                return Wire.Failure("You cannot add yourself");
            }
            if (FindFriend(player, target.UserID) != null)
            {
                return Wire.Failure(target.Username + " is already your friend");
            }
            if (target.FriendRequests.Contains(player.UserID))
            {
                return Wire.Failure("Friend request already sent");
            }
            if (player.FriendRequests.Contains(target.UserID))
            {
                return Wire.Failure(target.Username + " already sent you a friend request");
            }
            target.FriendRequests.Add(player.UserID);
            return new BsonDocument("Result", true);
        }

        /// <summary>POST /api/friend/confirm | reject {UserID}: answers a request this player received.</summary>
        private BsonDocument AnswerFriendRequest(Player player, BsonDocument request, bool confirm)
        {
            string userID = Wire.GetString(request, "UserID");
            Player asker = state.FindPlayer(userID);
            if (asker == null || !player.FriendRequests.Remove(userID))
            {
                return Wire.Failure("Friend request not found");
            }
            if (confirm)
            {
                asker.FriendRequests.Remove(player.UserID);
                if (FindFriend(player, asker.UserID) == null)
                {
                    player.Friends.Add(new FriendLink { UserID = asker.UserID });
                }
                if (FindFriend(asker, player.UserID) == null)
                {
                    asker.Friends.Add(new FriendLink { UserID = player.UserID });
                }
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>POST /api/friend/block | unblock {UserID}: this player's own mark on a friend.</summary>
        private BsonDocument BlockFriend(Player player, BsonDocument request, bool isBlocked)
        {
            FriendLink link = FindFriend(player, Wire.GetString(request, "UserID"));
            if (link == null)
            {
                return Wire.Failure("Friend not found");
            }
            link.IsBlocked = isBlocked;
            return new BsonDocument("Result", true);
        }

        /// <summary>POST /api/friend/remove {UserID}: ends the friendship on both sides.</summary>
        private BsonDocument RemoveFriend(Player player, BsonDocument request)
        {
            FriendLink link = FindFriend(player, Wire.GetString(request, "UserID"));
            if (link == null)
            {
                return Wire.Failure("Friend not found");
            }
            player.Friends.Remove(link);
            Player friend = state.FindPlayer(link.UserID);
            if (friend != null)
            {
                friend.Friends.RemoveAll(other => other.UserID == player.UserID);
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>POST /api/challenge/send {TargetID, SportID} → {Result, ChallengeID}.</summary>
        private BsonDocument SendChallenge(Player player, BsonDocument request, DateTime utcNow)
        {
            string targetID = Wire.GetString(request, "TargetID");
            int? sportID = Wire.GetInt(request, "SportID");
            FriendLink link = FindFriend(player, targetID);
            Player target = state.FindPlayer(targetID);
            if (link == null || target == null)
            {
                return Wire.Failure("Choose a friend to challenge");
            }
            if (sportID == null || Array.IndexOf(StaticData.SportIDs, sportID.Value) < 0)
            {
                return Wire.Failure("Unknown sport");
            }
            FriendLink back = FindFriend(target, player.UserID);
            if (link.IsBlocked || (back != null && back.IsBlocked))
            {
                return Wire.Failure("You cannot challenge " + target.Username);
            }
            Challenge challenge = new Challenge
            {
                ChallengeID = state.Challenges.Count + 1,
                ChallengerID = player.UserID,
                TargetID = target.UserID,
                SportID = sportID.Value,
                CreatedUtc = utcNow
            };
            state.Challenges.Add(challenge);
            return new BsonDocument { { "Result", true }, { "ChallengeID", challenge.ChallengeID } };
        }

        /// <summary>POST /api/challenge/cancel {ChallengeID}: the challenger withdraws a challenge not yet answered.</summary>
        private BsonDocument CancelChallenge(Player player, BsonDocument request)
        {
            Challenge challenge = FindChallenge(Wire.GetInt(request, "ChallengeID"));
            if (challenge == null || challenge.ChallengerID != player.UserID)
            {
                return Wire.Failure("Challenge not found");
            }
            if (challenge.Status != ChallengeStatus.Pending)
            {
                return Wire.Failure("The challenge was already " + challenge.Status.ToString().ToLowerInvariant());
            }
            challenge.Status = ChallengeStatus.Canceled;
            return new BsonDocument { { "Result", true }, { "ChallengeID", challenge.ChallengeID } };
        }

        /// <summary>GET /api/challenge/check → the oldest challenge waiting for this player's answer, if any.</summary>
        private BsonDocument CheckChallenge(Player player)
        {
            BsonDocument reply = new BsonDocument("Result", true);
            Challenge challenge = state.Challenges.Find(c => c.TargetID == player.UserID && c.Status == ChallengeStatus.Pending);
            if (challenge != null)
            {
                Player challenger = state.FindPlayer(challenge.ChallengerID);
                reply["ChallengeID"] = challenge.ChallengeID;
                reply["SportID"] = challenge.SportID;
                reply["ChallengerName"] = challenger != null ? challenger.Username : string.Empty;
            }
            return reply;
        }

        /// <summary>POST /api/challenge/accept | reject {ChallengeID}: the challenged player answers.</summary>
        private BsonDocument AnswerChallenge(Player player, BsonDocument request, bool accept)
        {
            Challenge challenge = FindChallenge(Wire.GetInt(request, "ChallengeID"));
            if (challenge == null || challenge.TargetID != player.UserID)
            {
                return Wire.Failure("Challenge not found");
            }
            if (challenge.Status != ChallengeStatus.Pending)
            {
                return Wire.Failure("The challenge was already " + challenge.Status.ToString().ToLowerInvariant());
            }
            challenge.Status = accept ? ChallengeStatus.Accepted : ChallengeStatus.Rejected;
            if (accept)
            {
                // Both players are in the game now (FriendData.UserStatus 1 busy).
                player.UserStatus = 1;
                Player challenger = state.FindPlayer(challenge.ChallengerID);
                if (challenger != null)
                {
                    challenger.UserStatus = 1;
                }
            }
            return new BsonDocument("Result", true);
        }

        /// <summary>
        /// GET /api/challenge/check-status/{id}: Accepted true or false once answered, Canceled once
        /// withdrawn, neither while the challenge waits.
        /// </summary>
        private BsonDocument CheckChallengeStatus(Player player, string id)
        {
            Challenge challenge = FindChallengeOf(player, id);
            if (challenge == null)
            {
                return Wire.Failure("Challenge not found");
            }
            BsonDocument reply = new BsonDocument("Result", true);
            if (challenge.Status == ChallengeStatus.Accepted || challenge.Status == ChallengeStatus.Rejected)
            {
                reply["Accepted"] = challenge.Status == ChallengeStatus.Accepted;
            }
            else if (challenge.Status == ChallengeStatus.Canceled)
            {
                reply["Canceled"] = true;
            }
            return reply;
        }

        /// <summary>POST /api/challenge/submit-score {ChallengeID, Score}: this player's score of the accepted challenge.</summary>
        private BsonDocument SubmitChallengeScore(Player player, BsonDocument request)
        {
            Challenge challenge = FindChallenge(Wire.GetInt(request, "ChallengeID"));
            int? score = Wire.GetInt(request, "Score");
            if (challenge == null || (challenge.ChallengerID != player.UserID && challenge.TargetID != player.UserID))
            {
                return Wire.Failure("Challenge not found");
            }
            if (challenge.Status != ChallengeStatus.Accepted)
            {
                return Wire.Failure("The challenge was not accepted");
            }
            if (score == null || score.Value < 0)
            {
                return Wire.Failure("Invalid score");
            }
            bool isChallenger = challenge.ChallengerID == player.UserID;
            if ((isChallenger ? challenge.ChallengerScore : challenge.TargetScore) != null)
            {
                return Wire.Failure("Score already submitted");
            }
            if (isChallenger)
            {
                challenge.ChallengerScore = score.Value;
            }
            else
            {
                challenge.TargetScore = score.Value;
            }
            player.UserStatus = 0;
            return new BsonDocument("Result", true);
        }

        /// <summary>GET /api/challenge/check-score/{id} → Score: the opponent's, once submitted.</summary>
        private BsonDocument CheckChallengeScore(Player player, string id)
        {
            Challenge challenge = FindChallengeOf(player, id);
            if (challenge == null)
            {
                return Wire.Failure("Challenge not found");
            }
            BsonDocument reply = new BsonDocument("Result", true);
            int? opponentScore = challenge.ChallengerID == player.UserID ? challenge.TargetScore : challenge.ChallengerScore;
            if (opponentScore != null)
            {
                reply["Score"] = opponentScore.Value;
            }
            return reply;
        }

        private static FriendLink FindFriend(Player player, string userID)
        {
            return userID == null ? null : player.Friends.Find(link => link.UserID == userID);
        }

        private Challenge FindChallenge(int? challengeID)
        {
            return challengeID != null && challengeID.Value >= 1 && challengeID.Value <= state.Challenges.Count ? state.Challenges[challengeID.Value - 1] : null;
        }

        /// <summary>The challenge of that id (a path value) when this player is one of its two sides.</summary>
        private Challenge FindChallengeOf(Player player, string id)
        {
            int challengeID;
            Challenge challenge = int.TryParse(id, out challengeID) ? FindChallenge(challengeID) : null;
            return challenge != null && (challenge.ChallengerID == player.UserID || challenge.TargetID == player.UserID) ? challenge : null;
        }
    }
}
