// Stand-in for the Unity engine: the object side of the player loop. Keeps the live GameObjects and
// MonoBehaviours, creates components (honouring RequireComponent and DisallowMultipleComponent),
// sends Awake/OnEnable/OnDisable/OnDestroy when objects become active, inactive or destroyed, runs
// deferred Destroy, and finds messages by name through reflection (cached per type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        private struct PendingDestroy
        {
            public Object target;
            public double dueTime;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        // The colliders of live GameObjects, so ray tests need not walk every object.
        internal static readonly List<Collider> colliders = new List<Collider>();
        private static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();

        // While above zero (a scene or a copy is being assembled) new components get no messages;
        // the builder sends them once the whole tree is in place.
        internal static int suspendActivation;
        // Scene that objects created right now belong to (0: the active scene).
        internal static int creationSceneHandle;
        private static int requireDepth;

        internal static void InitGameObject(GameObject go, string name, bool asset)
        {
            go.name = name;
            go.isAsset = asset;
            Component.constructingOwner = go;
            Transform t;
            try
            {
                t = (Transform)Activator.CreateInstance(typeof(Transform), true);
            }
            finally
            {
                Component.constructingOwner = null;
            }
            t.owner = go;
            go.transformComponent = t;
            go.components.Add(t);
            if (!asset)
            {
                go.sceneHandle = creationSceneHandle != 0 ? creationSceneHandle : SceneManager.activeHandle;
                gameObjects.Add(go);
            }
        }

        internal static GameObject[] AllGameObjects()
        {
            List<GameObject> live = new List<GameObject>(gameObjects.Count);
            foreach (GameObject go in gameObjects)
            {
                if (!go.isDestroyed) live.Add(go);
            }
            return live.ToArray();
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) throw new ArgumentNullException("componentType");
            if (go.isDestroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (!typeof(Component).IsAssignableFrom(type))
            {
                throw new ArgumentException("AddComponent asking for invalid type " + type.FullName + ": it is not a Component.");
            }
            type = ConcreteComponentType(type);
            if (type == null)
            {
                Debug.LogError("Cannot add a component of an abstract or base type to '" + go.name + "'.");
                return null;
            }
            if (type == typeof(Transform) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "' to '" + go.name + "' (abstract, generic or a Transform).");
                return null;
            }
            Type disallowOwner = FindDisallowMultiple(type);
            if (disallowOwner != null && go.FindComponent(disallowOwner) != null)
            {
                Debug.LogError("The component " + type.Name + " can't be added to '" + go.name + "' because it already contains the same component.");
                return null;
            }
            if (requireDepth < 16)
            {
                requireDepth++;
                try
                {
                    foreach (RequireComponent attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
                    {
                        foreach (Type required in new[] { attribute.m_Type0, attribute.m_Type1, attribute.m_Type2 })
                        {
                            if (required == null || required == type || required == typeof(Transform)) continue;
                            if (go.FindComponent(required) != null) continue;
                            if (required.IsAbstract || required.IsInterface || ConcreteComponentType(required) == null) continue;
                            AddComponent(go, required);
                        }
                    }
                }
                finally
                {
                    requireDepth--;
                }
            }
            Component c = CreateComponentRaw(go, type);
            if (c is MonoBehaviour && suspendActivation == 0) ActivateBehaviour((MonoBehaviour)c);
            return c;
        }

        /// <summary>The type actually added for a requested type. Collider and Renderer are base
        /// classes Unity does not add as such: a BoxCollider or a SpriteRenderer stands for them.
        /// Component, Behaviour and MonoBehaviour cannot be added (null).</summary>
        internal static Type ConcreteComponentType(Type type)
        {
            if (type == typeof(Collider)) return typeof(BoxCollider);
            if (type == typeof(Renderer)) return typeof(SpriteRenderer);
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            return type;
        }

        private static Type FindDisallowMultiple(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                if (t.IsDefined(typeof(DisallowMultipleComponent), false)) return t;
            }
            return null;
        }

        // Creates the component and links it to its GameObject; no RequireComponent, no messages.
        internal static Component CreateComponentRaw(GameObject go, Type type)
        {
            Component c;
            Component.constructingOwner = go;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                Component.constructingOwner = null;
            }
            c.owner = go;
            go.components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.createdFrame = frameCount;
                mb.messages = MessageTable.Get(type);
                if (!go.isAsset) behaviours.Add(mb);
            }
            if (c is Collider && !go.isAsset) colliders.Add((Collider)c);
            return c;
        }

        // ---------------------------------------------------------------- activity

        private static void ActivateBehaviour(MonoBehaviour b)
        {
            if (b.isDestroyed || b.owner.isAsset) return;
            if (!b.awakeCalled && b.owner.activeInHierarchy)
            {
                b.awakeCalled = true;
                Send(b, b.messages.Awake);
            }
            UpdateEnableState(b);
        }

        private static void UpdateEnableState(MonoBehaviour b)
        {
            if (b.isDestroyed) return;
            bool wanted = b.awakeCalled && b.enabled && !b.owner.isAsset && b.owner.activeInHierarchy;
            if (wanted && !b.enableCalled)
            {
                b.enableCalled = true;
                Send(b, b.messages.OnEnable);
            }
            else if (!wanted && b.enableCalled)
            {
                b.enableCalled = false;
                Send(b, b.messages.OnDisable);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || suspendActivation > 0 || mb.owner == null) return;
            if (!mb.awakeCalled && mb.owner.activeInHierarchy)
            {
                ActivateBehaviour(mb);
                return;
            }
            UpdateEnableState(mb);
        }

        internal static void OnActiveInHierarchyChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy == wasActive) return;
            RefreshActivation(new List<GameObject> { go });
        }

        /// <summary>Brings every MonoBehaviour under the given roots in line with its activity:
        /// Awake for all newly active ones first, then OnEnable / OnDisable; coroutines of objects
        /// that are now inactive stop.</summary>
        internal static void RefreshActivation(List<GameObject> roots)
        {
            if (suspendActivation > 0) return;
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject root in roots)
            {
                if (root != null) CollectBehaviours(root.transformComponent, list);
            }
            foreach (MonoBehaviour b in list)
            {
                if (!b.isDestroyed && !b.awakeCalled && !b.owner.isAsset && b.owner.activeInHierarchy)
                {
                    b.awakeCalled = true;
                    Send(b, b.messages.Awake);
                }
            }
            foreach (MonoBehaviour b in list) UpdateEnableState(b);
            foreach (MonoBehaviour b in list)
            {
                if (!b.isDestroyed && !b.owner.activeInHierarchy) Scheduler.StopAllCoroutines(b);
            }
        }

        private static void CollectBehaviours(Transform t, List<MonoBehaviour> list)
        {
            foreach (Component c in t.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) list.Add(mb);
            }
            foreach (Transform child in t.children.ToArray()) CollectBehaviours(child, list);
        }

        private static void CollectSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children) CollectSubtree(child, list);
        }

        internal static void SetSceneRecursive(GameObject go, int handle)
        {
            go.sceneHandle = handle;
            foreach (Transform child in go.transformComponent.children) SetSceneRecursive(child.gameObject, handle);
        }

        internal static void MarkDontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null || go.isAsset || go.isDestroyed) return;
            if (go.transformComponent.parentTransform != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SetSceneRecursive(go, SceneManager.DontDestroyOnLoadHandle);
        }

        // ---------------------------------------------------------------- messages

        internal static void Send(Object target, MethodInfo method)
        {
            Send(target, method, null);
        }

        /// <summary>Calls a message; a method with one parameter gets arg (trigger, collision
        /// messages). A message written as a coroutine is started as one.</summary>
        internal static void Send(Object target, MethodInfo method, object arg)
        {
            if (method == null) return;
            object result;
            try
            {
                result = method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null && !mb.isDestroyed && mb.owner.activeInHierarchy)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static void SendCreationMessages(ScriptableObject so)
        {
            MessageTable table = MessageTable.Get(so.GetType());
            Send(so, table.Awake);
            Send(so, table.OnEnable);
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj.isDestroyed) return;
            PendingDestroy entry;
            entry.target = obj;
            entry.dueTime = timeD + Math.Max(0f, delay);
            pendingDestroys.Add(entry);
        }

        private static void RunDestroyPass()
        {
            for (int round = 0; round < 100 && pendingDestroys.Count > 0; round++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < pendingDestroys.Count; i++)
                {
                    if (pendingDestroys[i].dueTime <= timeD + 1e-9)
                    {
                        due.Add(pendingDestroys[i].target);
                        pendingDestroys.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0) break;
                foreach (Object obj in due) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            if (obj is GameObject)
            {
                DestroyGameObject((GameObject)obj);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component)
            {
                DestroyComponent((Component)obj);
            }
            else
            {
                ScriptableObject so = obj as ScriptableObject;
                obj.isDestroyed = true;
                if (so != null)
                {
                    MessageTable table = MessageTable.Get(so.GetType());
                    Send(so, table.OnDisable);
                    Send(so, table.OnDestroy);
                }
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectSubtree(go.transformComponent, all);
            List<MonoBehaviour> monos = new List<MonoBehaviour>();
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour && !c.isDestroyed) monos.Add((MonoBehaviour)c);
                }
            }
            foreach (MonoBehaviour b in monos)
            {
                if (b.enableCalled)
                {
                    b.enableCalled = false;
                    Send(b, b.messages.OnDisable);
                }
            }
            foreach (MonoBehaviour b in monos) Scheduler.RemoveAll(b);
            foreach (MonoBehaviour b in monos)
            {
                if (b.awakeCalled && !b.isDestroyed)
                {
                    Send(b, b.messages.OnDestroy);
                }
            }
            if (go.transformComponent.parentTransform != null) go.transformComponent.Attach(null);
            foreach (GameObject g in all)
            {
                g.isDestroyed = true;
                foreach (Component c in g.components) c.isDestroyed = true;
            }
            foreach (MonoBehaviour b in monos) Scheduler.RemoveAll(b);
            gameObjects.RemoveAll(g => g.isDestroyed);
            behaviours.RemoveAll(b => b.isDestroyed);
            colliders.RemoveAll(x => x.isDestroyed);
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Send(mb, mb.messages.OnDisable);
                }
                Scheduler.RemoveAll(mb);
                if (mb.awakeCalled) Send(mb, mb.messages.OnDestroy);
                Scheduler.RemoveAll(mb);
            }
            c.isDestroyed = true;
            if (c.owner != null) c.owner.components.Remove(c);
            if (mb != null) behaviours.Remove(mb);
            if (c is Collider) colliders.Remove((Collider)c);
        }

        // ---------------------------------------------------------------- find

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            if (type == null) throw new ArgumentNullException("type");
            // Asked for Object, this gives only the active GameObjects, while Unity's
            // FindObjectsOfType(typeof(Object)) also returns components and the other loaded
            // objects.
            bool wantGameObject = type == typeof(GameObject) || type == typeof(Object);
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (wantGameObject)
                {
                    result.Add(go);
                    if (firstOnly) return result;
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                        if (firstOnly) return result;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>The message methods of one script type, found by name like Unity does: private
    /// or public, declared in the class or in a base class; the most derived one wins.</summary>
    internal sealed class MessageTable
    {
        private static readonly Dictionary<Type, MessageTable> cache = new Dictionary<Type, MessageTable>();

        public MethodInfo Awake;
        public MethodInfo OnEnable;
        public MethodInfo Start;
        public MethodInfo FixedUpdate;
        public MethodInfo Update;
        public MethodInfo LateUpdate;
        public MethodInfo OnGUI;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;

        // Physics and mouse messages (with their argument, or none, as the script declares them).
        public MethodInfo OnTriggerEnter;
        public MethodInfo OnTriggerStay;
        public MethodInfo OnTriggerExit;
        public MethodInfo OnCollisionEnter;
        public MethodInfo OnCollisionStay;
        public MethodInfo OnCollisionExit;
        public MethodInfo OnMouseDown;
        public MethodInfo OnMouseUp;
        public MethodInfo OnMouseUpAsButton;
        public MethodInfo OnMouseDrag;
        public MethodInfo OnMouseEnter;
        public MethodInfo OnMouseOver;
        public MethodInfo OnMouseExit;

        public bool HasContactMessages
        {
            get
            {
                return OnTriggerEnter != null || OnTriggerStay != null || OnTriggerExit != null
                    || OnCollisionEnter != null || OnCollisionStay != null || OnCollisionExit != null;
            }
        }

        public bool HasMouseMessages
        {
            get
            {
                return OnMouseDown != null || OnMouseUp != null || OnMouseUpAsButton != null || OnMouseDrag != null
                    || OnMouseEnter != null || OnMouseOver != null || OnMouseExit != null;
            }
        }

        /// <summary>
        /// This table looks up none of Unity's other messages, such as OnApplicationPause,
        /// OnApplicationQuit, OnTriggerEnter2D or OnCollisionEnter2D. Those are not sent through
        /// it, while Unity sends them.
        /// </summary>
        public static MessageTable Get(Type type)
        {
            MessageTable table;
            if (cache.TryGetValue(type, out table)) return table;
            table = new MessageTable();
            table.Awake = FindMessage(type, "Awake");
            table.OnEnable = FindMessage(type, "OnEnable");
            table.Start = FindMessage(type, "Start");
            table.FixedUpdate = FindMessage(type, "FixedUpdate");
            table.Update = FindMessage(type, "Update");
            table.LateUpdate = FindMessage(type, "LateUpdate");
            table.OnGUI = FindMessage(type, "OnGUI");
            table.OnDisable = FindMessage(type, "OnDisable");
            table.OnDestroy = FindMessage(type, "OnDestroy");
            table.OnTriggerEnter = FindMessage(type, "OnTriggerEnter", typeof(Collider));
            table.OnTriggerStay = FindMessage(type, "OnTriggerStay", typeof(Collider));
            table.OnTriggerExit = FindMessage(type, "OnTriggerExit", typeof(Collider));
            table.OnCollisionEnter = FindMessage(type, "OnCollisionEnter", typeof(Collision));
            table.OnCollisionStay = FindMessage(type, "OnCollisionStay", typeof(Collision));
            table.OnCollisionExit = FindMessage(type, "OnCollisionExit", typeof(Collision));
            table.OnMouseDown = FindMessage(type, "OnMouseDown");
            table.OnMouseUp = FindMessage(type, "OnMouseUp");
            table.OnMouseUpAsButton = FindMessage(type, "OnMouseUpAsButton");
            table.OnMouseDrag = FindMessage(type, "OnMouseDrag");
            table.OnMouseEnter = FindMessage(type, "OnMouseEnter");
            table.OnMouseOver = FindMessage(type, "OnMouseOver");
            table.OnMouseExit = FindMessage(type, "OnMouseExit");
            cache[type] = table;
            return table;
        }

        // Engine classes themselves never provide messages.
        private static MethodInfo FindMessage(Type type, string name)
        {
            for (Type t = type; t != null && t.Assembly != typeof(MessageTable).Assembly; t = t.BaseType)
            {
                MethodInfo m = FindDeclared(t, name, 0);
                if (m != null) return m;
            }
            return null;
        }

        // A message taking one argument of the given type, or none.
        private static MethodInfo FindMessage(Type type, string name, Type argType)
        {
            for (Type t = type; t != null && t.Assembly != typeof(MessageTable).Assembly; t = t.BaseType)
            {
                MethodInfo m = FindDeclared(t, name, 1);
                if (m != null && m.GetParameters()[0].ParameterType.IsAssignableFrom(argType)) return m;
                m = FindDeclared(t, name, 0);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Finds an instance method by name with the given parameter count, in the type or
        /// its bases, any visibility (used by Invoke and StartCoroutine(string)).</summary>
        public static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            if (string.IsNullOrEmpty(name)) return null;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = FindDeclared(t, name, parameterCount);
                if (m != null) return m;
            }
            return null;
        }

        private static MethodInfo FindDeclared(Type t, string name, int parameterCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount) return m;
            }
            return null;
        }
    }
}
