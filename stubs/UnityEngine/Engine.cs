// Stand-in for the Unity engine: Engine, the control panel of the engine stand-in (not a Unity
// class). The start program and tests drive the player loop with it: one Step() is one frame of
// exactly FrameTime seconds, so runs are repeatable. It also holds the settings the device would
// give (data folders, version) and what the app asked the device to do (quit, open a URL).
//
// Frame order: input, finished async operations, Start (for scripts created before this frame),
// FixedUpdate, the physics step (trigger and collision messages from overlapping colliders), mouse
// messages (OnMouseDown...), Update, Invoke calls, coroutines, legacy Animation playback,
// LateUpdate, OnGUI (once a frame: there are no GUI events to repeat it for), WaitForEndOfFrame
// coroutines, deferred Destroy, then scene loads requested during the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal enum FramePhase
        {
            Idle,
            Input,
            Async,
            Start,
            FixedUpdate,
            Physics,
            Mouse,
            Update,
            Invoke,
            Coroutines,
            Animation,
            LateUpdate,
            OnGUI,
            EndOfFrame,
            Destroy
        }

        /// <summary>Length of one frame in seconds (1/30 s).</summary>
        public const float FrameTime = 1f / 30f;
        private const double FrameTimeD = 1.0 / 30.0;

        internal static int frameCount;
        internal static double timeD;
        internal static double unscaledTimeD;
        internal static float deltaTime;
        internal static float unscaledDeltaTime;
        internal static float timeScale = 1f;
        internal static float fixedDeltaTime = FrameTime;
        internal static bool inFrame;
        internal static FramePhase phase;
        private static long steppedFrames;

        private static readonly List<Action> nextFrameActions = new List<Action>();
        private static readonly List<Action> endOfFrameActions = new List<Action>();
        private static readonly List<Exception> exceptions = new List<Exception>();
        private static int inFlightRequests;

        static Engine()
        {
            string persistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            PersistentDataPath = string.IsNullOrEmpty(persistent) ? Path.Combine(Path.GetTempPath(), "unity-persistent-data") : persistent;
            string resources = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            ResourcesPath = string.IsNullOrEmpty(resources) ? Path.Combine(Directory.GetCurrentDirectory(), "Resources") : resources;
            string version = Environment.GetEnvironmentVariable("UNITY_VERSION");
            Version = string.IsNullOrEmpty(version) ? "1.0" : version;
        }

        /// <summary>Folder behind Application.persistentDataPath (env UNITY_PERSISTENT_DATA_PATH,
        /// default: "unity-persistent-data" in the temp folder).</summary>
        public static string PersistentDataPath { get; set; }

        /// <summary>Folder Resources.Load reads "&lt;path&gt;.json" files from (env
        /// UNITY_RESOURCES_PATH, default: ./Resources).</summary>
        public static string ResourcesPath { get; set; }

        /// <summary>Application.version (env UNITY_VERSION, default "1.0").</summary>
        public static string Version { get; set; }

        /// <summary>Length in seconds of the blank placeholder clips that stand for missing
        /// animation clips (legacy Animation) and of a placeholder particle effect's run.</summary>
        internal const float PlaceholderClipLength = 1f;

        /// <summary>Set once the app called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions reported through Debug.LogException (including those thrown by
        /// scripts during the loop, which are caught and logged as Unity does).</summary>
        public static IList<Exception> Exceptions
        {
            get
            {
                lock (exceptions) return new List<Exception>(exceptions).AsReadOnly();
            }
        }

        /// <summary>Game seconds stepped since the process started, unscaled. Reset does not set it
        /// back: a restart of the app leaves the world's clock going (the start program's server
        /// stand-in keeps its time by it).</summary>
        public static double SteppedSeconds { get { return Interlocked.Read(ref steppedFrames) * FrameTimeD; } }

        /// <summary>Number of UnityWebRequests sent and not yet answered.</summary>
        internal static int InFlightRequests { get { return Volatile.Read(ref inFlightRequests); } }

        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

        internal static void TrackOperation(AsyncOperation operation)
        {
            lock (operations) operations.Add(operation);
        }

        /// <summary>What the game is still waiting on: web requests in flight and unfinished
        /// asynchronous operations (bundle and scene loads).</summary>
        public static int PendingOperations
        {
            get
            {
                lock (operations)
                {
                    operations.RemoveAll(o => o.isDone);
                    return operations.Count + InFlightRequests;
                }
            }
        }

        /// <summary>Other work outside the player loop that answers in wall time, such as a
        /// socket's connect and replies: while it returns true, frames wait for it as for web
        /// requests. Null: none.</summary>
        public static Func<bool> AwaitingReplies { get; set; }

        /// <summary>Web requests in flight, or AwaitingReplies.</summary>
        public static bool Waiting { get { return InFlightRequests > 0 || (AwaitingReplies != null && AwaitingReplies()); } }

        /// <summary>Declares a scene: loading it creates one GameObject per root component type
        /// and fills their references. The build index is the registration order.</summary>
        /// <summary>Which component types a scene holds once, shared by every field of that type
        /// (a controller), rather than one object per field (a widget or a text). Null: all are
        /// shared.</summary>
        public static Func<Type, bool> ShareInScene { get; set; }

        /// <summary>Which component types, not shared by type, a scene holds once per field name:
        /// every field of that name refers to the one object (a popup panel that several menus
        /// show), other fields to others. Null: none.</summary>
        public static Func<Type, bool> ShareInSceneByName { get; set; }

        /// <summary>For a component type, the name of its GameObject field whose object the game
        /// shows and hides instead of the component's own (a menu's panel): the scene file holds
        /// the object's other parts in it, and it starts hidden. Null: none.</summary>
        public static Func<Type, string> ScenePartHolder { get; set; }

        /// <summary>For a component type a scene creates, the other component types its scene file
        /// holds on the same object. Null: none.</summary>
        public static Func<Type, IEnumerable<Type>> SceneCompanions { get; set; }

        /// <summary>For an empty serialized List or array of components or GameObjects, named
        /// "&lt;object&gt;.&lt;field&gt;" (the object the scene made for a field is named after
        /// that field) or else "&lt;component type&gt;.&lt;field&gt;", how many elements its scene
        /// file holds; each is an object of its own, filled the same way. Null: none.</summary>
        public static Func<string, int> SceneListLength { get; set; }

        /// <summary>Which component types a scene file holds on an object that starts inactive,
        /// for the code to show when needed (a popup). Null: none.</summary>
        public static Func<Type, bool> SceneStartsHidden { get; set; }

        /// <summary>What a scene file sets in a serialized field (scene name, field), where it is
        /// not the usual filling: return SceneFills for the usual filling, any other value (null
        /// too: a reference the scene leaves empty) is set as it is. Null: the usual filling.</summary>
        public static Func<string, System.Reflection.FieldInfo, object> SceneFieldValue { get; set; }

        /// <summary>The SceneFieldValue answer for "fill this field as usual".</summary>
        public static readonly object SceneFills = new object();

        public static void RegisterScene(string name, params Type[] rootComponents)
        {
            SceneManager.Register(name, rootComponents ?? new Type[0]);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            if (inFrame) throw new InvalidOperationException("Engine.Step cannot be called from inside a frame.");
            inFrame = true;
            try
            {
                frameCount++;
                Interlocked.Increment(ref steppedFrames);
                unscaledDeltaTime = FrameTime;
                unscaledTimeD = frameCount / 30.0;
                deltaTime = FrameTime * timeScale;
                timeD += FrameTimeD * timeScale;

                phase = FramePhase.Input;
                InputState.BeginFrame();

                phase = FramePhase.Async;
                RunActions(nextFrameActions);

                phase = FramePhase.Start;
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.isDestroyed || b.startCalled || !b.enableCalled || b.createdFrame >= frameCount) continue;
                    b.startCalled = true;
                    Send(b, b.messages.Start);
                }

                if (timeScale > 0f)
                {
                    phase = FramePhase.FixedUpdate;
                    RunMessage(FramePhase.FixedUpdate);

                    phase = FramePhase.Physics;
                    Contacts.Step();
                }

                phase = FramePhase.Mouse;
                MouseEvents.Step();

                phase = FramePhase.Update;
                RunMessage(FramePhase.Update);

                phase = FramePhase.Invoke;
                Scheduler.RunInvokePass();

                phase = FramePhase.Coroutines;
                Scheduler.RunCoroutinePass();

                phase = FramePhase.Animation;
                Animation.UpdateAll(deltaTime);

                phase = FramePhase.LateUpdate;
                RunMessage(FramePhase.LateUpdate);

                phase = FramePhase.OnGUI;
                RunMessage(FramePhase.OnGUI);

                phase = FramePhase.EndOfFrame;
                Scheduler.RunEndOfFramePass();

                phase = FramePhase.Destroy;
                RunDestroyPass();
                RunActions(endOfFrameActions);
                RunDestroyPass();
            }
            finally
            {
                inFrame = false;
                phase = FramePhase.Idle;
            }
        }

        /// <summary>Runs n frames.</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Step();
                WaitForNetwork();
            }
        }

        /// <summary>Runs as many frames as make the given number of seconds.</summary>
        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Ceiling(seconds / FrameTimeD - 1e-6));
        }

        /// <summary>Steps frames until the condition holds (checked before the first frame and
        /// after each one) or timeoutSeconds of frame time have passed. While web requests are in
        /// flight each frame also waits about 1 ms of wall time so real replies can arrive.
        /// Returns whether the condition held.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            if (condition == null) throw new ArgumentNullException("condition");
            if (condition()) return true;
            int maxFrames = (int)Math.Ceiling(timeoutSeconds / FrameTimeD - 1e-6);
            for (int i = 0; i < maxFrames; i++)
            {
                Step();
                if (condition()) return true;
                WaitForNetwork();
            }
            return condition();
        }

        /// <summary>While something is waited for, the frame waits in wall time until a request
        /// finishes, or at most 10 ms, so a slow machine spends no more game time on a reply than a
        /// phone would.</summary>
        private static void WaitForNetwork()
        {
            if (!Waiting) return;
            int requests = InFlightRequests;
            SpinWait.SpinUntil(() => InFlightRequests != requests, 10);
        }

        /// <summary>Destroys every object and scene (sending OnDisable and OnDestroy), forgets
        /// coroutines, invokes, input, PlayerPrefs and Resources caches and loaded asset bundles,
        /// aborts web requests, reseeds Random and sets time back to 0. Registered scenes and the
        /// settings stay.</summary>
        public static void Reset()
        {
            if (inFrame) throw new InvalidOperationException("Engine.Reset cannot be called from inside a frame.");
            lock (operations) operations.Clear();
            foreach (GameObject go in AllGameObjects())
            {
                if (!go.isDestroyed && go.transformComponent.parentTransform == null) DestroyNow(go);
            }
            foreach (GameObject go in gameObjects) go.isDestroyed = true;
            gameObjects.Clear();
            behaviours.Clear();
            colliders.Clear();
            pendingDestroys.Clear();
            Scheduler.Clear();
            Animation.ForgetAll();
            Contacts.Clear();
            MouseEvents.Clear();
            nextFrameActions.Clear();
            endOfFrameActions.Clear();
            suspendActivation = 0;
            creationSceneHandle = 0;
            SceneManager.ResetState();
            frameCount = 0;
            timeD = 0;
            unscaledTimeD = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = FrameTime;
            InputState.Reset();
            PlayerPrefs.ForgetCache();
            Resources.ForgetCache();
            AssetBundle.ForgetAll();
            UnityWebRequest.AbortAll();
            Random.InitState(Random.DefaultSeed);
            QuitRequested = false;
            lock (exceptions) exceptions.Clear();
        }

        // ---------------------------------------------------------------- internals

        private static void RunMessage(FramePhase which)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.isDestroyed || !b.startCalled || !b.enableCalled) continue;
                switch (which)
                {
                    case FramePhase.FixedUpdate: Send(b, b.messages.FixedUpdate); break;
                    case FramePhase.Update: Send(b, b.messages.Update); break;
                    case FramePhase.LateUpdate: Send(b, b.messages.LateUpdate); break;
                    case FramePhase.OnGUI: Send(b, b.messages.OnGUI); break;
                }
            }
        }

        private static void RunActions(List<Action> actions)
        {
            if (actions.Count == 0) return;
            Action[] batch = actions.ToArray();
            actions.Clear();
            foreach (Action action in batch)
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

        /// <summary>Runs the action at the start of the next frame (async operations and the
        /// app store's answers finish there).</summary>
        public static void RunNextFrame(Action action)
        {
            nextFrameActions.Add(action);
        }

        /// <summary>Runs the action at the end of the current frame, or now between frames.</summary>
        internal static void RunAtEndOfFrame(Action action)
        {
            if (inFrame) endOfFrameActions.Add(action);
            else action();
        }

        internal static void RecordException(Exception exception)
        {
            lock (exceptions) exceptions.Add(exception);
        }

        internal static void RequestStarted()
        {
            Interlocked.Increment(ref inFlightRequests);
        }

        internal static void RequestFinished()
        {
            Interlocked.Decrement(ref inFlightRequests);
        }
    }
}
