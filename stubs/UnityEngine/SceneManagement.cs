// Stand-in for the Unity engine: UnityEngine.SceneManagement. There are no scene files: a scene is
// declared with Engine.RegisterScene(name, root component types) and loading it builds those roots
// and fills their references (see SceneBuilder). Objects made by a scene belong to it, objects made
// at run time to the active scene, DontDestroyOnLoad objects to a scene that is never unloaded.
// LoadScene runs at the end of the current frame (at once between frames); LoadSceneAsync and
// UnloadSceneAsync finish at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle { get { return m_Handle; } }

        private SceneRecord Record { get { return SceneManager.FindRecord(m_Handle); } }

        public string name
        {
            get
            {
                SceneRecord r = Record;
                return r != null ? r.name : null;
            }
        }

        public int buildIndex
        {
            get
            {
                SceneRecord r = Record;
                return r != null ? r.buildIndex : -1;
            }
        }

        public bool isLoaded
        {
            get
            {
                SceneRecord r = Record;
                return r != null && r.isLoaded;
            }
        }

        public bool IsValid()
        {
            return Record != null;
        }

        /// <summary>The scene's objects that have no parent, hidden ones too.</summary>
        public GameObject[] GetRootGameObjects()
        {
            // A scene that is not loaded, or an invalid one, gives an empty array in this stub,
            // unlike Unity, which throws an ArgumentException for a scene that is not loaded.
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.sceneHandle == m_Handle && go.transform.parent == null) roots.Add(go);
            }
            return roots.ToArray();
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene && Equals((Scene)other); }
        public override int GetHashCode() { return m_Handle; }
    }

    internal sealed class SceneRecord
    {
        public int handle;
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    internal sealed class SceneRegistration
    {
        public string name;
        public int buildIndex;
        public Type[] rootTypes;
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = 1;
        private static readonly List<SceneRegistration> registrations = new List<SceneRegistration>();
        private static readonly List<SceneRecord> loaded = new List<SceneRecord>();
        private static SceneRecord dontDestroyOnLoad;
        private static int nextHandle = 2;
        internal static int activeHandle;

        static SceneManager()
        {
            ResetState();
        }

        /// <summary>Loaded scenes, not counting the DontDestroyOnLoad scene.</summary>
        public static int sceneCount { get { return loaded.Count; } }

        public static bool SetActiveScene(Scene scene)
        {
            SceneRecord r = FindRecord(scene.handle);
            if (r == null || !r.isLoaded || r == dontDestroyOnLoad)
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            }
            activeHandle = r.handle;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(loaded[index].handle);
        }

        public static Scene GetSceneByName(string name)
        {
            // Only an exact scene name matches in this stub, unlike Unity, which also finds a
            // loaded scene by its asset path.
            foreach (SceneRecord r in loaded)
            {
                if (r.name == name) return new Scene(r.handle);
            }
            return new Scene(0);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            SceneRegistration reg = FindRegistration(sceneName);
            if (reg == null) return;
            Engine.RunAtEndOfFrame(delegate { LoadNow(reg, mode); });
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            SceneRegistration reg = FindRegistration(sceneBuildIndex);
            if (reg == null) return;
            Engine.RunAtEndOfFrame(delegate { LoadNow(reg, mode); });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return LoadAsync(FindRegistration(sceneName), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            return LoadAsync(FindRegistration(sceneBuildIndex), mode);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneRecord r = FindRecord(scene.handle);
            if (r == null || !r.isLoaded || r == dontDestroyOnLoad) throw new ArgumentException("Scene to unload is invalid");
            if (loaded.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene " + r.name + "(build index: " + r.buildIndex + "), is not supported. Please use SceneManager.LoadScene() to switch to another scene.");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            Engine.RunNextFrame(delegate
            {
                if (r.isLoaded) UnloadNow(r);
                operation.Complete();
            });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            if (!scene.IsValid()) throw new ArgumentException("Scene to unload is invalid");
            return UnloadSceneAsync(scene);
        }

        // ---------------------------------------------------------------- internals

        internal static void Register(string name, Type[] rootTypes)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A scene needs a name.");
            foreach (Type t in rootTypes)
            {
                if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t == typeof(Transform))
                {
                    throw new ArgumentException("Scene '" + name + "': root type " + t + " is not a concrete component type.");
                }
            }
            foreach (SceneRegistration existing in registrations)
            {
                if (existing.name == name)
                {
                    existing.rootTypes = (Type[])rootTypes.Clone();
                    return;
                }
            }
            SceneRegistration reg = new SceneRegistration();
            reg.name = name;
            reg.buildIndex = registrations.Count;
            reg.rootTypes = (Type[])rootTypes.Clone();
            registrations.Add(reg);
        }

        internal static SceneRecord FindRecord(int handle)
        {
            if (handle == 0) return null;
            if (dontDestroyOnLoad != null && handle == dontDestroyOnLoad.handle) return dontDestroyOnLoad;
            foreach (SceneRecord r in loaded)
            {
                if (r.handle == handle) return r;
            }
            return null;
        }

        /// <summary>Forgets loaded scenes (their objects are already gone) and starts again with
        /// an empty "Untitled" scene as the active scene.</summary>
        internal static void ResetState()
        {
            foreach (SceneRecord r in loaded) r.isLoaded = false;
            loaded.Clear();
            dontDestroyOnLoad = new SceneRecord();
            dontDestroyOnLoad.handle = DontDestroyOnLoadHandle;
            dontDestroyOnLoad.name = "DontDestroyOnLoad";
            dontDestroyOnLoad.buildIndex = -1;
            dontDestroyOnLoad.isLoaded = true;
            SceneRecord untitled = new SceneRecord();
            untitled.handle = nextHandle++;
            untitled.name = string.Empty;
            untitled.buildIndex = -1;
            untitled.isLoaded = true;
            loaded.Add(untitled);
            activeHandle = untitled.handle;
        }

        private static SceneRegistration FindRegistration(string sceneName)
        {
            foreach (SceneRegistration reg in registrations)
            {
                if (reg.name == sceneName) return reg;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (Engine.RegisterScene).");
            return null;
        }

        private static SceneRegistration FindRegistration(int buildIndex)
        {
            if (buildIndex >= 0 && buildIndex < registrations.Count) return registrations[buildIndex];
            Debug.LogError("Scene with build index: " + buildIndex + " couldn't be loaded because it has not been added to the build settings (Engine.RegisterScene).");
            return null;
        }

        private static AsyncOperation LoadAsync(SceneRegistration reg, LoadSceneMode mode)
        {
            if (reg == null) return null;
            AsyncOperation operation = new AsyncOperation();
            // Progress is 0.9 as soon as the call returns in this stub, unlike Unity, where it
            // starts near 0 and rises to 0.9 while the scene loads in the background.
            operation.m_Progress = 0.9f;
            Engine.RunNextFrame(delegate
            {
                try
                {
                    LoadNow(reg, mode);
                }
                finally
                {
                    operation.Complete();
                }
            });
            return operation;
        }

        private static void LoadNow(SceneRegistration reg, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneRecord old in loaded.ToArray()) UnloadNow(old);
            }
            SceneRecord record = new SceneRecord();
            record.handle = nextHandle++;
            record.name = reg.name;
            record.buildIndex = reg.buildIndex;
            record.isLoaded = true;
            loaded.Add(record);
            if (mode == LoadSceneMode.Single || FindRecord(activeHandle) == null) activeHandle = record.handle;
            SceneBuilder.Build(record.handle, reg.rootTypes);
        }

        private static void UnloadNow(SceneRecord record)
        {
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.isDestroyed && go.sceneHandle == record.handle && go.transform.parent == null) Engine.DestroyNow(go);
            }
            record.isLoaded = false;
            loaded.Remove(record);
            if (activeHandle == record.handle)
            {
                activeHandle = loaded.Count > 0 ? loaded[0].handle : 0;
            }
        }
    }
}
