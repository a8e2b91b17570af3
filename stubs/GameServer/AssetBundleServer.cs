// Stand-in for the game's servers (application data server, account service and game API).
// This file serves the asset bundles of the application data server: /bundles (the
// AssetBundleInfo.json list and the .bundle files shipped in <dataRoot>/AssetBundles) and
// /localization (the language list and, per language, its phrase info, asset info and bundle,
// shipped in <dataRoot>/AssetBundles/Localization/<lang>/). Lists and hashes are computed from the
// files on every request.

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using MongoDB.Bson;

namespace GameServer
{
    public class AssetBundleServer
    {
        public const string BundlePrefix = "/bundles";
        public const string LocalizationPrefix = "/localization";
        public const string LocalizationFolderName = "Localization";
        public const string BundleExtension = ".bundle";

        private readonly ServerSettings settings;

        public AssetBundleServer(ServerSettings settings)
        {
            this.settings = settings;
        }

        public string BundleFolder { get { return Path.Combine(settings.DataRoot, "AssetBundles"); } }

        public string LocalizationFolder { get { return Path.Combine(BundleFolder, LocalizationFolderName); } }

        public void Map(IEndpointRouteBuilder routes)
        {
            // AssetFactory asks "<address>/" + "/AssetBundleInfo.json"; Program folds the double slash.
            routes.MapGet(BundlePrefix + "/AssetBundleInfo.json", (HttpContext context) => Wire.WriteJson(context, BuildAssetBundleInfo()));
            routes.MapGet(BundlePrefix + "/{**path}", (HttpContext context, string path) => ServeBundle(context, path));

            routes.MapGet(LocalizationPrefix + "/LocalizationAssetBundleInfo.json", (HttpContext context) => Wire.WriteJson(context, BuildLanguageList()));
            routes.MapGet(LocalizationPrefix + "/{language}/{file}", (HttpContext context, string language, string file) => ServeLanguageFile(context, language, file));
        }

        /// <summary>
        /// {AssetBundles:[{Name, Hash, FileHash}]}: one entry per .bundle file outside the
        /// Localization folder. Name is the relative path without ".bundle" ("ui/flag"),
        /// FileHash the client's hash of the file and Hash the MD5 of Name + FileHash.
        /// </summary>
        public BsonDocument BuildAssetBundleInfo()
        {
            BsonArray bundles = new BsonArray();
            foreach (KeyValuePair<string, string> bundle in ListBundles())
            {
                string fileHash = Wire.Md5Hex(File.ReadAllBytes(bundle.Value));
                bundles.Add(new BsonDocument
                {
                    { "Name", bundle.Key },
                    { "Hash", Wire.Md5Hex(System.Text.Encoding.UTF8.GetBytes(bundle.Key + fileHash)) },
                    { "FileHash", fileHash }
                });
            }
            return new BsonDocument("AssetBundles", bundles);
        }

        /// <summary>Bundle name to file path, sorted by name.</summary>
        public SortedDictionary<string, string> ListBundles()
        {
            SortedDictionary<string, string> result = new SortedDictionary<string, string>(StringComparer.Ordinal);
            string root = Path.GetFullPath(BundleFolder);
            if (!Directory.Exists(root))
            {
                return result;
            }
            string localization = Path.GetFullPath(LocalizationFolder) + Path.DirectorySeparatorChar;
            foreach (string file in Directory.GetFiles(root, "*" + BundleExtension, SearchOption.AllDirectories))
            {
                if (file.StartsWith(localization, StringComparison.Ordinal))
                {
                    continue;
                }
                string relative = Path.GetRelativePath(root, file).Replace(Path.DirectorySeparatorChar, '/');
                result[relative.Substring(0, relative.Length - BundleExtension.Length)] = file;
            }
            return result;
        }

        private async Task ServeBundle(HttpContext context, string path)
        {
            string relative = (path ?? string.Empty).Trim('/');
            string file = relative.EndsWith(BundleExtension, StringComparison.Ordinal) ? AppDataServer.FileUnder(BundleFolder, relative) : null;
            if (file == null || file.StartsWith(Path.GetFullPath(LocalizationFolder) + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            await AppDataServer.WriteBytes(context, File.ReadAllBytes(file), "application/octet-stream");
        }

        /// <summary>{Languages:[...]}: every folder under AssetBundles/Localization that holds its &lt;lang&gt;.bundle.</summary>
        public BsonDocument BuildLanguageList()
        {
            BsonArray languages = new BsonArray();
            foreach (string language in ListLanguages())
            {
                languages.Add(language);
            }
            return new BsonDocument("Languages", languages);
        }

        public List<string> ListLanguages()
        {
            List<string> result = new List<string>();
            if (!Directory.Exists(LocalizationFolder))
            {
                return result;
            }
            foreach (string folder in Directory.GetDirectories(LocalizationFolder))
            {
                string language = Path.GetFileName(folder);
                if (File.Exists(Path.Combine(folder, language + BundleExtension)))
                {
                    result.Add(language);
                }
            }
            result.Sort(StringComparer.Ordinal);
            return result;
        }

        /// <summary>{Hash, FileHash} of a language bundle; Hash is the MD5 of language + FileHash. Null if the language has no bundle.</summary>
        public BsonDocument BuildLanguageAssetInfo(string language)
        {
            if (!ListLanguages().Contains(language))
            {
                return null;
            }
            string fileHash = Wire.Md5Hex(File.ReadAllBytes(Path.Combine(LocalizationFolder, language, language + BundleExtension)));
            return new BsonDocument
            {
                { "Hash", Wire.Md5Hex(System.Text.Encoding.UTF8.GetBytes(language + fileHash)) },
                { "FileHash", fileHash }
            };
        }

        private async Task ServeLanguageFile(HttpContext context, string language, string file)
        {
            if (!ListLanguages().Contains(language))
            {
                context.Response.StatusCode = 404;
                return;
            }
            if (file == language + "AssetInfo.json")
            {
                await Wire.WriteJson(context, BuildLanguageAssetInfo(language));
                return;
            }
            if ((file == language + "PhraseInfo.json" && language != settings.LanguageWithoutPhraseFile) || file == language + BundleExtension)
            {
                string path = Path.Combine(LocalizationFolder, language, file);
                if (File.Exists(path))
                {
                    await AppDataServer.WriteBytes(context, File.ReadAllBytes(path), file.EndsWith(".json", StringComparison.Ordinal) ? "application/json" : "application/octet-stream");
                    return;
                }
            }
            context.Response.StatusCode = 404;
        }
    }
}
