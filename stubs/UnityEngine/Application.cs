// Stand-in for the Unity engine: Application. persistentDataPath and version come from the Engine
// settings; Quit and OpenURL print a line to the console (the device stand-in), and Quit is
// recorded on Engine (QuitRequested).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Engine.PersistentDataPath;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version { get { return Engine.Version; } }

        public static void Quit()
        {
            Console.WriteLine("[device] Application.Quit()");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("[device] Application.OpenURL(" + url + ")");
        }
    }
}
