using UnityEngine;

/// <summary>
/// Gives its button hover and pressed colours from its default colour, 30/256 lighter in green,
/// as the screens' option buttons have. AutoColorizeButton calls Refresh after setting the default.
/// </summary>
public class ButtonColorAutomator : MonoBehaviour {

	public float greenLift = 30f / 256f;

	void Start() {
		Refresh();
	}

	public void Refresh() {
		UIButtonColor buttonColor = GetComponent<UIButtonColor>();
		Color selectColor = buttonColor.defaultColor;
		selectColor.g += greenLift;
		buttonColor.hover = selectColor;
		buttonColor.pressed = selectColor;
	}
}
