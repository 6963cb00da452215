// Stand-in for NGUI's UITexture (NGUI not to be had here): a widget showing a texture through its material;
// the material is made on first use when there is none.
using UnityEngine;

public class UITexture : UIWidget
{
	protected Shader mShader;

	public Shader shader { get { return mShader; } set { mShader = value; } }

	public override Material material {
		get {
			if (mMat == null) mMat = new Material(mShader);
			return mMat;
		}
		set { mMat = value; }
	}
}
