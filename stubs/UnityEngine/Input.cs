// Stand-in for Unity's Input (engine not rebuilt): no key is ever down, as nothing here presses keys.
namespace UnityEngine {
	public sealed partial class Input {
		public static bool GetKeyDown(KeyCode key) { return false; }
	}
}
