// Stand-in for the Unity engine: Input (keys, mouse, touches as the game reads them), Touch,
// TouchPhase, KeyCode, TouchScreenKeyboard, and InputDevice, the device stand-in the start program
// and tests feed. Device events queue up between frames and are applied at the start of the next
// Engine.Step: each key, the mouse and each finger take at most one event per frame (later ones wait
// for the following frames), so Down/Up flags hold for exactly one frame and a touch goes Began ->
// Moved/Stationary -> Ended -> removed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        internal int m_FingerId;
        internal Vector2 m_Position;
        internal Vector2 m_PositionDelta;
        internal int m_TapCount;
        internal TouchPhase m_Phase;

        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public Vector2 deltaPosition { get { return m_PositionDelta; } set { m_PositionDelta = value; } }
        public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {

        public static int touchCount { get { return InputState.touches.Count; } }

        public static Touch[] touches { get { return InputState.touches.ToArray(); } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= InputState.touches.Count) throw new ArgumentException("Index out of bounds.");
            return InputState.touches[index];
        }

        public static Vector3 mousePosition { get { return InputState.mousePosition; } }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 ever changes, because InputDevice presses just the left button.
            // GetMouseButton(1) and (2) stay false here, while Unity reports the real right and
            // middle buttons.
            return button >= 0 && button < 3 && InputState.mouseHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < 3 && InputState.mouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && InputState.mouseUp[button];
        }

        public static bool GetKey(KeyCode key)
        {
            // Only InputDevice.KeyDown and KeyUp fill this set, so GetKey(KeyCode.Mouse0) stays
            // false while the mouse is held, unlike Unity, where the Mouse0 to Mouse2 codes follow
            // the mouse buttons.
            return InputState.keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return InputState.keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return InputState.keysUp.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return GetKey(KeyFromName(name));
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(KeyFromName(name));
        }

        public static bool GetKeyUp(string name)
        {
            return GetKeyUp(KeyFromName(name));
        }

        /// <summary>Unity's default axes from the keys held: "Horizontal" (left arrow or A: -1,
        /// right arrow or D: +1) and "Vertical" (down arrow or S: -1, up arrow or W: +1); both
        /// directions held give 0.</summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return KeyAxis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
                case "Vertical":
                    return KeyAxis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
                // Any other name throws here, including Unity's other default axes such as "Jump",
                // "Fire1" or "Mouse X", which Unity reads without error.
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            }
        }

        private static float KeyAxis(KeyCode negative, KeyCode altNegative, KeyCode positive, KeyCode altPositive)
        {
            float v = 0f;
            if (GetKey(negative) || GetKey(altNegative)) v -= 1f;
            if (GetKey(positive) || GetKey(altPositive)) v += 1f;
            return v;
        }

        /// <summary>Unity's key names: "a", "1", "space", "escape", "return", "left", "up" ...</summary>
        private static KeyCode KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            string key = name.Trim().ToLowerInvariant();
            switch (key)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.Return;
                case "esc": return KeyCode.Escape;
            }
            if (key.Length == 1 && key[0] >= '0' && key[0] <= '9') return KeyCode.Alpha0 + (key[0] - '0');
            string compact = key.Replace(" ", string.Empty);
            foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
            {
                if (code.ToString().ToLowerInvariant() == compact) return code;
            }
            // KeyCode here holds only a subset of Unity's keys, so names Unity accepts, such as
            // "f1" or "left shift", fall through and throw here.
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    /// <summary>The device stand-in: call these between frames (from the start program or a
    /// test); they take effect at the start of the next Engine.Step.</summary>
    public static class InputDevice
    {
        public static void KeyDown(KeyCode key)
        {
            InputState.Enqueue(InputState.EventKind.KeyDown, "key:" + key, key, Vector2.zero, 0);
        }

        public static void KeyUp(KeyCode key)
        {
            InputState.Enqueue(InputState.EventKind.KeyUp, "key:" + key, key, Vector2.zero, 0);
        }

        /// <summary>Key down in the next frame, up in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            KeyDown(key);
            KeyUp(key);
        }

        /// <summary>Moves the mouse to the screen point (pixels, origin bottom left) and presses
        /// the left button.</summary>
        public static void MouseDown(Vector3 position)
        {
            InputState.Enqueue(InputState.EventKind.MouseDown, "mouse", KeyCode.None, position, 0);
        }

        public static void MouseMove(Vector3 position)
        {
            InputState.Enqueue(InputState.EventKind.MouseMove, "mouse", KeyCode.None, position, 0);
        }

        public static void MouseUp()
        {
            InputState.Enqueue(InputState.EventKind.MouseUp, "mouse", KeyCode.None, Vector2.zero, 0);
        }

        public static void TouchBegin(int id, Vector2 position)
        {
            // Touch events only fill the touch list. Unlike Unity with its default
            // simulateMouseWithTouches, no mouse button or mouse position follows the first
            // finger.
            InputState.Enqueue(InputState.EventKind.TouchBegin, "touch:" + id, KeyCode.None, position, id);
        }

        public static void TouchMove(int id, Vector2 position)
        {
            InputState.Enqueue(InputState.EventKind.TouchMove, "touch:" + id, KeyCode.None, position, id);
        }

        public static void TouchEnd(int id)
        {
            InputState.Enqueue(InputState.EventKind.TouchEnd, "touch:" + id, KeyCode.None, Vector2.zero, id);
        }

        /// <summary>Types the text into the open on-screen keyboard and closes it as done (at
        /// once). Returns false when no keyboard is open.</summary>
        public static bool TypeText(string text)
        {
            TouchScreenKeyboard keyboard = TouchScreenKeyboard.openKeyboard;
            if (keyboard == null || !keyboard.active) return false;
            keyboard.text = text ?? string.Empty;
            keyboard.Finish();
            return true;
        }
    }

    internal static class InputState
    {
        internal enum EventKind
        {
            KeyDown,
            KeyUp,
            MouseDown,
            MouseMove,
            MouseUp,
            TouchBegin,
            TouchMove,
            TouchEnd
        }

        private struct DeviceEvent
        {
            public EventKind kind;
            public string channel;
            public KeyCode key;
            public Vector2 position;
            public int id;
        }

        private static readonly List<DeviceEvent> queue = new List<DeviceEvent>();
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static readonly bool[] mouseHeld = new bool[3];
        internal static readonly bool[] mouseDown = new bool[3];
        internal static readonly bool[] mouseUp = new bool[3];
        internal static Vector3 mousePosition;
        internal static readonly List<Touch> touches = new List<Touch>();

        internal static void Enqueue(EventKind kind, string channel, KeyCode key, Vector2 position, int id)
        {
            DeviceEvent e;
            e.kind = kind;
            e.channel = channel;
            e.key = key;
            e.position = position;
            e.id = id;
            lock (queue) queue.Add(e);
        }

        internal static void Reset()
        {
            lock (queue) queue.Clear();
            keysHeld.Clear();
            keysDown.Clear();
            keysUp.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseHeld[i] = false;
                mouseDown[i] = false;
                mouseUp[i] = false;
            }
            mousePosition = Vector3.zero;
            touches.Clear();
            TouchScreenKeyboard.openKeyboard = null;
        }

        internal static void BeginFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseDown[i] = false;
                mouseUp[i] = false;
            }
            touches.RemoveAll(t => t.m_Phase == TouchPhase.Ended || t.m_Phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                t.m_Phase = TouchPhase.Stationary;
                t.m_PositionDelta = Vector2.zero;
                touches[i] = t;
            }

            List<DeviceEvent> batch;
            lock (queue)
            {
                batch = new List<DeviceEvent>(queue);
                queue.Clear();
            }
            HashSet<string> used = new HashSet<string>();
            List<DeviceEvent> later = new List<DeviceEvent>();
            foreach (DeviceEvent e in batch)
            {
                if (!used.Add(e.channel))
                {
                    later.Add(e);
                    continue;
                }
                Apply(e);
            }
            lock (queue) queue.InsertRange(0, later);
        }

        private static void Apply(DeviceEvent e)
        {
            switch (e.kind)
            {
                case EventKind.KeyDown:
                    if (keysHeld.Add(e.key)) keysDown.Add(e.key);
                    break;
                case EventKind.KeyUp:
                    if (keysHeld.Remove(e.key)) keysUp.Add(e.key);
                    break;
                case EventKind.MouseDown:
                    mousePosition = e.position;
                    if (!mouseHeld[0])
                    {
                        mouseHeld[0] = true;
                        mouseDown[0] = true;
                    }
                    break;
                case EventKind.MouseMove:
                    mousePosition = e.position;
                    break;
                case EventKind.MouseUp:
                    if (mouseHeld[0])
                    {
                        mouseHeld[0] = false;
                        mouseUp[0] = true;
                    }
                    break;
                case EventKind.TouchBegin:
                    if (FindTouch(e.id) >= 0) break;
                    Touch touch = new Touch();
                    touch.m_FingerId = e.id;
                    touch.m_Position = e.position;
                    touch.m_TapCount = 1;
                    touch.m_Phase = TouchPhase.Began;
                    touches.Add(touch);
                    break;
                case EventKind.TouchMove:
                {
                    int index = FindTouch(e.id);
                    if (index < 0) break;
                    Touch t = touches[index];
                    t.m_PositionDelta = e.position - t.m_Position;
                    t.m_Position = e.position;
                    t.m_Phase = TouchPhase.Moved;
                    touches[index] = t;
                    break;
                }
                case EventKind.TouchEnd:
                {
                    int index = FindTouch(e.id);
                    if (index < 0) break;
                    Touch t = touches[index];
                    t.m_Phase = TouchPhase.Ended;
                    touches[index] = t;
                    break;
                }
            }
        }

        private static int FindTouch(int id)
        {
            for (int i = 0; i < touches.Count; i++)
            {
                if (touches[i].m_FingerId == id) return i;
            }
            return -1;
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7
    }

    /// <summary>The on-screen keyboard. InputDevice.TypeText fills in the open one.</summary>
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard openKeyboard;

        private string m_Text;
        private bool m_Done;
        private bool m_Active;

        private TouchScreenKeyboard(string text)
        {
            m_Text = text ?? string.Empty;
            m_Active = true;
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0)
        {
            // Of the options, only the keyboard type and secure are kept. characterLimit is
            // ignored, so text set by InputDevice.TypeText is taken whole, whereas Unity's
            // keyboard caps the text at that limit.
            if (openKeyboard != null) openKeyboard.m_Active = false;
            TouchScreenKeyboard keyboard = new TouchScreenKeyboard(text);
            keyboard.type = keyboardType;
            keyboard.secure = secure;
            openKeyboard = keyboard;
            return keyboard;
        }

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public bool done { get { return m_Done; } }

        public bool active
        {
            get { return m_Active; }
            set
            {
                m_Active = value;
                if (!value && openKeyboard == this) openKeyboard = null;
                else if (value) openKeyboard = this;
            }
        }

        internal TouchScreenKeyboardType type { get; private set; }
        internal bool secure { get; private set; }

        internal void Finish()
        {
            m_Done = true;
            active = false;
        }
    }
}
