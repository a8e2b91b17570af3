// Stand-in for the game's servers (application data server, account service and game API).
// This file holds the wire helpers shared by all three: the client's hash (lowercase hex MD5),
// reading the game client's double-encoded POST body, and writing JSON replies that the
// client's BsonSerializer.Deserialize<BsonDocument> reads back with the right BSON types.

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace GameServer
{
    public static class Wire
    {
        private static readonly JsonWriterSettings ReplySettings = new JsonWriterSettings
        {
            // Relaxed extended JSON is plain JSON for strings, booleans, Int32 and doubles
            // (a double always keeps a ".0"), and writes a BsonDateTime as {"$date": ...},
            // which the client's JSON reader turns back into a date.
            OutputMode = JsonOutputMode.RelaxedExtendedJson,
            Indent = false
        };

        /// <summary>The client's HashCalculator.CalculateHash: lowercase hexadecimal MD5 of the bytes.</summary>
        public static string Md5Hex(byte[] bytes)
        {
            byte[] hash = MD5.HashData(bytes);
            StringBuilder text = new StringBuilder(hash.Length * 2);
            for (int i = 0; i < hash.Length; i++)
            {
                text.Append(hash[i].ToString("x2"));
            }
            return text.ToString();
        }

        public static string ToJson(BsonDocument document)
        {
            return document.ToJson(ReplySettings);
        }

        public static byte[] ToJsonBytes(BsonDocument document)
        {
            return Encoding.UTF8.GetBytes(ToJson(document));
        }

        public static Task WriteJson(HttpContext context, BsonDocument document, int statusCode = 200)
        {
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/json; charset=utf-8";
            return context.Response.WriteAsync(ToJson(document));
        }

        /// <summary>
        /// Reads a game API body. HttpNetwork.Post sends a JSON string literal whose content is the
        /// shell-mode JSON of a BsonDocument ("{ \"K\" : \"v\" }"). A plain JSON object is accepted
        /// too. An empty body gives an empty document. Returns null when the body cannot be read.
        /// </summary>
        public static async Task<BsonDocument> ReadClientDocument(HttpContext context)
        {
            string body;
            using (StreamReader reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            return ParseClientDocument(body);
        }

        public static BsonDocument ParseClientDocument(string body)
        {
            if (body == null || body.Trim().Length == 0)
            {
                return new BsonDocument();
            }
            string text = body.Trim();
            try
            {
                if (text.StartsWith("\""))
                {
                    text = JsonSerializer.Deserialize<string>(text);
                    if (text == null || text.Trim().Length == 0)
                    {
                        return new BsonDocument();
                    }
                }
                return BsonSerializer.Deserialize<BsonDocument>(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The raw Authorization header (the client sends the bare token, no scheme).</summary>
        public static string ReadToken(HttpContext context)
        {
            string value = context.Request.Headers["Authorization"].ToString();
            if (value == null)
            {
                return string.Empty;
            }
            value = value.Trim();
            if (value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring(7).Trim();
            }
            return value;
        }

        /// <summary>A request field as a string; missing, null or non-string values give null.</summary>
        public static string GetString(BsonDocument document, string name)
        {
            if (document == null || !document.Contains(name) || !document[name].IsString)
            {
                return null;
            }
            return document[name].AsString;
        }

        /// <summary>A request field as an int (Int32, Int64 or an integral double); otherwise null.</summary>
        public static int? GetInt(BsonDocument document, string name)
        {
            if (document == null || !document.Contains(name))
            {
                return null;
            }
            BsonValue value = document[name];
            if (value.IsInt32)
            {
                return value.AsInt32;
            }
            if (value.IsInt64 && value.AsInt64 >= int.MinValue && value.AsInt64 <= int.MaxValue)
            {
                return (int)value.AsInt64;
            }
            if (value.IsDouble && Math.Floor(value.AsDouble) == value.AsDouble && Math.Abs(value.AsDouble) <= int.MaxValue)
            {
                return (int)value.AsDouble;
            }
            return null;
        }

        public static BsonDocument Failure(string message)
        {
            return new BsonDocument { { "Result", false }, { "ErrorMessage", message } };
        }
    }
}
