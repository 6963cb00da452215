// Stand-in for NGUI's UIRoot (NGUI not to be had here): the top of the UI, scaled so that one unit is one
// pixel of a screen activeHeight high (the screen's height when automatic, else manualHeight).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight {
		get {
			if (!automatic) return manualHeight;
			return Mathf.Clamp(Mathf.Max(2, Screen.height), minimumHeight, maximumHeight);
		}
	}

	void Update() {
		float size = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (ls.x != size || ls.y != size || ls.z != size) transform.localScale = new Vector3(size, size, size);
	}
}
