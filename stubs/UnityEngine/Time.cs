// Stand-in for UnityEngine.Time: the Host advances it by Host.FrameStep each frame (scaled by timeScale for
// game time); DateTime.Now stays real time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaled, _levelLoad;
        internal static float _dt = 1f / 30f, _udt = 1f / 30f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => _dt;
        public static float smoothDeltaTime => _dt;
        public static float unscaledDeltaTime => _udt;
        public static float time => (float)_time;
        public static float unscaledTime => (float)_unscaled;
        public static float realtimeSinceStartup => (float)_unscaled;
        public static float timeSinceLevelLoad => (float)(_time - _levelLoad);
        public static int frameCount => Host.FrameCount;
    }
}
