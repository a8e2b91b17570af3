// Stand-in for the Unity engine: WWWForm, form fields sent as
// application/x-www-form-urlencoded (UnityWebRequest.Post).
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            // A null value is kept as an empty string. Unity's WWWForm turns the value into bytes
            // directly and throws on null.
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> entry in fields)
                {
                    if (body.Length > 0) body.Append('&');
                    body.Append(WebUtility.UrlEncode(entry.Key)).Append('=').Append(WebUtility.UrlEncode(entry.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }
    }
}
