// Stand-in for the Facebook SDK (sign-in service): FB, the entry point of Facebook.Unity. It signs
// in one local stand-in user whose id and name come from settings (environment variables
// FB_USER_ID, default "100000000000001", and FB_USER_NAME, default "Local User"); FB_CANCEL=1
// makes the login answer Cancelled. Graph answers are computed from that user. Every answer is
// delivered on the next frame, as the real SDK answers later, not inside the call.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string DefaultUserId = "100000000000001";
        private const string DefaultUserName = "Local User";

        private static readonly JsonSerializerOptions JsonOptions =
            new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static bool initCalled;
        private static int callbackId;
        private static string userId;
        private static string userName;

        private static bool isInitialized;
        private static bool isLoggedIn;

        /// <summary>True once the callback of FB.Init has run.</summary>
        public static bool IsInitialized
        {
            get { FacebookCallbackHost.CheckWorld(); return isInitialized; }
        }

        /// <summary>True after a successful login, until LogOut.</summary>
        public static bool IsLoggedIn
        {
            get { FacebookCallbackHost.CheckWorld(); return isLoggedIn; }
        }

        /// <summary>
        /// Back to a fresh SDK, as after an app start: called when the engine's world was reset
        /// (Engine.Reset destroys the hidden host).
        /// </summary>
        internal static void Forget()
        {
            initCalled = false;
            callbackId = 0;
            isInitialized = false;
            isLoggedIn = false;
            userId = null;
            userName = null;
            AccessToken.current = null;
        }

        /// <summary>Initializes the SDK; onInitComplete runs on the next frame.</summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            FacebookCallbackHost.CheckWorld();
            initCalled = true;
            FacebookCallbackHost.Post(() =>
            {
                isInitialized = true;
                if (onInitComplete != null)
                    onInitComplete();
            });
        }

        /// <summary>
        /// Logs in the stand-in user with the asked permissions, all granted; the answer comes on
        /// the next frame. With FB_CANCEL=1 the answer is Cancelled and nothing changes.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            FacebookCallbackHost.CheckWorld();
            List<string> asked = new List<string>();
            if (permissions != null)
            {
                foreach (string p in permissions)
                {
                    if (!string.IsNullOrEmpty(p) && !asked.Contains(p))
                        asked.Add(p);
                }
            }
            string id = (++callbackId).ToString();
            bool cancel = Environment.GetEnvironmentVariable("FB_CANCEL") == "1";

            FacebookCallbackHost.Post(() =>
            {
                Result result = new Result();
                if (!initCalled)
                {
                    result.Error = "FB.Init() has not been called";
                    result.RawResult = Json(new JsonObject { ["error"] = result.Error, ["callback_id"] = id });
                }
                else if (cancel)
                {
                    result.Cancelled = true;
                    result.RawResult = Json(new JsonObject { ["cancelled"] = true, ["callback_id"] = id });
                }
                else
                {
                    userId = Setting("FB_USER_ID", DefaultUserId);
                    userName = Setting("FB_USER_NAME", DefaultUserName);
                    string token = "fbtoken-" + userId;
                    AccessToken.current = new AccessToken(token);
                    isLoggedIn = true;
                    result.RawResult = Json(new JsonObject
                    {
                        ["user_id"] = userId,
                        ["access_token"] = token,
                        ["granted_permissions"] = string.Join(",", asked),
                        ["declined_permissions"] = "",
                        ["callback_id"] = id,
                    });
                }
                if (callback != null)
                    callback(result);
            });
        }

        /// <summary>Logs out at once; the access token is gone.</summary>
        public static void LogOut()
        {
            FacebookCallbackHost.CheckWorld();
            isLoggedIn = false;
            AccessToken.current = null;
        }

        /// <summary>
        /// A Graph query, answered on the next frame for the logged-in stand-in user:
        /// `/me?fields=...` (or `/&lt;id&gt;?fields=...`) gives a JSON object with exactly the asked fields
        /// among id, name, email, friends and birthday; `/&lt;id&gt;/picture?width=W&amp;height=H` gives a
        /// blank W×H texture. Anything else answers Error "unsupported".
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            FacebookCallbackHost.CheckWorld();
            FacebookCallbackHost.Post(() =>
            {
                Result result = Graph(query, method);
                if (callback != null)
                    callback(result);
            });
        }

        private static Result Graph(string query, HttpMethod method)
        {
            if (!isLoggedIn)
                return Failure("not logged in");
            if (method != HttpMethod.GET || string.IsNullOrEmpty(query))
                return Failure("unsupported");

            string path = query;
            Dictionary<string, string> args = new Dictionary<string, string>();
            int q = query.IndexOf('?');
            if (q >= 0)
            {
                path = query.Substring(0, q);
                foreach (string pair in query.Substring(q + 1).Split('&'))
                {
                    if (pair.Length == 0)
                        continue;
                    int eq = pair.IndexOf('=');
                    string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                    string value = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                    args[key] = value;
                }
            }
            string[] parts = path.Trim('/').Split('/');

            if (parts.Length == 1 && (parts[0] == "me" || parts[0] == userId))
                return Profile(args);
            if (parts.Length == 2 && parts[0].Length > 0 && parts[1] == "picture")
                return Picture(args);
            return Failure("unsupported");
        }

        private static Result Profile(Dictionary<string, string> args)
        {
            string fields;
            if (!args.TryGetValue("fields", out fields) || fields.Length == 0)
                fields = "id,name";
            JsonObject answer = new JsonObject();
            foreach (string raw in fields.Split(','))
            {
                string field = raw.Trim();
                switch (field)
                {
                    case "id":
                        answer["id"] = userId;
                        break;
                    case "name":
                        answer["name"] = userName;
                        break;
                    case "email":
                        answer["email"] = userId + "@facebook.local";
                        break;
                    case "friends":
                        answer["friends"] = new JsonObject { ["data"] = new JsonArray() };
                        break;
                    case "birthday":
                        answer["birthday"] = "01/01/2000";
                        break;
                    default:
                        return Failure("unsupported");
                }
            }
            return new Result { RawResult = Json(answer) };
        }

        private static Result Picture(Dictionary<string, string> args)
        {
            int size;
            string type;
            args.TryGetValue("type", out type);
            switch (type)
            {
                case "large":
                    size = 200;
                    break;
                case "normal":
                    size = 100;
                    break;
                default:
                    size = 50;
                    break;
            }
            int width = Dimension(args, "width", size);
            int height = Dimension(args, "height", size);
            return new Result { RawResult = "", Texture = new Texture2D(width, height) };
        }

        private static int Dimension(Dictionary<string, string> args, string name, int fallback)
        {
            string text;
            int value;
            if (args.TryGetValue(name, out text) && int.TryParse(text, out value) && value > 0)
                return value;
            return fallback;
        }

        private static Result Failure(string error)
        {
            return new Result
            {
                Error = error,
                RawResult = Json(new JsonObject { ["error"] = new JsonObject { ["message"] = error } }),
            };
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        private static string Json(JsonNode node)
        {
            return node.ToJsonString(JsonOptions);
        }
    }

    /// <summary>
    /// Hidden component on a DontDestroyOnLoad GameObject, made on first use, that runs the SDK's
    /// answers in the first Update of a later frame than the one that asked.
    /// </summary>
    public sealed class FacebookCallbackHost : MonoBehaviour
    {
        private static FacebookCallbackHost host;
        private static bool hostMade;
        private static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        /// <summary>
        /// Engine.Reset destroys every object, the host too: the SDK then starts afresh (not
        /// initialized, nobody logged in, no answer pending from the old world).
        /// </summary>
        internal static void CheckWorld()
        {
            if (hostMade && host == null)
            {
                hostMade = false;
                host = null;
                pending.Clear();
                FB.Forget();
            }
        }

        internal static void Post(Action action)
        {
            CheckWorld();
            if (!hostMade)
            {
                GameObject go = new GameObject("~Facebook");
                UnityEngine.Object.DontDestroyOnLoad(go);
                host = go.AddComponent<FacebookCallbackHost>();
                hostMade = true;
            }
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            int frame = Time.frameCount;
            List<Action> due = new List<Action>();
            for (int i = 0; i < pending.Count; i++)
            {
                if (pending[i].Key < frame)
                {
                    due.Add(pending[i].Value);
                    pending.RemoveAt(i);
                    i--;
                }
            }
            // Answers posted while these run wait for a later frame. An error in one answer's
            // callback is logged, as the engine logs a script's error, and the others still run.
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
