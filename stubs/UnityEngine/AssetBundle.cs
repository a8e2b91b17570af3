// Stand-in for the Unity engine: AssetBundle. A bundle file here is UTF-8 text listing the assets
// it holds, one name per line (e.g. "Assets/UI/PlayButton.png"). Asking for a listed asset (by its
// full name or by its file name without folder and extension, ignoring case) gives a blank
// placeholder of the requested type named after the asset: a Sprite, Texture2D, AudioClip,
// TextAsset, Material, ScriptableObject, or a blank GameObject prefab. No art is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();

        private string filePath;
        private readonly List<string> assetNames = new List<string>();
        private readonly Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();
        private bool unloaded;

        private AssetBundle()
        {
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            string fullPath = Path.GetFullPath(path);
            foreach (AssetBundle other in loadedBundles)
            {
                if (string.Equals(other.filePath, fullPath, StringComparison.Ordinal))
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            if (!File.Exists(fullPath))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.filePath = fullPath;
            bundle.name = Path.GetFileName(fullPath);
            foreach (string line in File.ReadAllText(fullPath, Encoding.UTF8).Split('\n'))
            {
                string entry = line.Trim();
                if (entry.Length > 0) bundle.assetNames.Add(entry);
            }
            loadedBundles.Add(bundle);
            return bundle;
        }

        /// <summary>Finishes at the start of the next frame.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            // Progress stays at a fixed 0.5 until the load runs at the start of the next frame,
            // whatever the file's size; Unity reports the real loading progress.
            request.m_Progress = 0.5f;
            Engine.RunNextFrame(delegate
            {
                try
                {
                    request.m_AssetBundle = LoadFromFile(path);
                }
                finally
                {
                    request.Complete();
                }
            });
            return request;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle bundle in loadedBundles.ToArray()) bundle.Unload(unloadAllObjects);
        }

        internal static void ForgetAll()
        {
            foreach (AssetBundle bundle in loadedBundles.ToArray()) bundle.Unload(true);
            loadedBundles.Clear();
        }

        public bool Contains(string name)
        {
            return !unloaded && FindEntry(name) != null;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (type == null) throw new NullReferenceException("The input type cannot be null.");
            if (unloaded) return null;
            string entry = FindEntry(name);
            if (entry == null) return null;
            string key = entry + "|" + type.FullName;
            Object asset;
            if (loadedAssets.TryGetValue(key, out asset) && asset) return asset;
            asset = CreateBlankAsset(Path.GetFileNameWithoutExtension(entry), type);
            if (asset != null) loadedAssets[key] = asset;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloaded) return;
            unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loadedAssets.Values)
                {
                    GameObject prefab = asset as GameObject;
                    if (prefab != null) prefab.isDestroyed = true;
                    else if (asset is Component) ((Component)asset).gameObject.isDestroyed = true;
                    asset.isDestroyed = true;
                }
            }
            loadedAssets.Clear();
            loadedBundles.Remove(this);
            isDestroyed = true;
        }

        private string FindEntry(string name)
        {
            foreach (string entry in assetNames)
            {
                if (string.Equals(entry, name, StringComparison.OrdinalIgnoreCase)) return entry;
            }
            string wanted = Path.GetFileNameWithoutExtension(name.Replace('\\', '/'));
            foreach (string entry in assetNames)
            {
                string entryName = Path.GetFileNameWithoutExtension(entry.Replace('\\', '/'));
                if (string.Equals(entryName, wanted, StringComparison.OrdinalIgnoreCase)) return entry;
            }
            return null;
        }

        internal static Object CreateBlankAsset(string assetName, Type type)
        {
            Object asset;
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(assetName, true);
                prefab.isBlank = true;
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = new GameObject(assetName, true);
                prefab.isBlank = true;
                return prefab.GetComponent(type);
            }
            if (type == typeof(Sprite))
            {
                // Every sprite or texture comes back 100 by 100 pixels (sprites at 100 pixels per
                // unit), whatever the asset is; Unity loads the stored image.
                Texture2D texture = new Texture2D(100, 100);
                texture.name = assetName;
                asset = Sprite.Create(texture, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f);
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = new Texture2D(100, 100);
            }
            else if (type == typeof(Material))
            {
                asset = new Material(assetName);
            }
            else if (type == typeof(TextAsset))
            {
                // Text assets come back with empty text in this stub; Unity's hold the stored
                // file's contents.
                asset = new TextAsset(string.Empty);
            }
            else if (type == typeof(AudioClip))
            {
                asset = new AudioClip();
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
            }
            else if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
            if (asset != null) asset.name = assetName;
            return asset;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;

        public AssetBundle assetBundle { get { return m_AssetBundle; } }
    }
}
