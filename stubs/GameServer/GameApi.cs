// Stand-in for the game's servers (application data server, account service and game API).
// This file is the common part of the game API (the /api/... paths of ServerUrls): the bodies
// the client posts, the Authorization token check every protected call makes, and the answer
// for a path this stand-in does not serve yet. The areas live in GameApi.<Area>.cs files.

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
        public const string InvalidTokenMessage = "invalid token";

        private readonly ServerState state;
        private readonly StaticData staticData;
        private readonly PlayerFactory playerFactory;

        public GameApi(ServerState state, StaticData staticData)
        {
            this.state = state;
            this.staticData = staticData;
            this.playerFactory = new PlayerFactory(staticData);
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            MapAccount(routes);
            MapMainMenu(routes);
            MapShop(routes);
            MapProfile(routes);
            MapProgress(routes);
            MapSocial(routes);

            // Any other /api path: the token is checked first, as every protected call does.
            routes.MapMethods("/api/{**path}", new[] { "GET", "POST" }, (HttpContext context, string path) => Protected(context, (player, request) =>
                Wire.Failure("This server does not answer /api/" + path + " yet"), 404));
        }

        // Each area of the game API maps its paths in its own GameApi.<Area>.cs file.
        partial void MapMainMenu(IEndpointRouteBuilder routes);
        partial void MapShop(IEndpointRouteBuilder routes);
        partial void MapProfile(IEndpointRouteBuilder routes);
        partial void MapProgress(IEndpointRouteBuilder routes);
        partial void MapSocial(IEndpointRouteBuilder routes);

        /// <summary>
        /// Runs a token-protected call: reads the body (POST), finds the player of the
        /// Authorization token and answers {Result:false, ErrorMessage:"invalid token"} for an
        /// unknown one. The handler runs under the state lock.
        /// </summary>
        private async Task Protected(HttpContext context, Func<Player, BsonDocument, BsonDocument> handler, int statusCode = 200)
        {
            BsonDocument request = HttpMethods.IsPost(context.Request.Method) ? await Wire.ReadClientDocument(context) : new BsonDocument();
            string token = Wire.ReadToken(context);
            BsonDocument reply;
            int status = statusCode;
            lock (state.Sync)
            {
                Player player = state.PlayerForToken(token);
                if (player == null)
                {
                    reply = Wire.Failure(InvalidTokenMessage);
                    status = 200;
                }
                else if (request == null)
                {
                    reply = Wire.Failure("Invalid request body");
                    status = 200;
                }
                else
                {
                    reply = handler(player, request);
                }
            }
            await Wire.WriteJson(context, reply, status);
        }
    }
}
