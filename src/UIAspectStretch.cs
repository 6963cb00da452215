using UnityEngine;

/// <summary>
/// This script makes it possible to have a uniformly stretched sprite or texture. Although image will be distorted in other way.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Belravel/Aspect Stretch")]
public class UIAspectStretch : MonoBehaviour
{
	/// <summary>
	/// Style to use.
	/// </summary>

	public enum Style
	{
		None,
		BasedOnWidth,
		BasedOnHeight,
		BasedOnLongest,
		BasedOnShortest,
	}

	/// <summary>
	/// Camera to use for anchor point calculations.
	/// </summary>

	public Camera uiCamera;

	/// <summary>
	/// Widget that will serve as a container.
	/// If left empty, the panel's entire viewable area (based on the clipping region) will be used instead.
	/// </summary>

	public UIWidget widgetContainer;

	/// <summary>
	/// Panel that will serve as a container.
	/// </summary>

	public UIPanel panelContainer;

	/// <summary>
	/// How to stretch the content.
	/// </summary>

	public Style style = Style.None;

	/// <summary>
	/// The relative size to stretch the content.
	/// </summary>

	public Vector2 relativeSize = Vector2.one;

	// private variables.
	private Transform mTrans;
	private UIRoot mRoot;
	private Animation mAnim;
	private Vector2 mOriginalWidgetSize = Vector2.one;

	void Awake ()
	{
		// An attached animation takes priority; Update does not scale while it plays.
		mAnim = animation;
	}
	
	/// <summary>
	/// Obtain the nevessary components.
	/// </summary>

	void Start ()
	{
		if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	}
	
	/// <summary>
	/// Update the content
	/// </summary>

	void Update ()
	{
		// If we have a tween, don't proceed.
		if (mAnim != null && mAnim.isPlaying)
			return;

		// If we have style set to stretch.
		if (style != Style.None)
		{
			// We first need a texture
			UIWidget child = GetComponentInChildren<UIWidget>();

			// And cache says, that we have widget
			if (child)
			{
				// Get our transform
				if (mTrans == null) mTrans = transform;

				// Make the sprite potentially pixel-perfect
				if (mOriginalWidgetSize == Vector2.one)
				{
					child.MakePixelPerfect();
					mOriginalWidgetSize = child.cachedTransform.localScale;
				}

				// Calculate the part to stretch
				Rect rect = new Rect();

				// If we have a panel
				if (panelContainer != null)
				{
					// Whole screen area
					if (panelContainer.clipping == UIDrawCall.Clipping.None)
					{
						// With no clipping the whole screen, centred on the origin, is the area.
						rect.xMin = -Screen.width  * 0.5f;
						rect.yMin = -Screen.height * 0.5f;
						rect.xMax = -rect.xMin;
						rect.yMax = -rect.yMin;
					}
					else
					{
						// Save all advices
						Vector4 clip = panelContainer.clipRange;

						// And write it to rectangle
						rect.x = clip.x - clip.z * 0.5f;
						rect.y = clip.y - clip.w * 0.5f;
						rect.width  = clip.z;
						rect.height = clip.w;
					}
				}
				else if (widgetContainer != null)
				{
					// Get container transform
					Transform containerTransform = widgetContainer.cachedTransform;

					// Size, position scale
					Vector3 pos   = containerTransform.localPosition;
					Vector3 scale = containerTransform.localScale;
					Vector3 size  = widgetContainer.relativeSize;
					Vector3 pivo  = widgetContainer.pivotOffset;

					// Move to left bottom corner instead of center
					pivo.y -= 1f;

					// Pivot point might not have correct coordinates
					pivo.x *= widgetContainer.relativeSize.x * scale.x;
					pivo.y *= widgetContainer.relativeSize.y * scale.y;

					// Write all values to rect
					rect.x      = pos.x + pivo.x;
					rect.y      = pos.y + pivo.y;
					rect.width  = size.x * scale.x;
					rect.height = size.y * scale.y;
				}
				else if (uiCamera != null)
					rect = uiCamera.pixelRect; else return;

				// Basic values
				float width    = rect.width;
				float height   = rect.height;

				// Need to consider the root
				if (mRoot != null && !mRoot.automatic && height > 1f)
				{
					// Calculate the multiplier
					float multi = mRoot.manualHeight / height;
					width *= multi;
					height *= multi;
				}

				// Default scale values (no changes)
				Vector3 ls = mTrans.localScale;

				// Our new style will be based on container properties
				Style newStyle = style;
				// Longest and Shortest become Width or Height for this frame only, so the choice
				// follows rotation.
				if (newStyle == Style.BasedOnLongest)
					newStyle = (width > height) ? Style.BasedOnWidth : Style.BasedOnHeight;
				else if (newStyle == Style.BasedOnShortest)
					newStyle = (width < height) ? Style.BasedOnWidth : Style.BasedOnHeight;
				
				// Set the property accordingly
				if (newStyle == Style.BasedOnWidth)
				{
					// The other axis keeps the original aspect ratio of the child widget.
					ls.x = relativeSize.x * width;
					ls.y = ls.x * (mOriginalWidgetSize.y / mOriginalWidgetSize.x);
				}
				else if (newStyle == Style.BasedOnHeight)
				{
					ls.y = relativeSize.y * height;
					ls.x = ls.y * (mOriginalWidgetSize.x / mOriginalWidgetSize.y);
				}

				// Apply the changes
				if (mTrans.localScale != ls) mTrans.localScale = ls;
			}
		}
	}
}
