using UnityEngine;

/// <summary>
/// Tells a downloaded texture that holds no image: none at all, or the tiny placeholder the engine
/// gives when the data was not an image (Unity's 8x8 question mark).
/// </summary>
public static class TextureBogusExtensions {

	public static bool isBogus(this Texture2D texture) {
		return texture == null || (texture.width <= 8 && texture.height <= 8);
	}
}
