// Stand-in for NGUI's NGUIMath (NGUI not to be had here): widget bounds, spring interpolation and rectangle
// constraining used by the layout and scrolling stand-ins.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds of the active widgets below trans, in trans's own space (each widget spans its
	/// relativeSize around its pivot, scaled by its transform, as in NGUI 2).</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, trans); }

	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child) {
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Vector3 vMin = Vector3.zero, vMax = Vector3.zero;
		foreach (UIWidget w in widgets) {
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;
			Vector3[] corners = { new Vector3(x - size.x, y - size.y, 0f), new Vector3(x - size.x, y + size.y, 0f), new Vector3(x + size.x, y + size.y, 0f), new Vector3(x + size.x, y - size.y, 0f) };
			foreach (Vector3 c in corners) {
				Vector3 v = ToAncestor(w.transform, root, c);
				if (!any) { vMin = v; vMax = v; any = true; }
				else { vMin = Vector3.Min(vMin, v); vMax = Vector3.Max(vMax, v); }
			}
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	/// <summary>A point in t's local space taken up to ancestor's local space (to world space when ancestor is not above t).</summary>
	static Vector3 ToAncestor(Transform t, Transform ancestor, Vector3 p) {
		for (Transform c = t; c != null && c != ancestor; c = c.parent)
			p = c.localPosition + c.localRotation * Vector3.Scale(c.localScale, p);
		return p;
	}

	public static float SpringLerp(float strength, float deltaTime) {
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		deltaTime = 0.001f * strength;
		float cumulative = 0f;
		for (int i = 0; i < ms; ++i) cumulative = Mathf.Lerp(cumulative, 1f, deltaTime);
		return cumulative;
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) {
		return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
	}

	/// <summary>The offset that brings the rectangle inside the area (or the area inside a bigger rectangle).</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea) {
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x, contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
		if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
		if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}
}
