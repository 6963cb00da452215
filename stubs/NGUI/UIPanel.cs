// Stand-in for NGUI's UIPanel and UIDrawCall (NGUI not to be had here): a panel keeps its clipping kind,
// clip range (centre x, y and size z, w, in the panel's space) and softness; nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
	private UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	private Vector4 mClipRange = Vector4.zero;
	private Vector2 mClipSoftness = new Vector2(40f, 40f);

	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	/// <summary>The offset that brings the rectangle min..max inside the clip range (minus softness).</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max) {
		float offsetX = mClipRange.z * 0.5f, offsetY = mClipRange.w * 0.5f;
		Vector2 minArea = new Vector2(mClipRange.x - offsetX, mClipRange.y - offsetY);
		Vector2 maxArea = new Vector2(mClipRange.x + offsetX, mClipRange.y + offsetY);
		if (mClipping == UIDrawCall.Clipping.SoftClip) {
			minArea.x += mClipSoftness.x; minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x; maxArea.y -= mClipSoftness.y;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}
}
