// Stand-in for NGUI's UIDraggablePanel (NGUI not to be had here): a scroll view over a clipped UIPanel. Its
// content is the widgets below it; dragging (Press/Drag, as UIDragPanelContents would call) moves the panel
// and its clip range the other way, releasing springs it back inside and calls onDragFinished.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = new Vector3(0f, 1f, 0f);
	public Vector2 relativePositionOnReset = Vector2.zero;
	public bool repositionClipping = false;
	public OnDragFinished onDragFinished;


	UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Bounds of the content in the panel's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	void LateUpdate() {
		if (repositionClipping) { repositionClipping = false; SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true); }
	}

	public void UpdateScrollbars(bool recalculateBounds) { }

	void DisableSpring() { SpringPanel sp = GetComponent<SpringPanel>(); if (sp != null) sp.enabled = false; }

	/// <summary>Scrolls so that the view shows the content at x, y (0..1; 0, 0 is the top left).</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars) {
		UIPanel p = panel;
		if (p == null) return;
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 cr = p.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (p.clipping == UIDrawCall.Clipping.SoftClip) {
			left -= p.clipSoftness.x; right += p.clipSoftness.x;
			bottom -= p.clipSoftness.y; top += p.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x), oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars) {
			Vector3 pos = transform.localPosition;
			if (scale.x != 0f) pos.x += cr.x - ox;
			if (scale.y != 0f) pos.y += cr.y - oy;
			transform.localPosition = pos;
		}
		if (scale.x != 0f) cr.x = ox;
		if (scale.y != 0f) cr.y = oy;
		p.clipRange = cr;
	}

	/// <summary>Back to the top (relativePositionOnReset).</summary>
	public void ResetPosition() {
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	public void MoveRelative(Vector3 relative) {
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) { Vector4 cr = p.clipRange; cr.x -= relative.x; cr.y -= relative.y; p.clipRange = cr; }
		UpdateScrollbars(false);
	}

	public void MoveAbsolute(Vector3 absolute) { MoveRelative(Vector3.Scale(absolute, scale)); }

	/// <summary>Springs (or moves at once) the content back inside the view; true when it was outside.</summary>
	public bool RestrictWithinBounds(bool instant) {
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
		if (scale.x == 0f) constraint.x = 0f;
		if (scale.y == 0f) constraint.y = 0f;
		if (constraint.magnitude > 0.001f) {
			if (!instant && dragEffect == DragEffect.MomentumAndSpring) SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
			else MoveRelative(constraint);
			return true;
		}
		return false;
	}

	public void Press(bool pressed) {
		if (pressed) { DisableSpring(); return; }
		UIPanel p = panel;
		if (restrictWithinPanel && p != null && p.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(dragEffect == DragEffect.None);
		if (onDragFinished != null) onDragFinished();
	}

	public void Drag(Vector2 delta) { MoveAbsolute(new Vector3(delta.x, delta.y, 0f)); }
}
