// Stand-in for Unity's legacy Animation (engine not rebuilt): nothing moves and no script plays a clip, so
// isPlaying stays false.
namespace UnityEngine {
	public partial class Animation : Behaviour {
		public bool isPlaying { get { return false; } }
	}
}
