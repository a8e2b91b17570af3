// Stand-in for the Facebook SDK (sign-in service): delegates, result types and the access token
// the project uses from Facebook.Unity.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    public interface IResult
    {
        /// <summary>The answer as JSON text ("" for a picture).</summary>
        string RawResult { get; }

        bool Cancelled { get; }

        /// <summary>null on success, else what went wrong.</summary>
        string Error { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        /// <summary>The picture of a `/&lt;id&gt;/picture` query; null otherwise.</summary>
        Texture2D Texture { get; }
    }

    internal sealed class Result : ILoginResult, IGraphResult
    {
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public Texture2D Texture { get; set; }
    }

    public class AccessToken
    {
        /// <summary>The token of the logged-in user; null when nobody is logged in.</summary>
        public static AccessToken CurrentAccessToken
        {
            get { FacebookCallbackHost.CheckWorld(); return current; }
        }

        internal static AccessToken current;

        public string TokenString { get; private set; }

        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }
    }
}
