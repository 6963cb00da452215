// Stand-in for NGUI's NGUITools (NGUI not to be had here): the helpers the scripts call to add, show, hide
// and destroy objects, pick random numbers and find components and cameras.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Random integer from min to max, both included.</summary>
	public static int RandomRange(int min, int max) {
		if (min == max) return min;
		return Random.Range(min, max + 1);
	}

	/// <summary>A copy of prefab placed under parent, keeping the prefab's local position, rotation and
	/// scale, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null) {
			Transform t = go.transform;
			Vector3 pos = t.localPosition, scale = t.localScale;
			Quaternion rot = t.localRotation;
			t.parent = parent.transform;
			t.localPosition = pos;
			t.localRotation = rot;
			t.localScale = scale;
			go.layer = parent.layer;
		}
		return go;
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	/// <summary>Shows or hides a whole branch: showing also shows the children when none of them is active
	/// (as NGUI does for branches hidden the Unity 3 way).</summary>
	public static void SetActive(GameObject go, bool state) {
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t) {
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i) if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
	}

	public static void DestroyImmediate(Object obj) {
		if (obj != null) Object.DestroyImmediate(obj);
	}

	public static T FindInParents<T>(GameObject go) where T : Component {
		if (go == null) return null;
		T comp = go.GetComponent<T>();
		for (Transform t = go.transform.parent; comp == null && t != null; t = t.parent) comp = t.gameObject.GetComponent<T>();
		return comp;
	}

	/// <summary>The first active camera that draws the layer.</summary>
	public static Camera FindCameraForLayer(int layer) {
		int mask = 1 << layer;
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera))) {
			Camera cam = o as Camera;
			if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}
}
