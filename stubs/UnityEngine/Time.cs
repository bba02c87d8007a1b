// Stands in for the Unity engine: Time (fixed 1/60 s frames driven by Engine.Frame).
namespace UnityEngine
{
    public static class Time
    {
        public const float frameLength = 1f / 60f;

        internal static double timeD;

        public static float deltaTime { get { return frameLength; } }
        public static float smoothDeltaTime { get { return frameLength; } }
        public static float time { get { return (float)timeD; } }
        public static int frameCount { get; internal set; }
    }
}
