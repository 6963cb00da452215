// Stand-in for Unity's YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame
// and AsyncOperation (engine not rebuilt): what a coroutine may yield; the Scheduler interprets them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public partial class YieldInstruction {}

	public sealed partial class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float resumeAt;
		internal int stepFrame;
		internal bool done;
	}

	public sealed partial class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction {}

	public partial class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; } = true;
	}
}
