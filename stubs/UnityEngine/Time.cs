// Stand-in for Unity's Time (engine not rebuilt): game time advanced by the Host one fixed step a frame.
using System.Diagnostics;

namespace UnityEngine {
	public static partial class Time {
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 30f;
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; } = 1f / 30f;
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 1f / 3f;
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; internal set; }
		public static int captureFramerate;

		internal static void BeginFrame(float step) {
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}
		internal static void Reset() {
			time = unscaledTime = timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = Host.FrameDeltaTime;
		}
	}
}
