// Stand-in for the Unity engine: Screen, the size of the device screen stand-in (a 1080 x 1920
// portrait phone).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }
}
