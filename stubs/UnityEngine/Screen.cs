// Stand-in for Unity's Screen (engine not rebuilt): a fixed-size screen the Host sets (default 640x960).
namespace UnityEngine {
	public sealed partial class Screen {
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 960;
		public static float dpi = 160f;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
		public static int sleepTimeout = -2;
		public static bool fullScreen = true;
		public static bool showCursor = true;
		public static bool lockCursor;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Reset() { width = 640; height = 960; dpi = 160f; orientation = ScreenOrientation.Portrait; }
	}

	public partial struct Resolution { public int width, height, refreshRate; }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public sealed partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
