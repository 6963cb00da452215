/*
 * Downloads an image from a URL into the UITexture on the same object. Start calls Refresh when a
 * URL is set; Refresh gives the widget its own material, shows the fallback resource, and starts
 * LoadImage, which then notifies an optional listener.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UITexture))]
public class WebImageDisplay : MonoBehaviour
{
	private GameObject listener;
	public UITexture uiTexture;
	public string imageUrl = "http://graph.facebook.com/1/picture?width=136&height=136";
	public string fallbackImage = "silhouette";
	private void Start()
	{
		if (imageUrl != string.Empty)
			this.Refresh();
	}
	public void setListener(GameObject newListener)
	{
		this.listener = newListener;
	}
	public void Refresh()
	{
		if (this.uiTexture == null)
		{
			this.uiTexture = base.GetComponent<UITexture>();
			if (this.uiTexture == null)
				return;
		}
		if (this.uiTexture.material == null)
		{
			Shader theShader = this.uiTexture.shader;
			this.uiTexture.material = new Material(theShader);
		}
		else
		{
			this.uiTexture.material = new Material(this.uiTexture.material);
		}
		// Show the fallback at once so the slot is never blank while the download runs; the load
		// later puts its texture on this widget's own material.
		this.uiTexture.material.mainTexture = (Texture2D)Resources.Load(this.fallbackImage);
		base.StartCoroutine(this.LoadImage(this.imageUrl));
	}
	public IEnumerator LoadImage(string imageUrl)
	{
		WWW loader = new WWW(imageUrl);
		yield return loader;
		Texture2D texture;
		// Any download error, or a texture that isBogus flags, falls back to the same resource
		// Refresh showed first.
		if (string.IsNullOrEmpty(loader.error) && !TextureBogusExtensions.isBogus(loader.texture))
		{
			texture = loader.texture;
		}
		else
		{
			texture = (Texture2D)Resources.Load(this.fallbackImage);
		}
		this.uiTexture.material.mainTexture = texture;
		// White leaves the texture's colours untinted.
		this.uiTexture.color = Color.white;
		this.ImageDownloaded();
	}

	private void ImageDownloaded()
	{
		// Nothing is notified unless setListener was called; receivers of the message are
		// optional.
		if (this.listener != null)
			this.listener.BroadcastMessage("ImageDownloaded", SendMessageOptions.DontRequireReceiver);
	}
}
