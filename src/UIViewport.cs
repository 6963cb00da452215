using UnityEngine;

/// <summary>
/// Simple script that sets the viewport for the camera. Think of it as a magnifying glass that moves with this object.
/// </summary>

[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour {
	
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	
	Camera mCam;
	
	// Use this for initialization
	void Start(){
		mCam = camera;
		
		if( sourceCamera == null ){
			sourceCamera = Camera.main;
		}
	}
	
	// Update is called once per frame
	void LateUpdate(){
		if( topLeft != null && bottomRight != null ){
        	Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
        	Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
         
        	// Screen y grows upward, so the bottom marker gives the rect's y. Example: 1000x800
        	// screen, tl (100,600), br (500,200) gives rect (0.1, 0.25, 0.4, 0.5).
        	var rect = new Rect(tl.x/Screen.width, br.y/Screen.height, (br.x-tl.x)/Screen.width, (tl.y-br.y)/Screen.height);
			// Orthographic size scales with viewport height, e.g. fullSize 1 and height 0.5 give
			// 0.5.
			float realSize = fullSize*rect.height;
			
			if( rect != mCam.rect ){
				mCam.rect = rect;
			}			
			if( mCam.orthographicSize != realSize ){
				mCam.orthographicSize = realSize;
			}
		}
	}
}
