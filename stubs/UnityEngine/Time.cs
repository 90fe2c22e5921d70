// Stand-in for Unity's API: Time, advanced by the host's frame loop. Not the engine; lets the game's scripts run.
namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledTime, scaledDelta, fixedNow, unscaledNow, unscaledDelta;
        internal static bool inFixedStep;
        internal static int frames, rendered;
        static float scale = 1;

        public static float time { get { return inFixedStep ? fixedNow : scaledTime; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
        public static float fixedTime { get { return fixedNow; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledTime { get { return unscaledNow; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
        public static int frameCount { get { return frames; } }
        public static int renderedFrameCount { get { return rendered; } }

        internal static void Reset()
        {
            scaledTime = scaledDelta = fixedNow = unscaledNow = unscaledDelta = 0;
            inFixedStep = false;
            frames = rendered = 0;
            scale = 1;
            fixedDeltaTime = 0.02f;
        }
    }
}
