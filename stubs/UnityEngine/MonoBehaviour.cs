// Stand-in for Unity's MonoBehaviour (engine not rebuilt): coroutines and Invoke. The lifecycle
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) is driven by Runtime and the Host.
using System.Collections;

namespace UnityEngine {
	public partial class MonoBehaviour : Behaviour {
		internal bool awoken, started, live;

		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var m = Messages.FindMethod(GetType(), methodName, value, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started! (" + name + ")"); return null; }
			object r = Messages.Call(this, m, value);
			return r is IEnumerator e ? Scheduler.Start(this, e) : null;
		}

		public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time, -1f); }
	}
}
