// Stand-in for the Unity engine: Time. Every value moves in fixed steps of Engine.FrameTime per
// frame (scaled by timeScale where Unity scales), so runs are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Seconds the current frame covers (fixedDeltaTime inside FixedUpdate and the
        /// trigger/collision messages of the physics step).</summary>
        public static float deltaTime
        {
            get { return Engine.phase == Engine.FramePhase.FixedUpdate || Engine.phase == Engine.FramePhase.Physics ? Engine.fixedDeltaTime : Engine.deltaTime; }
        }

        public static float unscaledDeltaTime { get { return Engine.unscaledDeltaTime; } }
        public static float time { get { return (float)Engine.timeD; } }
        public static float unscaledTime { get { return (float)Engine.unscaledTimeD; } }
        public static int frameCount { get { return Engine.frameCount; } }

        public static float timeScale
        {
            get { return Engine.timeScale; }
            set
            {
                if (value < 0f) throw new System.ArgumentException("Time.timeScale can't be negative");
                Engine.timeScale = value;
            }
        }

        public static float fixedDeltaTime
        {
            get { return Engine.fixedDeltaTime; }
            set { Engine.fixedDeltaTime = value; }
        }
    }
}
