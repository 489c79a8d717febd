// Stand-in for Unity (Time): simulated clock advanced by StandIn.Frame; inside FixedUpdate and physics callbacks
// time/deltaTime report the fixed-step clock, as Unity does.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double fixedTimeD;
        internal static double unscaledTimeD;
        internal static float deltaTimeField;
        internal static bool inFixedStep;
        internal static int frameCount;

        public static float time => (float)(inFixedStep ? fixedTimeD : timeD);

        public static float deltaTime => inFixedStep ? fixedDeltaTime : deltaTimeField;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            timeD = 0;
            fixedTimeD = 0;
            unscaledTimeD = 0;
            deltaTimeField = 0f;
            inFixedStep = false;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
