// Stand-in for Unity's Time (engine not rebuilt): game time advanced by the Host one fixed step a frame.
namespace UnityEngine {
	public static partial class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 1f / 30f;
		public static float timeSinceLevelLoad { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }

		internal static void BeginFrame(float step) {
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}
		internal static void Reset() {
			time = timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
			deltaTime = Host.FrameDeltaTime;
		}
	}
}
