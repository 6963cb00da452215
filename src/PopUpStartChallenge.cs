/*
 * Collects a message before a challenge starts. OnSubmit hands the trimmed text to the
 * MenuChallengeReady listener given to init and does not close the popup itself. A tutorial
 * overlay is shown only the first time, tracked in PlayerPrefs. While a text input has focus the
 * panel rises to y 300.
 */
using UnityEngine;

public class PopUpStartChallenge : MonoBehaviour {

	public UILabel messageLabel;
	public GameObject Tutorial;

	private Transform anchor;

	private MenuChallengeReady listener;
	
	public void init(MenuChallengeReady challengeReadyListener) {
		listener = challengeReadyListener;
	}

	void Start () {
		anchor = transform.Find("Anchor").transform;

        // The key reads 0 until this first showing writes 1, so later openings hide the tutorial.
        if (PlayerPrefs.GetInt("TutorialNewGameTaunt", 0) < 1)
        {
            NGUITools.SetActive(Tutorial, true);
            PlayerPrefs.SetInt("TutorialNewGameTaunt", 1);
        }
        else
        {
            NGUITools.SetActive(Tutorial, false);
        }
	}
	
	void Update () {
		if (UICamera.inputHasFocus) {
			if (anchor.localPosition.y == 0) {
				moveMeTo(300);
			}
		}
	}
	
	public void cancelFocus(){
		if (anchor.localPosition.y != 0) {
			moveMeTo(0);
		}
	}
	
	private void moveMeTo(float newY) {
		// UIAnchor is disabled while the panel is raised so it cannot pull the panel back;
		// lowering it to 0 turns the anchor on again.
		if (newY == 0) {
			anchor.gameObject.GetComponent<UIAnchor>().enabled = true;
		} else {
			anchor.gameObject.GetComponent<UIAnchor>().enabled = false;
		}
		
		Vector3 vector = anchor.localPosition;
		vector.y = newY;
		anchor.localPosition = vector;
	}
	
	public void hideMe(bool doHide) {
		Vector3 vector = anchor.localPosition;
		if (doHide) {
			anchor.gameObject.GetComponent<UIAnchor>().enabled = false;
			vector.y = 0;
			vector.x = 30000;
		} else {
			anchor.gameObject.GetComponent<UIAnchor>().enabled = true;
			vector.y = 0;
			vector.x = 0;
		}
		anchor.localPosition = vector;
	}

	public void OnSubmit(){
		cancelFocus();
		// The text must be longer than one character and init must have set a listener; otherwise
		// submit does nothing.
		if ((messageLabel.text.Length > 1) && (listener != null)) {
			listener.StartChallenge(messageLabel.text.Trim());
		}
	}
	
	public void OnClose(){
		DestroyImmediate(gameObject);
	}
}
