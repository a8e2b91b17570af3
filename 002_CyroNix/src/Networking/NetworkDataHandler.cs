/*
 * Routes incoming messages by the string at Data.Action, broadcasting them as events through
 * Messenger.
 */
using MongoDB.Bson;
using CyroNix.Utility;

namespace CyroNix.Networking
{
    public class NetworkDataHandler
    {
        public NetworkDataHandler()
        {
        }

        public void ProcessData(BsonDocument data)
        {
            // A message missing Data or Action throws. Actions other than the six listed are
            // ignored without a broadcast.
            switch (data["Data"]["Action"].AsString)
            {
                case "Challenge":
                case "ChallengeAccepted":
                case "ChallengeRejected":
                case "CancelChallenge":
                case "ChallengeResult":
                    {
                        // Listeners receive the action name along with the whole Data subdocument,
                        // so one ChallengeEvent handler covers all five challenge actions.
                        Messenger.Broadcast<string, BsonDocument>("ChallengeEvent", data["Data"]["Action"].AsString, data["Data"].AsBsonDocument);
                    }
                    break;

                case "ForceDisconnect":
                    {
                        Messenger.Broadcast("DisconnectEvent");
                    }
                    break;
            }
        }

        public void Disconnect()
        {
            Messenger.Broadcast("DisconnectEvent");
        }
    }
}
