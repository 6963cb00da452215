// Stand-in for NGUI's UIButtonColor, UIButton and UIButtonMessage (NGUI not to be had here): press/hover
// tint the tween target through TweenColor; UIButtonMessage sends its functionName to its target (or its own
// object) with its own gameObject as argument when its trigger happens.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public float duration = 0.2f;

	protected Color mColor = Color.white;
	protected bool mStarted = false;
	protected bool mHighlighted = false;

	/// <summary>The target's colour when not pressed or hovered (read from the target widget at start).</summary>
	public Color defaultColor { get { Start(); return mColor; } set { Start(); mColor = value; } }

	protected void Start() { if (!mStarted) { Init(); mStarted = true; } }

	protected void Init() {
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mColor = w.color;
	}

	protected virtual void OnEnable() { if (mStarted && mHighlighted) OnHover(false); }

	void OnDisable() {
		if (tweenTarget == null) return;
		TweenColor tc = tweenTarget.GetComponent<TweenColor>();
		if (tc != null) { tc.color = mColor; tc.enabled = false; }
	}

	public virtual void OnHover(bool isOver) {
		if (!enabled) return;
		Start();
		if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
		mHighlighted = isOver;
	}

	public virtual void OnPress(bool isPressed) {
		if (!enabled) return;
		Start();
		if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : mColor);
	}
}

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	/// <summary>The collider's enabled state (no collider counts as enabled here).</summary>
	public bool isEnabled {
		get { Collider col = collider; return col == null || col.enabled; }
		set { Collider col = collider; if (col == null) return; if (col.enabled != value) { col.enabled = value; UpdateColor(value, false); } }
	}

	protected override void OnEnable() { if (isEnabled) base.OnEnable(); else UpdateColor(false, true); }
	public override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }
	public override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

	/// <summary>Tints the target with the default colour (enabled) or disabledColor; immediate sets it at once.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate) {
		Start();
		if (tweenTarget == null) return;
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate) { tc.color = c; tc.enabled = false; }
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnHover(bool isOver) {
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}
	void OnPress(bool isPressed) {
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}
	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send() {
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (includeChildren) {
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		} else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
