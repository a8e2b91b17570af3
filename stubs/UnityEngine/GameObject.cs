// Stand-in for the Unity engine: GameObject, a named node holding a Transform and components.
// GetComponent accepts interface types. A "blank" GameObject (made by the scene filler, or a blank
// asset from a bundle) that lacks a concrete component type asked for adds it and returns it, as
// the missing scene or prefab would have held one (for Collider a BoxCollider, for Renderer a
// SpriteRenderer; interfaces, abstract and base classes give null).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfFlag = true;
        internal int sceneHandle;
        internal bool isBlank;
        internal bool isAsset;
        private int layerValue;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Engine.InitGameObject(this, name, false);
        }

        public GameObject(string name, params Type[] components)
        {
            Engine.InitGameObject(this, name, false);
            if (components != null)
            {
                foreach (Type type in components) AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            Engine.InitGameObject(this, name, asset);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return transformComponent; } }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (isDestroyed || !activeSelfFlag) return false;
                Transform parent = transformComponent.parentTransform;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public int layer
        {
            get { return layerValue; }
            set
            {
                if (value < 0 || value > 31) throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                layerValue = value;
            }
        }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted here, and null or empty becomes "Untagged", unlike Unity,
            // which throws when the tag is not defined in the project's tag list.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public Scene scene { get { return new Scene(sceneHandle); } }

        public bool CompareTag(string tag)
        {
            return tagValue == tag;
        }

        public void SetActive(bool value)
        {
            if (isDestroyed || activeSelfFlag == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            Engine.OnActiveInHierarchyChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            Component found = FindComponent(type);
            if (found == null && isBlank && !isDestroyed && CanAddToBlank(type))
            {
                found = AddComponent(type);
            }
            return found;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (!c.isDestroyed && c is T) result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(transformComponent, typeof(T), includeInactive, result, true);
            // A blank object stands for a prefab that held one in its tree.
            return result.Count > 0 ? result[0] : isBlank ? GetComponent<T>() : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(transformComponent, typeof(T), includeInactive, result, false);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            Transform current = transformComponent;
            while (current != null)
            {
                GameObject go = current.gameObject;
                if (includeInactive || go.activeInHierarchy)
                {
                    Component c = go.FindComponent(typeof(T));
                    if (c != null) return (T)(object)c;
                }
                current = current.parentTransform;
            }
            return default(T);
        }

        /// <summary>Finds an active GameObject by name, or by a path such as "Root/Child".</summary>
        public static GameObject Find(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transformComponent.parentTransform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    if (t == null || t.gameObject.name != parts[i]) { match = false; break; }
                    t = t.parentTransform;
                }
                if (match && name.StartsWith("/") && t != null) match = false;
                if (match) return go;
            }
            return null;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        private static bool CanAddToBlank(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters
                && type != typeof(Transform) && Engine.ConcreteComponentType(type) != null;
        }

        private static void CollectInChildren<T>(Transform t, Type type, bool includeInactive, List<T> result, bool firstOnly)
        {
            GameObject go = t.gameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    result.Add((T)(object)c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in t.children)
            {
                CollectInChildren(child, type, includeInactive, result, firstOnly);
                if (firstOnly && result.Count > 0) return;
            }
        }
    }
}
