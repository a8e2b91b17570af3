// Stand-in for the Unity engine: Unity's serialization rules and what is built on them.
// - SerializationRules: which fields Unity serializes (public or [SerializeField], not static,
//   readonly or [NonSerialized], of a serializable type: primitives, enums, strings, Unity structs,
//   UnityEngine.Object references, [Serializable] script classes/structs, arrays and Lists of those).
// - Engine.Instantiate: copies an object tree; each component is a fresh instance (its field
//   initializers run) that receives only the serialized fields; references into the copied tree
//   are remapped to the copies. The objects the scene made for a copied object's fields are its
//   parts, as a prefab holds them: the copy gets copies of them, hung under it.
// - SceneBuilder: what a scene file would provide. It creates the registered root components and
//   gives every empty serialized reference an object, nested as the scene file nests them.
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        internal const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> typeCache = new Dictionary<Type, bool>();
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;

        /// <summary>The serialized fields of a type, base class fields first.</summary>
        internal static FieldInfo[] GetSerializedFields(Type type)
        {
            FieldInfo[] fields;
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out fields)) return fields;
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            lock (fieldCache)
            {
                fieldCache[type] = fields;
            }
            return fields;
        }

        internal static bool IsSerializableType(Type type)
        {
            lock (typeCache)
            {
                bool cached;
                if (typeCache.TryGetValue(type, out cached)) return cached;
            }
            bool result;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                result = type.GetArrayRank() == 1 && IsSerializableElement(element);
            }
            else if (IsList(type))
            {
                result = IsSerializableElement(type.GetGenericArguments()[0]);
            }
            else
            {
                result = IsSerializableElement(type);
            }
            lock (typeCache)
            {
                typeCache[type] = result;
            }
            return result;
        }

        private static bool IsSerializableElement(Type type)
        {
            if (type.IsPointer || type == typeof(IntPtr) || type == typeof(UIntPtr)) return false;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray || IsList(type)) return false;
            if (type.IsValueType && type.Assembly == engineAssembly) return true;
            return IsScriptSerializable(type);
        }

        /// <summary>A [Serializable] class or struct of the project's scripts (an assembly built
        /// against the engine), not a framework or third-party type.</summary>
        internal static bool IsScriptSerializable(Type type)
        {
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return false;
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters || type.IsPrimitive || type.IsEnum) return false;
            if (typeof(Delegate).IsAssignableFrom(type) || typeof(Object).IsAssignableFrom(type)) return false;
            if (type.Assembly == engineAssembly) return true;
            foreach (AssemblyName reference in type.Assembly.GetReferencedAssemblies())
            {
                if (reference.Name == engineAssembly.GetName().Name) return true;
            }
            return false;
        }

        internal static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>A new instance with its field initializers run; a class without a
        /// parameterless constructor is created empty, as Unity's deserializer does.</summary>
        internal static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }
    }

    public static partial class Engine
    {
        private static readonly object skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Instantiate(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        /// <summary>Copies the object; with hasPose the copy's root gets the given world position
        /// and rotation (under the parent, if any) before it receives Awake.</summary>
        internal static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.isDestroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceObject == null && sourceComponent == null) return CloneAsset(original);
            if (sourceObject == null) sourceObject = sourceComponent.gameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy;
            int previousScene = creationSceneHandle;
            suspendActivation++;
            try
            {
                creationSceneHandle = parent != null && !parent.gameObject.isAsset ? parent.gameObject.sceneHandle : 0;
                copy = CopyTree(sourceObject, null, map, pairs);
                CopyParts(map, pairs);
                copy.name = sourceObject.name + "(Clone)";
                Transform source = sourceObject.transformComponent;
                Transform target = copy.transformComponent;
                if (parent != null)
                {
                    target.Attach(parent);
                    if (instantiateInWorldSpace)
                    {
                        target.position = source.position;
                        target.rotation = source.rotation;
                    }
                }
                else
                {
                    target.m_LocalPosition = source.position;
                    target.m_LocalRotation = source.rotation;
                }
                if (hasPose)
                {
                    target.position = position;
                    target.rotation = rotation;
                }
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopySerializedFields(pair.Key, pair.Value, map, 0);
                }
            }
            finally
            {
                creationSceneHandle = previousScene;
                suspendActivation--;
            }
            RefreshActivation(new List<GameObject> { copy });
            return sourceComponent != null ? (Object)map[sourceComponent] : copy;
        }

        private static GameObject CopyTree(GameObject source, GameObject parentCopy, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.isBlank = source.isBlank;
            Transform st = source.transformComponent;
            Transform ct = copy.transformComponent;
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            if (parentCopy != null) ct.Attach(parentCopy.transformComponent);
            map[source] = copy;
            map[st] = ct;
            foreach (Component c in source.components.ToArray())
            {
                if (c.isDestroyed || c is Transform) continue;
                Component cc = CreateComponentRaw(copy, c.GetType());
                if (cc == null) continue;
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.children.ToArray())
            {
                if (SceneBuilder.Hung.TryGetValue(child.gameObject, out _)) continue;
                CopyTree(child.gameObject, copy, map, pairs);
            }
            return copy;
        }

        /// <summary>Copies, under the copy of their owner, the parts (SceneBuilder.Parts) of every
        /// copied object that are not in the copied tree, and theirs in turn.</summary>
        private static void CopyParts(Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            for (bool added = true; added;)
            {
                added = false;
                foreach (KeyValuePair<Object, Object> entry in map.ToArray())
                {
                    GameObject owner = entry.Key as GameObject;
                    List<GameObject> parts;
                    if (owner == null || !SceneBuilder.Parts.TryGetValue(owner, out parts)) continue;
                    foreach (GameObject part in parts.ToArray())
                    {
                        if (part.isDestroyed || map.ContainsKey(part)) continue;
                        SceneBuilder.Own((GameObject)entry.Value, CopyTree(part, (GameObject)entry.Value, map, pairs));
                        added = true;
                    }
                }
            }
        }

        private static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is Material)
            {
                copy = new Material((Material)original);
            }
            else if (original is ScriptableObject)
            {
                copy = ScriptableObject.CreateInstanceWithoutMessages(original.GetType());
                CopySerializedFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            }
            else
            {
                copy = (Object)SerializationRules.NewInstance(original.GetType());
                CopySerializedFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            }
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject) SendCreationMessages((ScriptableObject)copy);
            return copy;
        }

        private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializationRules.GetSerializedFields(source.GetType()))
            {
                object value = CopyValue(f.GetValue(source), map, depth);
                if (value != skip) f.SetValue(target, value);
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return value;
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element = CopyValue(source.GetValue(i), map, depth + 1);
                    if (element != skip) copy.SetValue(element, i);
                }
                return copy;
            }
            if (SerializationRules.IsList(type))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    object element = CopyValue(item, map, depth + 1);
                    copy.Add(element == skip ? null : element);
                }
                return copy;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
            if (SerializationRules.IsScriptSerializable(type))
            {
                if (depth >= SerializationRules.MaxDepth) return type.IsValueType ? value : null;
                object copy = SerializationRules.NewInstance(type);
                CopySerializedFields(value, copy, map, depth + 1);
                return copy;
            }
            return skip;
        }
    }

    /// <summary>Builds a registered scene: one GameObject per root type (named after the type)
    /// holding that component, then fills references as the scene file would. A null serialized
    /// field of type GameObject gets a new blank GameObject named after the field; one of a
    /// Component type gets the scene's shared instance of that exact type, or a new blank
    /// GameObject (named after the field) with that component, filled the same way; null arrays and
    /// Lists become empty, or hold the elements Engine.SceneListLength gives, null strings "", null
    /// [Serializable] classes new filled instances. New objects hang under the object whose
    /// field they fill, or in its holder (Engine.ScenePartHolder); a shared one under the object
    /// nearest the root that refers to it, as a menu holds its panels and tabs; one shared by
    /// field name (a popup) under the root, outside the menus that turn their input off while it
    /// shows. Those of the types Engine.SceneStartsHidden names, and holders, start inactive.
    /// Awake runs for the whole scene, then OnEnable; Start waits for the next frame.</summary>
    internal static class SceneBuilder
    {
        private sealed class BuildState
        {
            public int sceneHandle;
            public readonly Dictionary<Type, Component> shared = new Dictionary<Type, Component>();
            /// <summary>The components shared by field name (Engine.ShareInSceneByName).</summary>
            public readonly Dictionary<string, Component> named = new Dictionary<string, Component>();
            /// <summary>The objects of shared components, each with the object nearest the root
            /// that refers to it and that object's depth.</summary>
            public readonly Dictionary<GameObject, KeyValuePair<GameObject, int>> users = new Dictionary<GameObject, KeyValuePair<GameObject, int>>();
            /// <summary>The holders (Engine.ScenePartHolder), by the object whose parts they hold.</summary>
            public readonly Dictionary<GameObject, GameObject> holders = new Dictionary<GameObject, GameObject>();
            /// <summary>The object whose fields are being filled.</summary>
            public GameObject owner;
        }

        /// <summary>The objects made for an object's fields (not shared ones), by owner.</summary>
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, List<GameObject>> Parts = new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, List<GameObject>>();

        /// <summary>The objects of shared components hung under another object: not its parts,
        /// so a copy of that object does not copy them.</summary>
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, object> Hung = new System.Runtime.CompilerServices.ConditionalWeakTable<GameObject, object>();

        /// <summary>Records the part and hangs it under its owner, as a scene file holds an
        /// object's own widgets, texts and parts, so they show and hide with it.</summary>
        internal static GameObject Own(GameObject owner, GameObject part)
        {
            if (owner != null)
            {
                Parts.GetOrCreateValue(owner).Add(part);
                part.transform.Attach(owner.transform);
            }
            return part;
        }

        internal static void Build(int sceneHandle, Type[] rootTypes)
        {
            BuildState build = new BuildState();
            build.sceneHandle = sceneHandle;
            List<GameObject> roots = new List<GameObject>();
            List<Component> rootComponents = new List<Component>();
            int previousScene = Engine.creationSceneHandle;
            Engine.suspendActivation++;
            try
            {
                Engine.creationSceneHandle = sceneHandle;
                foreach (Type type in rootTypes)
                {
                    GameObject go = new GameObject(type.Name);
                    go.isBlank = true;
                    Component c = go.AddComponent(type);
                    roots.Add(go);
                    rootComponents.Add(c);
                    if (c != null && !build.shared.ContainsKey(type)) build.shared[type] = c;
                }
                for (int i = 0; i < roots.Count; i++)
                {
                    if (rootComponents[i] != null)
                    {
                        Fill(rootComponents[i], build, roots[i], 0);
                        AddCompanions(rootComponents[i], build, roots[i], 0);
                    }
                }
                foreach (KeyValuePair<GameObject, KeyValuePair<GameObject, int>> use in build.users)
                {
                    if (use.Value.Key.transform.IsChildOf(use.Key.transform)) continue;
                    Hung.AddOrUpdate(use.Key, null);
                    use.Key.transform.Attach(use.Value.Key.transform);
                }
                foreach (KeyValuePair<GameObject, GameObject> holder in build.holders)
                {
                    foreach (Transform child in holder.Key.transform.children.ToArray())
                    {
                        if (child.gameObject != holder.Value) child.Attach(holder.Value.transform);
                    }
                }
            }
            finally
            {
                Engine.creationSceneHandle = previousScene;
                Engine.suspendActivation--;
            }
            Engine.RefreshActivation(roots);
        }

        private static void Fill(object target, BuildState build, GameObject root, int depth)
        {
            if (depth > SerializationRules.MaxDepth) return;
            GameObject previousOwner = build.owner;
            if (target is Component) build.owner = ((Component)target).gameObject;
            foreach (FieldInfo f in SerializationRules.GetSerializedFields(target.GetType()))
            {
                object set = Engine.SceneFieldValue == null ? Engine.SceneFills : Engine.SceneFieldValue(SceneManager.FindRecord(build.sceneHandle).name, f);
                if (set != Engine.SceneFills)
                {
                    if (set is GameObject && IsHolder(target, f)) build.holders[build.owner] = (GameObject)set;
                    f.SetValue(target, set);
                    continue;
                }
                Type type = f.FieldType;
                object value = f.GetValue(target);
                if (type == typeof(GameObject))
                {
                    if (!IsNull(value)) continue;
                    GameObject go = Own(build.owner, NewBlank(f.Name, root));
                    if (IsHolder(target, f))
                    {
                        go.activeSelfFlag = false;
                        build.holders[build.owner] = go;
                    }
                    f.SetValue(target, go);
                }
                else if (typeof(Component).IsAssignableFrom(type))
                {
                    if (IsNull(value))
                    {
                        Component c = ComponentFor(type, f.Name, build, root, depth);
                        if (c != null) f.SetValue(target, c);
                    }
                }
                else if (type == typeof(string))
                {
                    if (value == null) f.SetValue(target, string.Empty);
                }
                else if (type.IsArray)
                {
                    if (value == null || ((Array)value).Length == 0)
                    {
                        IList items = Elements(type.GetElementType(), target, f.Name, build, root, depth);
                        Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                        items.CopyTo(array, 0);
                        f.SetValue(target, array);
                    }
                }
                else if (SerializationRules.IsList(type))
                {
                    if (value == null || ((IList)value).Count == 0)
                    {
                        IList list = (IList)(value ?? Activator.CreateInstance(type));
                        foreach (object item in Elements(type.GetGenericArguments()[0], target, f.Name, build, root, depth)) list.Add(item);
                        f.SetValue(target, list);
                    }
                }
                else if (SerializationRules.IsScriptSerializable(type))
                {
                    if (value == null) value = SerializationRules.NewInstance(type);
                    Fill(value, build, root, depth + 1);
                    f.SetValue(target, value);
                }
            }
            build.owner = previousOwner;
        }

        /// <summary>The elements the scene file holds in an empty list of components or
        /// GameObjects (Engine.SceneListLength), each a new object named after the field and its
        /// index.</summary>
        private static IList Elements(Type element, object target, string fieldName, BuildState build, GameObject root, int depth)
        {
            List<object> items = new List<object>();
            Component owner = target as Component;
            bool reference = element == typeof(GameObject) || (typeof(Component).IsAssignableFrom(element) && !element.IsAbstract && Engine.ConcreteComponentType(element) != null);
            int count = 0;
            if (reference && owner != null && Engine.SceneListLength != null)
            {
                count = Engine.SceneListLength(owner.gameObject.name + "." + fieldName);
                if (count == 0) count = Engine.SceneListLength(owner.GetType().Name + "." + fieldName);
            }
            for (int i = 0; i < count; i++)
            {
                GameObject go = Own(build.owner, NewBlank(fieldName + i, root));
                if (element == typeof(GameObject))
                {
                    items.Add(go);
                    continue;
                }
                Component c = element == typeof(Transform) ? go.transform : go.AddComponent(element);
                if (c == null) continue;
                Fill(c, build, root, depth + 1);
                AddCompanions(c, build, root, depth + 1);
                items.Add(c);
            }
            return items;
        }

        /// <summary>Whether the field holds the object's other parts (Engine.ScenePartHolder).</summary>
        private static bool IsHolder(object target, FieldInfo f)
        {
            return target is Component && Engine.ScenePartHolder != null && Engine.ScenePartHolder(target.GetType()) == f.Name;
        }

        private static bool IsNull(object value)
        {
            return value == null || (value is Object && !(Object)value);
        }

        private static GameObject NewBlank(string name, GameObject root)
        {
            GameObject go = new GameObject(name);
            go.isBlank = true;
            go.transform.Attach(root.transform);
            return go;
        }

        private static Component ComponentFor(Type type, string fieldName, BuildState build, GameObject root, int depth)
        {
            if (type == typeof(Transform)) return Own(build.owner, NewBlank(fieldName, root)).transform;
            Component existing;
            bool share = Engine.ShareInScene == null || Engine.ShareInScene(type);
            string name = !share && Engine.ShareInSceneByName != null && Engine.ShareInSceneByName(type) ? type.FullName + "." + fieldName : null;
            if (share && build.shared.TryGetValue(type, out existing) && existing) return Use(existing, build, depth);
            if (name != null && build.named.TryGetValue(name, out existing) && existing) return existing;
            if (type.IsAbstract || type.ContainsGenericParameters || Engine.ConcreteComponentType(type) == null)
            {
                foreach (KeyValuePair<Type, Component> pair in build.shared)
                {
                    if (type.IsAssignableFrom(pair.Key) && pair.Value) return pair.Value;
                }
                return null;
            }
            GameObject go = NewBlank(fieldName, root);
            go.activeSelfFlag = Engine.SceneStartsHidden == null || !Engine.SceneStartsHidden(type);
            Component c = go.AddComponent(type);
            if (c == null) return null;
            if (share) build.shared[type] = Use(c, build, depth);
            else if (name != null) build.named[name] = c;
            else Own(build.owner, go);
            Fill(c, build, root, depth + 1);
            AddCompanions(c, build, root, depth + 1);
            return c;
        }

        /// <summary>Records the owner being filled as one that refers to the shared component, if
        /// it is the nearest the root so far (a root stays a root).</summary>
        private static Component Use(Component c, BuildState build, int depth)
        {
            KeyValuePair<GameObject, int> user;
            if (build.owner != null && build.owner != c.gameObject && c.transform.parent != null
                && (!build.users.TryGetValue(c.gameObject, out user) || depth < user.Value))
            {
                build.users[c.gameObject] = new KeyValuePair<GameObject, int>(build.owner, depth);
            }
            return c;
        }

        /// <summary>The other components the scene file holds on the same object as this one
        /// (Engine.SceneCompanions), added and filled the same way.</summary>
        private static void AddCompanions(Component c, BuildState build, GameObject root, int depth)
        {
            if (Engine.SceneCompanions == null) return;
            foreach (Type companionType in Engine.SceneCompanions(c.GetType()))
            {
                if (c.gameObject.GetComponents<Component>().Any(existing => companionType.IsInstanceOfType(existing))) continue;
                Component companion = c.gameObject.AddComponent(companionType);
                if (companion == null) continue;
                if (!build.shared.ContainsKey(companionType) && (Engine.ShareInScene == null || Engine.ShareInScene(companionType))) build.shared[companionType] = companion;
                Fill(companion, build, root, depth + 1);
            }
        }
    }
}
