// Stand-in for NGUI's UIAnchor (NGUI not to be had here): while enabled, places its object at a side of the
// container (a widget, a clipped panel, or the screen in UI units centred on the origin) plus relativeOffset
// times the container's size, in the parent's space; z is kept.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public UIWidget widgetContainer;
	public UIPanel panelContainer;
	public Side side = Side.Center;
	public bool runOnlyOnce = false;
	public Vector2 relativeOffset = Vector2.zero;

	void Update() {
		Rect rect;
		if (panelContainer != null && panelContainer.clipping != UIDrawCall.Clipping.None) {
			Vector4 c = panelContainer.clipRange;
			rect = new Rect(c.x - c.z * 0.5f, c.y - c.w * 0.5f, c.z, c.w);
		} else if (widgetContainer != null) {
			Transform t = widgetContainer.cachedTransform;
			Vector3 ls = t.localScale, lp = t.localPosition;
			Vector2 size = widgetContainer.relativeSize, offset = widgetContainer.pivotOffset;
			float w = size.x * ls.x, h = size.y * ls.y;
			rect = new Rect(lp.x + offset.x * w, lp.y + (offset.y - 1f) * h, w, h);
		} else {
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
			float h = root != null ? root.activeHeight : Screen.height;
			float w = Screen.height > 0 ? h * Screen.width / Screen.height : h;
			rect = new Rect(-w * 0.5f, -h * 0.5f, w, h);
		}
		float cx = rect.x + rect.width * 0.5f, cy = rect.y + rect.height * 0.5f;
		Vector3 v = new Vector3(cx, cy, transform.localPosition.z);
		if (side == Side.Left || side == Side.TopLeft || side == Side.BottomLeft) v.x = rect.xMin;
		else if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) v.x = rect.xMax;
		if (side == Side.Top || side == Side.TopLeft || side == Side.TopRight) v.y = rect.yMax;
		else if (side == Side.Bottom || side == Side.BottomLeft || side == Side.BottomRight) v.y = rect.yMin;
		v.x += relativeOffset.x * rect.width;
		v.y += relativeOffset.y * rect.height;
		if (transform.localPosition != v) transform.localPosition = v;
		if (runOnlyOnce) enabled = false;
	}
}
