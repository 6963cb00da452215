/*
 * Every frame, sets the UI root's manual height to targetHeight in landscape, and scales it by
 * height over width otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootAdjustment : MonoBehaviour 
{
	private UIRoot mRoot;
	
	public int targetHeight = 720;
	
	void Awake() {
		mRoot = GetComponent<UIRoot>();
		// Runs once in Awake, so the height is already set before the first frame.
		Update();
	}
	
	void Update () {
		
		if(Screen.width > Screen.height) {
			mRoot.manualHeight = targetHeight;
		}else{
			// A 720 target on a 1080×1920 screen gives round(720 × 1920 / 1080) = 1280. A square
			// screen also takes this branch, giving 720.
			mRoot.manualHeight = Mathf.RoundToInt(targetHeight * ( (float)Screen.height / (float)Screen.width));
		}
	}
}
