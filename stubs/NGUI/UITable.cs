// Stand-in for NGUI's UITable (NGUI not to be had here): lays its children out in a table whose cells fit
// each child's widget bounds (columns a row, 0: one column; padding around each), sorted by name when sorted
// is set, then calls onReposition; on Start, on Reposition, and on the next LateUpdate after repositionNow.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;

	private bool mStarted = false;

	public List<Transform> children {
		get {
			List<Transform> list = new List<Transform>();
			Transform myTrans = transform;
			for (int i = 0; i < myTrans.childCount; ++i) {
				Transform t = myTrans.GetChild(i);
				if (t != null && t.gameObject != null && (!hideInactive || NGUITools.GetActive(t.gameObject))) list.Add(t);
			}
			if (sorted) list.Sort((a, b) => string.Compare(a.name, b.name));
			return list;
		}
	}

	void Start() { mStarted = true; Reposition(); }

	void LateUpdate() { if (repositionNow) { repositionNow = false; Reposition(); } }

	public void Reposition() {
		if (!mStarted) { repositionNow = true; return; }
		List<Transform> ch = children;
		if (ch.Count > 0) RepositionVariableSize(ch);
		// With keepWithinPanel this only refreshes the scrollbars of a UIDraggablePanel found
		// above. NGUI's UITable also pulls the content back within bounds, which this stub skips:
		// RestrictWithinBounds, or the UIPanel's ConstrainTargetToBounds when there is no
		// draggable panel.
		if (keepWithinPanel) { UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject); if (drag != null) drag.UpdateScrollbars(true); }
		if (onReposition != null) onReposition();
	}

	void RepositionVariableSize(List<Transform> ch) {
		float xOffset = 0f, yOffset = 0f;
		int cols = columns > 0 ? ch.Count / columns + 1 : 1;
		int rows = columns > 0 ? columns : ch.Count;
		Bounds[,] bounds = new Bounds[cols, rows];
		Bounds[] boundsRows = new Bounds[rows];
		Bounds[] boundsCols = new Bounds[cols];
		int x = 0, y = 0;
		foreach (Transform t in ch) {
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[y, x] = b;
			boundsRows[x].Encapsulate(b);
			boundsCols[y].Encapsulate(b);
			if (++x >= columns && columns > 0) { x = 0; ++y; }
		}
		x = 0; y = 0;
		foreach (Transform t in ch) {
			Bounds b = bounds[y, x], br = boundsRows[x], bc = boundsCols[y];
			Vector3 pos = t.localPosition;
			pos.x = xOffset + b.extents.x - b.center.x + b.min.x - br.min.x + padding.x;
			if (direction == Direction.Down) pos.y = -yOffset - b.extents.y - b.center.y;
			else pos.y = yOffset + b.extents.y - b.center.y;
			pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			xOffset += br.max.x - br.min.x + padding.x * 2f;
			t.localPosition = pos;
			if (++x >= columns && columns > 0) { x = 0; ++y; xOffset = 0f; yOffset += bc.size.y + padding.y * 2f; }
		}
	}
}
