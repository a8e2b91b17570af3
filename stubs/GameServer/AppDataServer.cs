// Stand-in for the game's servers (application data server, account service and game API).
// This file is the application data server under /appdata: ApplicationInfo.json (version, server
// status and message, and the hash of every static data file the client may download) and the
// static data files themselves (/appdata/StaticDataJSON/...). The daily login files
// DailyLogin/<yyyyMM>.json are cut from the one shipped table DailyLogin/Default.json.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;

namespace GameServer
{
    public class AppDataServer
    {
        public const string Prefix = "/appdata";

        private readonly ServerSettings settings;
        private readonly StaticData staticData;

        public AppDataServer(ServerSettings settings, StaticData staticData)
        {
            this.settings = settings;
            this.staticData = staticData;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapGet(Prefix + "/ApplicationInfo.json", (HttpContext context) => Wire.WriteJson(context, BuildApplicationInfo(settings.Clock())));
            routes.MapGet(Prefix + "/StaticDataJSON/{**path}", (HttpContext context, string path) => ServeStaticFile(context, path));
        }

        /// <summary>
        /// {Version, ServerStatus, ServerMessage, Data:{name: hash}}. The client looks a file up by
        /// its name without folder and ".json" (StaticDataLoader.CheckFileIntegrity), so the map
        /// is flat. The daily login entries are the current and the next UTC month.
        /// </summary>
        public BsonDocument BuildApplicationInfo(DateTime utcNow)
        {
            BsonDocument data = new BsonDocument();
            foreach (KeyValuePair<string, string> entry in StaticFileHashes())
            {
                data[entry.Key] = entry.Value;
            }
            DateTime month = new DateTime(utcNow.Year, utcNow.Month, 1, 0, 0, 0, DateTimeKind.Utc);
            foreach (DateTime listed in new[] { month, month.AddMonths(1) })
            {
                byte[] bytes = DailyLoginMonth(listed.Year, listed.Month);
                if (bytes != null)
                {
                    data[MonthKey(listed.Year, listed.Month)] = Wire.Md5Hex(bytes);
                }
            }

            return new BsonDocument
            {
                { "Version", settings.ApplicationVersion },
                { "ServerStatus", settings.ServerStatus },
                { "ServerMessage", settings.ServerMessage ?? string.Empty },
                { "Data", data }
            };
        }

        /// <summary>Hash of every shipped .json under StaticDataJSON except the DailyLogin folder, keyed by file name without extension.</summary>
        public SortedDictionary<string, string> StaticFileHashes()
        {
            SortedDictionary<string, string> result = new SortedDictionary<string, string>(StringComparer.Ordinal);
            string root = staticData.StaticFolder;
            if (!Directory.Exists(root))
            {
                return result;
            }
            string dailyLoginFolder = Path.Combine(root, "DailyLogin") + Path.DirectorySeparatorChar;
            List<string> files = new List<string>(Directory.GetFiles(root, "*.json", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (file.StartsWith(dailyLoginFolder, StringComparison.Ordinal))
                {
                    continue;
                }
                string key = Path.GetFileNameWithoutExtension(file);
                if (result.ContainsKey(key))
                {
                    Console.Error.WriteLine("GameServer: static data name " + key + " appears twice; keeping the first (" + file + " ignored)");
                    continue;
                }
                result[key] = Wire.Md5Hex(File.ReadAllBytes(file));
            }
            return result;
        }

        public static string MonthKey(int year, int month)
        {
            return year.ToString("0000", CultureInfo.InvariantCulture) + month.ToString("00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The daily login file of one month: {"DailyLoginData": [one entry per day]}, taken in
        /// order from Default.json (repeated from its start if it has fewer entries than the month
        /// has days). The same month always gives the same bytes. Null without Default.json.
        /// </summary>
        public byte[] DailyLoginMonth(int year, int month)
        {
            BsonArray table = staticData.DailyLoginDefault();
            if (table == null || table.Count == 0)
            {
                return null;
            }
            int days = DateTime.DaysInMonth(year, month);
            BsonArray monthRewards = new BsonArray();
            for (int day = 0; day < days; day++)
            {
                monthRewards.Add(table[day % table.Count].DeepClone());
            }
            return Wire.ToJsonBytes(new BsonDocument("DailyLoginData", monthRewards));
        }

        private async Task ServeStaticFile(HttpContext context, string path)
        {
            string relative = (path ?? string.Empty).Replace('\\', '/').Trim('/');
            string[] parts = relative.Split('/');

            // DailyLogin/<yyyyMM>.json is computed from Default.json.
            if (parts.Length == 2 && parts[0] == "DailyLogin" && parts[1].EndsWith(".json", StringComparison.Ordinal) && parts[1] != "Default.json")
            {
                string name = parts[1].Substring(0, parts[1].Length - 5);
                int year;
                int month;
                if (name.Length == 6
                    && int.TryParse(name.Substring(0, 4), NumberStyles.None, CultureInfo.InvariantCulture, out year)
                    && int.TryParse(name.Substring(4, 2), NumberStyles.None, CultureInfo.InvariantCulture, out month)
                    && year >= 1 && month >= 1 && month <= 12)
                {
                    byte[] bytes = DailyLoginMonth(year, month);
                    if (bytes != null)
                    {
                        await WriteBytes(context, bytes, "application/json");
                        return;
                    }
                }
                context.Response.StatusCode = 404;
                return;
            }

            string file = FileUnder(staticData.StaticFolder, relative);
            if (file == null || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            await WriteBytes(context, File.ReadAllBytes(file), "application/json");
        }

        /// <summary>The full path of a relative path inside root, or null if it would leave root.</summary>
        public static string FileUnder(string root, string relative)
        {
            if (string.IsNullOrEmpty(relative))
            {
                return null;
            }
            string fullRoot = Path.GetFullPath(root);
            string full = Path.GetFullPath(Path.Combine(fullRoot, relative));
            if (!full.StartsWith(fullRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                return null;
            }
            return full;
        }

        public static Task WriteBytes(HttpContext context, byte[] bytes, string contentType)
        {
            context.Response.StatusCode = 200;
            context.Response.ContentType = contentType;
            context.Response.ContentLength = bytes.Length;
            return context.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
