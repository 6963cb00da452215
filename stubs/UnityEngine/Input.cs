// Stand-in for Unity's Input (engine not rebuilt): keys pressed through Host.PressKey are down for one frame;
// no touches; the mouse stays where the Host leaves it.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed partial class Input {
		static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;
		public static bool simulateMouseWithTouches;
		public static bool imeIsSelected;
		public static string compositionString = "";
		public static Vector2 compositionCursorPos;
		public static IMECompositionMode imeCompositionMode;
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool touchSupported { get { return true; } }
		public static bool mousePresent { get { return false; } }
		public static Vector3 acceleration { get { return new Vector3(0, -1, 0); } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
		public static string inputString { get { return ""; } }
		public static bool anyKey { get { return down.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static Touch GetTouch(int index) { throw new System.IndexOutOfRangeException("no touches in the stand-in"); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return System.Enum.TryParse(name, true, out KeyCode k) && down.Contains(k); }
		public static bool GetKey(string name) { return GetKeyDown(name); }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static void ResetInputAxes() { down.Clear(); }

		internal static void Press(KeyCode key) { lock (pending) pending.Add(key); }
		internal static void BeginFrame() { lock (pending) { down.Clear(); down.UnionWith(pending); pending.Clear(); } }
		internal static void EndFrame() { down.Clear(); }
		internal static void Reset() { lock (pending) pending.Clear(); down.Clear(); mousePosition = Vector3.zero; }
	}

	public enum IMECompositionMode { Auto, On, Off }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public partial struct Touch {
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}
}
