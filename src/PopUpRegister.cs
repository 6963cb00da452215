/*
 * Runs the account creation popup, with focus passing from name to password to email. While a
 * field has focus the panel rises to y 300, and placeholder texts are captured so unchanged fields
 * count as empty. OnSubmit validates the three fields in order and marks only the first failing
 * one in red, with a matching rule text in cueLabel. When all pass it stores them in User and
 * calls Server.Register. Update restores a field's original background once the player focuses it
 * again. Register results arrive through events subscribed while enabled: success destroys the
 * popup and failure moves it offscreen.
 */
using UnityEngine;

public class PopUpRegister : MonoBehaviour {

	public UIInput nameInput;
	public UIInput passInput;
	public UIInput emailInput;
	public UILabel cueLabel;

	private UILabel nameLabel;
	private UISprite nameBgSprite;
	private UILabel passwordLabel;
	private UISprite passwordBGSprite;
	private UILabel emailLabel;
	private UISprite emailBGSprite;
	private Transform anchor;
	
	/// <summary>
	/// The original colors are read in Start so that Update can restore them after OnSubmit paints
	/// a field red.
	/// </summary>
	private Color nameBgColor;
	private Color passwordBGColor;
	private Color emailBGColor;
	private Color cueColor;
	
	private UIInput selectedInput;
	
	private string cueName = string.Empty;
	private string cuePassword = string.Empty;
	
	void Start () {
		anchor = transform.Find("Anchor").transform;
		nameLabel = nameInput.transform.FindChild("Label").GetComponent<UILabel>();
		nameBgSprite = nameInput.transform.FindChild("Background").GetComponent<UISprite>();
		passwordLabel = passInput.transform.FindChild("Label").GetComponent<UILabel>();
		passwordBGSprite = passInput.transform.FindChild("Background").GetComponent<UISprite>();
		emailLabel = emailInput.transform.FindChild("Label").GetComponent<UILabel>();
		emailBGSprite = emailInput.transform.FindChild("Background").GetComponent<UISprite>();
		nameBgColor = nameBgSprite.color;
		cueColor = cueLabel.color;
		passwordBGColor = passwordBGSprite.color;
		emailBGColor = emailBGSprite.color;
	}
	
	void Update () {
		// Moves focus to the queued input by clearing and selecting it, following the chain name,
		// then password, then email.
		if (UICamera.inputHasFocus && selectedInput != null && UICamera.selectedObject != selectedInput.gameObject) {
			selectedInput.text = string.Empty;
			selectedInput.selected = true;
		}
		
		// don't ask me why this happens..
		if (cueName == string.Empty && nameLabel.text != string.Empty) {
			cueName = nameLabel.text;
			cuePassword = passwordLabel.text;
		}
		
		if (UICamera.inputHasFocus) {
			// Only the focused field is checked, and only while its background differs from the
			// saved color, so a red mark clears when the player returns to that field.
			if (nameInput.selected && nameBgSprite.color != nameBgColor) {
				nameBgSprite.color = nameBgColor;
				cueLabel.color = cueColor;
			} else if (passInput.selected && passwordBGSprite.color != passwordBGColor) {
				passwordBGSprite.color = passwordBGColor;
				cueLabel.color = cueColor;
			} else if (emailInput.selected && emailBGSprite.color != emailBGColor) {
				emailBGSprite.color = emailBGColor;
				cueLabel.color = cueColor;
			}
			
			if (anchor.localPosition.y == 0) {
				moveMeTo(300);
			}
		}
	}
	
	public void cancelFocus(){
		selectedInput = null;
		
		if (anchor.localPosition.y != 0) {
			moveMeTo(0);
			// The rule text is reset only when the panel was raised, that is, while a field had
			// focus.
			cueLabel.text = Localization.instance.Get("MenuLoginCreateAccountNameRule");
		}
	}
	
	private void moveMeTo(float newY) {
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

	public void OnNameChange(){
		selectedInput = passInput;
	}

	public void OnPasswordChange(){
		selectedInput = emailInput;
	}

	public void OnEmailChange(){
		selectedInput = null;
	}

	public void OnSubmit() {
		// cancelFocus runs first, so a failing check below overwrites the rule text it may reset.
		cancelFocus();
		// The name needs at least 4 characters and must differ from its placeholder. Checks stop
		// at the first failure, so with a short name and a bad email only the name is marked.
		if (nameLabel.text.Length < 4 || nameLabel.text.Equals(cueName)) {
			//name is too small or empty
			nameLabel.color = Color.white;
			nameBgSprite.color = Color.red;
			cueLabel.color = Color.red;
			cueLabel.text = Localization.instance.Get("MenuLoginCreateAccountNameRule");
		} else if (passwordLabel.text.Length < 1 || passwordLabel.text.Equals(cuePassword)) {
			//password is too small or empty
			passwordLabel.color = Color.white;
			passwordBGSprite.color = Color.red;
			cueLabel.color = Color.red;
			cueLabel.text = Localization.instance.Get("MenuLoginCreateAccountPasswordRule");
		} else if (!Utils.IsValidEmail(emailLabel.text)) {
			//email is invalid
			emailLabel.color = Color.white;
			emailBGSprite.color = Color.red;
			cueLabel.color = Color.red;
			cueLabel.text = Localization.instance.Get("MenuLoginCreateAccountEmailRule");
		} else {
			// All fields passed, so the cue goes back to the name rule before the request is sent.
			cueLabel.text = Localization.instance.Get("MenuLoginCreateAccountNameRule");
			User.setName(nameLabel.text);
			User.setPassword(passwordLabel.text);
			User.setEmail(emailLabel.text);
			Utils.setLoading(true);
			Server.Register();
		}
	}

	public void OnClose(){
		DestroyImmediate(gameObject);
	}

	private void OnEnable() {
		Server.registerSuccessEvent += onRegisterSuccess;
		Server.registerFailedEvent  += onRegisterFailed;
	}
	
	private void OnDisable() {
		Server.registerSuccessEvent -= onRegisterSuccess;
		Server.registerFailedEvent  -= onRegisterFailed;
	}

	private void onRegisterSuccess(string result){
		DestroyImmediate(gameObject);
	}

	/// <summary>
	/// On failure the popup stays alive offscreen and can be brought back with hideMe(false).
	/// </summary>
	private void onRegisterFailed(string result){
		hideMe(true);
	}
}
