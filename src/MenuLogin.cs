/*
 * Runs the login menu: it starts a Facebook login, opens the login and registration pop-ups,
 * reacts to Facebook and server events, and picks the scene to load after a login. Handlers are
 * hooked to the static Facebook and Server events in OnEnable and unhooked in OnDisable. When a
 * Facebook session opens, its token is stored and Server.Login is called. A successful login then
 * either shows the coin pop-up or goes straight to the next scene. Each pop-up reports back
 * through onYes with the token it was shown with, and that token picks the follow-up step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Prime31;

public class MenuLogin : MonoBehaviour {
	
	public FlipOnY AccountFlipper;
	
	private string userStatus = string.Empty;
	// Use this for initialization
	void Awake() {
	}

	void Start () {
		// The Facebook flag is checked first, so only one warning shows even when both flags are
		// set. Both pop-ups use the "registerFailed" token, so confirming them takes the same
		// onYes branch as a failed registration.
		if(PlayerPrefs.GetInt("FacebookForceLogin") > 0) {
			Utils.showPopUp(
				this.gameObject,
				"Panel",
				"registerFailed",
				"ico_warning",
				Localization.instance.Get("PopUpTitleWarning"),
				Localization.instance.Get("PopUpFacebookSessionFailed"),
				false);
		} else if(PlayerPrefs.GetInt("ForceLogin") > 0) {
			Utils.showPopUp(
				this.gameObject,
				"Panel",
				"registerFailed",
				"ico_warning",
				Localization.instance.Get("PopUpTitleWarning"),
				Localization.instance.Get("PopUpSessionFailed"),
				false);
		}
		
		// Both keys are deleted after the check, so the next load of this scene shows no warning
		// unless a flag is set again.
		PlayerPrefs.DeleteKey("FacebookForceLogin");
		PlayerPrefs.DeleteKey("ForceLogin");
	}	
	
	void Update () {
	}
	
	public void LoginFacebook() {
		
		// The flipper is optional; the null check lets the scene run without it.
		if(AccountFlipper != null) {
			AccountFlipper.FlipNow(0.2f, 0.0f);
		}
		
		// The loading overlay stays on until a failure handler turns it off, the reward pop-up
		// appears, or the scene changes.
		Utils.setLoading(true);
		FacebookCombo.login();
	}
	
	public void LoginAccount() {
		
		Utils.showLoginPopUp();
	}
	
	public void CreateAccount() {
		
		Utils.showRegistrationPopUp();
	}
	
	void OnEnable() {

		// Listen to FB events
		FacebookManager.sessionOpenedEvent += FBsessionOpenedEvent;
		// The events are static, so every += here needs its matching -= in OnDisable, or a
		// disabled menu would still receive calls.
		FacebookManager.loginFailedEvent += FBloginFailedEvent;

		// Listen to all Server events
		Server.registerSuccessEvent += onRegisterSuccess;
		Server.registerFailedEvent += onRegisterFailed;
		Server.loginSuccessEvent += onLoginSuccess;
		Server.loginFailedEvent += onLoginFailed;		
	}

	void OnDisable() {

		// Remove all FB event handlers
		FacebookManager.sessionOpenedEvent -= FBsessionOpenedEvent;
		FacebookManager.loginFailedEvent -= FBloginFailedEvent;
		
		// Remove all Server event handlers		
		Server.registerSuccessEvent -= onRegisterSuccess;
		Server.registerFailedEvent -= onRegisterFailed;
		Server.loginSuccessEvent -= onLoginSuccess;
		Server.loginFailedEvent -= onLoginFailed;
	}

	private void onRegisterSuccess(string result) {
		Utils.setLoading(false);
		
		Utils.showPopUp(
			this.gameObject,
			"Panel",
			"registerSuccess",
			"ico_ok",
			Localization.instance.Get("PopUpTitleDone"),
			Localization.instance.Get("PopUpRegistrationOK"),
			false);
	}
	
	private void onRegisterFailed(string errors) {
		Utils.setLoading(false);
		
		Utils.showPopUp(
			this.gameObject,
			"Panel",
			"registerFailed",
			"ico_warning",
			Localization.instance.Get("PopUpTitleWarning"),
			errors,
			false);
		
		User.clear();
	}

	private void FBsessionOpenedEvent() {
		Debug.Log("Successfully logged in to Facebook");
		
		// The Facebook token is stored before Server.Login is called.
		User.setFbAccessToken(FacebookCombo.getAccessToken());
		Server.Login();
	}
	
	private void FBloginFailedEvent(P31Error error) {
		Debug.Log("Facebook login failed: " + error);

		Utils.setLoading(false);
	}	
			
	private void onLoginSuccess(string result) {

		// Store user info
		User.update(result);
		
		// Only Facebook logins read status and just_rewarded. For any other login, userStatus
		// keeps its earlier value, which starts empty, so goToNextScene decides on the avatar
		// color alone. The casts throw if the keys are missing or have other types.
		if(User.hasFBAccessToken()) {
		
			// Deserialize result
			IDictionary data = (IDictionary)Json.Deserialize(result);
			IDictionary user = (IDictionary)data["user"];
			userStatus = (string)user["status"];
			
			// When the user was just rewarded, the scene change waits until the coin pop-up is
			// confirmed; its "100pointsEarned" token leads onYes to goToNextScene.
			if((bool)user["just_rewarded"]) {
				Utils.setLoading(false);
				Utils.showPopUp100Coins(
					this.gameObject,
					"100pointsEarned");
				
				return;
			}
		}
		
		goToNextScene();
	}
	
	private void onLoginFailed(string errors) {
		Utils.setLoading(false);
		
		Utils.showPopUp(
			this.gameObject,
			"Panel",
			"loginFailed",
			"ico_warning",
			Localization.instance.Get("PopUpTitleWarning"),
			errors,
			false);
		
		User.clear();

	}

	/// <summary>
	/// Dispatches on the pop-up token. The "getFacebookDataError" and "getProfileFailed" tokens do
	/// nothing.
	/// </summary>
	public void onYes(string token){
		if(token.Equals("registerSuccess")) {
			// Confirming a successful registration logs in right away, and the result arrives
			// through onLoginSuccess.
			Server.Login();
		} else if(token.Equals("registerFailed")) {
			GameObject registerPopUp = GameObject.Find("PopUpRegister");
			if(registerPopUp != null) {
				registerPopUp.GetComponent<PopUpRegister>().hideMe(false);
			}
		} else if(token.Equals("getFacebookDataError")) {
			
		} else if(token.Equals("loginFailed")) {
			GameObject loginPopUp = GameObject.Find("PopUpLogin");
			if(loginPopUp != null) {
				loginPopUp.GetComponent<PopUpLogin>().hideMe(false);
			}
			
		} else if(token.Equals("getProfileFailed")) {
			
		} else if(token.Equals("100pointsEarned")) {
			goToNextScene();
		}
	}
	
	// *** Scene administration ***
	
	private void goToNextScene() {
		// A negative avatar color set or a "pending" status sends the user to the avatar scene and
		// clears three tutorial keys. For example, color -1 with status "active" leads to the
		// avatar scene, color 2 with "pending" does too, and color 2 with "active" leads to
		// MenuHome.
		if(User.getAvatarColorSet() < 0 || (userStatus != null && userStatus.Equals("pending"))) {
			PlayerPrefs.DeleteKey("TutorialChallengeSelect");
			PlayerPrefs.DeleteKey("TutorialAudio");
			PlayerPrefs.DeleteKey("TutorialJokers");
			// The coroutine is started by name, so that string must match the method name.
			StartCoroutine("LoadAvatarDelayed");
		} else {
			StartCoroutine("LoadHomeDelayed");
		}
	}
	
	private IEnumerator LoadHomeDelayed() {
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel("MenuHome");
	}
	
	private IEnumerator LoadAvatarDelayed() {
		yield return new WaitForSeconds(0.1f);
		// The avatar scene is told to continue to MenuLevel, and this is set before it loads.
		PlayerPrefs.SetString("AvatarNextScene", "MenuLevel");
		Application.LoadLevel("MenuAvatar");
	}
}
