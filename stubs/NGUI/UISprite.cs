// Stand-in for NGUI's UISprite, UISlicedSprite and UIFilledSprite (NGUI not to be had here): a sprite widget
// naming its sprite; no atlas, so border is a plain value and MakePixelPerfect keeps the size.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	protected string mSpriteName = "";
	protected Type mType = Type.Simple;
	protected float mFillAmount = 1f;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
	public virtual Type type { get { return mType; } set { mType = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}

public class UIFilledSprite : UISprite
{
	public override Type type { get { return Type.Filled; } }
}
