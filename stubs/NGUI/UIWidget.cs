// Stand-in for NGUI's UIWidget (NGUI not to be had here): the base of the visible UI elements, holding
// colour, pivot and material. Sizes are the transform's localScale, as in NGUI 2; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected Material mMat;
	protected Vector4 mBorder = Vector4.zero;

	public Transform cachedTransform { get { return transform; } }

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }
	public virtual Vector4 border { get { return mBorder; } set { mBorder = value; } }

	/// <summary>Size in the widget's own units (the transform's scale gives the real size): 1x1 for most widgets.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Offset of the pivot as NGUI 2 computes it: x 0 / -0.5 / -1 from left to right, y 0 / 0.5 / 1 from top to bottom.</summary>
	public Vector2 pivotOffset {
		get {
			Vector2 v = Vector2.zero;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	/// <summary>No atlases here, so the widget keeps the size it has.</summary>
	public virtual void MakePixelPerfect() { }
}
