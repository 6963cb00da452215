// Stand-in for NGUI's UICamera (NGUI not to be had here): the static input state the scripts read. No
// raycasting; the host delivers taps as messages (OnPress/OnClick/...) and sets selectedObject itself.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static GameObject mSel;

	/// <summary>The selected object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject {
		get { return mSel; }
		set {
			if (mSel == value) return;
			GameObject old = mSel;
			mSel = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (mSel != null) Notify(mSel, "OnSelect", true);
		}
	}

	/// <summary>True while the selected object is a text input.</summary>
	public static bool inputHasFocus { get { return mSel != null && mSel.GetComponent<UIInput>() != null; } }

	public static void Notify(GameObject go, string funcName, object obj) {
		if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
