// Stand-in for the Unity engine: Debug, the log. Messages go to Console.Error; exceptions are also
// kept in Engine.Exceptions. Each line written is also raised as LogWritten (for log viewers such
// as the Reporter), on the thread that logged it. DrawLine draws nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Raised with each line the log writes (as on the console), from any thread.</summary>
        public static event Action<string> LogWritten;

        public static void Log(object message)
        {
            Write(string.Empty, message);
        }

        public static void Log(object message, Object context)
        {
            Write(string.Empty, message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error: ", message);
        }

        /// <summary>Nothing is drawn: lines are a scene-view aid.</summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void LogException(Exception exception)
        {
            Engine.RecordException(exception);
            Console.Error.WriteLine("Exception: " + exception);
            Raise("Exception: " + exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        private static void Write(string prefix, object message)
        {
            string text;
            if (message == null) text = "Null";
            else if (message is Object && !(Object)message) text = "null";
            else text = message.ToString();
            Console.Error.WriteLine(prefix + text);
            Raise(prefix + text);
        }

        private static void Raise(string line)
        {
            Action<string> listeners = LogWritten;
            if (listeners != null) listeners(line);
        }
    }
}
