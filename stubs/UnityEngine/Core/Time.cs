// Stand-in for UnityEngine's Time: frames of a fixed 1/60 s, scaled by timeScale (headless; see README).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.inFixed ? Engine.fixedDeltaTime : Engine.FrameTime * Engine.timeScale; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        /// <summary>
        /// Unity smooths this value over recent frames; here it is just deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.time); } }
        public static float fixedTime { get { return (float)Engine.fixedTime; } }
        public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
        /// <summary>
        /// Unity gives wall-clock time here; this stub gives the simulated unscaled clock, so the
        /// value does not move within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.time - Engine.levelLoadTime); } }
        public static int frameCount { get { return Engine.frameCount; } }

        public static float timeScale {
            get { return Engine.timeScale; }
            set {
                if (value < 0f) Debug.LogError("Time.timeScale can't be negative");
                else Engine.timeScale = value;
            }
        }

        public static float fixedDeltaTime {
            get { return Engine.fixedDeltaTime; }
            set { if (value > 0f) Engine.fixedDeltaTime = value; }
        }
    }
}
