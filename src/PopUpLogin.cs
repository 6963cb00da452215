/*
 * Runs the login popup. Update raises the panel while a text input has focus and moves focus on to
 * the queued field. OnSubmit checks the typed name and password against the captured placeholder
 * texts, then stores them in User and calls Server.Login. Login results arrive through events
 * subscribed in OnEnable: success destroys the popup and failure moves it offscreen with hideMe.
 * The forgot-password path subscribes to the reset events for a single request, and each handler
 * removes both.
 */
using UnityEngine;

public class PopUpLogin : MonoBehaviour {

	public UIInput nameInput;
	public UIInput passInput;

	private UILabel nameLabel;
	private UILabel passwordLabel;

	private Transform anchor;
	/// <summary>
	/// Holds the field that should get focus next. OnNameChange sets it to the password input and
	/// OnPasswordChange clears it.
	/// </summary>
	private UIInput selectedInput;

	/// <summary>
	/// Holds the placeholder texts, captured on the first frame the name label is non-empty, so
	/// unchanged placeholders count as no input.
	/// </summary>
	private string cueName = string.Empty;
	private string cuePassword = string.Empty;
	
	void Start () {
		anchor = transform.Find("Anchor").transform;
		nameLabel = nameInput.transform.FindChild("Label").GetComponent<UILabel>();
		passwordLabel = passInput.transform.FindChild("Label").GetComponent<UILabel>();
	}

	void Update () {
		// While another object holds focus, the queued input is cleared and selected, which
		// carries the cursor from name to password.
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
			// The panel is raised to y 300 only from its resting position at 0, so this happens
			// once per focus.
			if (anchor.localPosition.y == 0) {
				moveMeTo(300);
			}
		}
	}
	
	public void cancelFocus(){
		selectedInput = null;
		if (anchor.localPosition.y != 0) {
			moveMeTo(0);
		}
	}
	
	private void moveMeTo(float newY) {
		// UIAnchor is turned off while the panel is raised so it does not pull the panel back, and
		// is turned on again at 0.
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
			// x 30000 places the panel far outside the view without destroying it.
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
		selectedInput = null;
	}

	public void OnSubmit() {
		cancelFocus();
		//check for invalid parameters
		if ((nameLabel.text.Length > 3) && (!nameLabel.text.Equals(cueName)) && (passwordLabel.text.Length > 0) && (!passwordLabel.text.Equals(cuePassword))) {
			Debug.Log("LOGGING IN");
			User.setEmail(nameLabel.text);
			User.setPassword(passwordLabel.text);
			Utils.setLoading(true);
			Server.Login();
		}
	}

	public void OnForgotPassword(){
		Server.resetPasswordSuccess += ResetPasswordSuccess;
		Server.resetPasswordFailed += ResetPasswordFailed;
		Utils.setLoading(true);
		// The name field is sent lowercased and trimmed as the reset address.
		Server.ResetPassword(nameLabel.text.ToLower().Trim());
	}

	public void ResetPasswordSuccess(string result)
	{
		Server.resetPasswordSuccess -= ResetPasswordSuccess;
		Server.resetPasswordFailed -= ResetPasswordFailed;
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "resetPassSuccess", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("PopUpLoginForgotPassSuccess"), false);
	}

	public void ResetPasswordFailed(string errors)
	{
		Server.resetPasswordSuccess -= ResetPasswordSuccess;
		Server.resetPasswordFailed -= ResetPasswordFailed;
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "resetPassFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
	}

	public void onYes(string token){
		// Only the reset success confirmation closes the popup.
		if (token.Equals("resetPassSuccess") || token.Equals("resetPassSuccess")){
			OnClose();
		}
	}

	public void OnClose(){
		DestroyImmediate(gameObject);
	}
	
	private void OnEnable() {
		Server.loginSuccessEvent += onLoginSuccess;
		Server.loginFailedEvent  += onLoginFailed;
	}
	
	private void OnDisable() {
		Server.loginSuccessEvent -= onLoginSuccess;
		Server.loginFailedEvent  -= onLoginFailed;
	}
	
	private void onLoginSuccess(string result){
		DestroyImmediate(gameObject);
	}
	
	private void onLoginFailed(string result){
		hideMe(true);
	}
}
