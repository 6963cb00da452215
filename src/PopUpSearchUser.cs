/*
 * Searches for an opponent by name. OnSubmit trims the typed name and ignores it unless it is
 * longer than 3 characters and not the placeholder. It then rejects names already in a tournament,
 * in a hidden tournament, or equal to the player's own name; each rejection shows a warning and
 * destroys this popup. Otherwise it turns on the loading indicator and calls
 * Server.SearchUserByName. Search results arrive through events subscribed while enabled: success
 * destroys the popup and failure moves it offscreen. While a text input has focus the panel is
 * raised to y 300, and cancelFocus lowers it.
 */
using UnityEngine;

public class PopUpSearchUser : MonoBehaviour {

	public UIInput nameInput;
	
	private UILabel nameLabel;

	private Transform anchor;

	/// <summary>
	/// Holds the placeholder text, captured on the first frame the label is non-empty, so an
	/// unchanged placeholder is never searched.
	/// </summary>
	private string cueName = string.Empty;
	
	void Start () {
		anchor = transform.Find("Anchor").transform;
		nameLabel = nameInput.transform.FindChild("Label").GetComponent<UILabel>();
	}

	void Update () {
		if (cueName == string.Empty && nameLabel.text != string.Empty) {
			cueName = nameLabel.text;
		}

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
		// UIAnchor is off while the panel is raised so it does not pull the panel back to its
		// anchored place.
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
			// x 30000 puts the panel far outside the view.
			vector.x = 30000;
		} else {
			anchor.gameObject.GetComponent<UIAnchor>().enabled = true;
			vector.y = 0;
			vector.x = 0;
		}
		anchor.localPosition = vector;
	}
	
	public void OnNameChange(){
	}
	
	public void OnPasswordChange(){
	}
	
	public void OnSubmit() {
		cancelFocus();
		string name = nameLabel.text.Trim();
		if ((name.Length > 3) && (!name.Equals(cueName))) {
			if (Utils.isInTournament(name)) {
				// The bracket tags are NGUI color markup that tints just the name in the message.
				Utils.showPopUp(null, "Panel", "userAlreadyChallenged", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), "[f3230c]" + name + "[-]\n" + Localization.instance.Get("UserAlreadyChallenged"), false);
				DestroyImmediate(gameObject);
			} else if (Utils.isInHiddenTournament(name)) {
				Utils.showPopUp(null, "Panel", "userAlreadyChallenged", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), "[f3230c]" + name + "[-]\n" + Localization.instance.Get("HiddenUserAlreadyChallenged"), false);
				DestroyImmediate(gameObject);
			} else if (name.ToLower() == User.getName().ToLower()) {
				Utils.showPopUp(null, "Panel", "userAlreadyChallenged", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), "[f3230c]" + name + "[-]\n" + Localization.instance.Get("ChallengedUserIsMe"), false);
				DestroyImmediate(gameObject);
			} else {
				Debug.Log("SEARCHING");
				Utils.setLoading(true);
				Server.SearchUserByName(name);
			}
		}
	}

	public void OnClose(){
		DestroyImmediate(gameObject);
	}
	
	private void OnEnable() {
		Server.searchUserSuccessEvent += onSearchUserSuccess;
		Server.searchUserFailedEvent  += onSearchUserFailed;
	}
	
	private void OnDisable() {
		Server.searchUserSuccessEvent -= onSearchUserSuccess;
		Server.searchUserFailedEvent  -= onSearchUserFailed;
	}
	
	private void onSearchUserSuccess(string result){
		DestroyImmediate(gameObject);
	}
	
	private void onSearchUserFailed(string result){
		hideMe(true);
	}
}
