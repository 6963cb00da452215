// Stand-in for Unity's Screen (engine not rebuilt): a fixed-size screen the Host sets (default 640x960).
namespace UnityEngine {
	public sealed partial class Screen {
		public static int width { get; internal set; } = 640;
		public static int height { get; internal set; } = 960;
		internal static void Reset() { width = 640; height = 960; }
	}
}
