/*
 * Static HTTP client built on UnityWebRequest. It attaches a shared Authorization token, runs the
 * request as a coroutine through CoroutineHelper, and hands callers the response parsed as a
 * BsonDocument. Send turns a non-200 response into a document with Result false and ErrorMessage
 * set. A 200 response whose ErrorMessage is "invalid token" broadcasts DisconnectEvent and
 * withholds the callback.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System.Text;
using CyroNix.Utility;

namespace CyroNix.Networking
{
    public static class HttpNetwork
    {
        public static UnityWebRequest webRequest;
        /// <summary>
        /// Starts empty, so requests made before SetToken send an empty Authorization header.
        /// </summary>
        static string token = "";

        public static void SetToken(string token)
        {
            HttpNetwork.token = token;
        }

        public static void Get(string url, System.Action<BsonDocument> callback)
        {
            Debug.Log("HTTP Get " + url);

            UnityWebRequest request = UnityWebRequest.Get(url);
            request.SetRequestHeader("Authorization", token);
            Debug.Log(request.certificateHandler);

            CoroutineHelper.StartQualetraCoroutine(Send(request, (response) =>
            {
                if (callback != null)
                {
                    callback(BsonSerializer.Deserialize<BsonDocument>(response).AsBsonDocument);
                }
            }));
        }

        public static void Get(string url, BsonDocument data, System.Action<BsonDocument> callback)
        {
            Debug.Log("HTTP Get " + url);

            // The document's text is sent as a single quoted JSON string. Here only double quotes
            // are escaped.
            UnityWebRequest request = new UnityWebRequest(url, "GET", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes("\"" + data.ToString().Replace("\"", "\\\"") + "\"")));
            request.SetRequestHeader("Authorization", token);
            Debug.Log(request.certificateHandler);

            CoroutineHelper.StartQualetraCoroutine(Send(request, (response) =>
            {
                if (callback != null)
                {
                    callback(BsonSerializer.Deserialize<BsonDocument>(response).AsBsonDocument);
                }
            }));
        }

        public static void Post(string url, BsonDocument data, System.Action<BsonDocument> callback)
        {
            // Backslashes are escaped before quotes. Reversing the order would double the
            // backslashes added for the quotes. Example: a value containing a\b becomes a\\b, and
            // each " becomes \".
            UnityWebRequest request = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes("\"" + data.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")));
            request.SetRequestHeader("Authorization", token);
            request.SetRequestHeader("Content-Type", "application/json");


            CoroutineHelper.StartQualetraCoroutine(Send(request, (response) =>
            {
                if (callback != null)
                {
                    callback(BsonSerializer.Deserialize<BsonDocument>(response).AsBsonDocument);
                }
            }));
        }

        static IEnumerator Send(UnityWebRequest request, System.Action<string> callback)
        {
            yield return request.SendWebRequest();

            Debug.Log("Url : " + request.url + " Data : " + request.downloadHandler.text + ", Error : " + request.error + ", ResponseCode : " + request.responseCode);

            //Error status code
            if (request.responseCode != 200)
            {
                // Lets callers parse the error like any other response. The body is not examined,
                // and ErrorMessage takes the value of request.error.
                BsonDocument errorBSONResponse = new BsonDocument();
                errorBSONResponse["Result"] = false;
                errorBSONResponse["ErrorMessage"] = request.error;

                if (callback != null)
                {
                    callback(errorBSONResponse.ToString());
                }
            }
            else
            {
				// When the token is rejected, the callback is skipped entirely, so callers receive
				// no response. A 200 body that is not valid JSON makes the deserialization in
				// CheckToken throw.
				if (CheckToken(request.downloadHandler.text) && callback != null)
				{
                    callback(request.downloadHandler.text);
				}
            }
        }

        static bool CheckToken(string dataText)
        {
            BsonDocument document = BsonSerializer.Deserialize<BsonDocument>(dataText);

            if (document.Contains("ErrorMessage"))
            {
                // ToLower makes the comparison case-insensitive. AsString throws if ErrorMessage
                // is not a string.
                if(document["ErrorMessage"].AsString.ToLower() == "invalid token")
                {
                    Messenger.Broadcast("DisconnectEvent");
                    return false;
                }
            }

            return true;
        }
    }

    public class HttpNetworkDataHandler
    {
        public HttpNetworkDataHandler()
        {
        }

        /// <summary>
        /// Applies the same token check to a wrapped document. Both the Data and ErrorMessage keys
        /// must be present, or the indexer throws.
        /// </summary>
        public bool ProcessData(BsonDocument data)
        {
            if (data["Data"]["ErrorMessage"].AsString.ToLower() == "invalid token")
            {
                Messenger.Broadcast("DisconnectEvent");
                return false;
            }

            return true;
        }
    }
}
