// Stand-in for NGUI's UIInput (NGUI not to be had here): a text field whose text shows on its label (the
// label's first text is the placeholder, shown while the field is empty). Typing arrives as OnInput(string)
// ('\b' erases, '\n' submits: functionName is sent to eventReceiver, or this object, with the text).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate void OnSubmitDelegate(string inputString);


	public UILabel label;
	public int maxChars = 0;
	public bool isPassword = false;
	public bool useLabelTextAtStart = false;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmitDelegate onSubmit;

	private string mText = "";
	private string mDefaultText = "";
	private bool mDoInit = true;

	void Awake() { Init(); }
	void Start() { Init(); }

	void Init() {
		if (!mDoInit) return;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label == null) return;
		mDoInit = false;
		if (useLabelTextAtStart) mText = label.text;
		mDefaultText = label.text;
		UpdateLabel();
	}

	public string defaultText { get { Init(); return mDefaultText; } set { Init(); mDefaultText = value; UpdateLabel(); } }

	public string text {
		get { Init(); return mText; }
		set { Init(); mText = value ?? ""; UpdateLabel(); }
	}

	public bool selected {
		get { return UICamera.selectedObject == gameObject; }
		set {
			if (!value) { if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null; }
			else UICamera.selectedObject = gameObject;
		}
	}

	void UpdateLabel() {
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mText) && !selected ? mDefaultText : mText;
	}

	void OnSelect(bool isSelected) { Init(); UpdateLabel(); }

	void OnInput(string input) {
		if (!enabled || !selected) return;
		Init();
		foreach (char c in input) {
			if (c == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); }
			else if (c == '\r' || c == '\n') { UpdateLabel(); Submit(); return; }
			else if (c >= ' ' && (maxChars <= 0 || mText.Length < maxChars)) mText += c;
		}
		UpdateLabel();
	}

	void Submit() {
		if (onSubmit != null) onSubmit(mText);
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		selected = false;
	}
}
