/*
 * Runs the settings screen for language, sound, log-off, the legal page and linking the account to
 * Facebook. Start sets each toggle to match the stored state by turning it 180° around Y, and
 * hides the Facebook button once an access token exists. Linking has three steps: LinkWithFacebook
 * starts the login, the session-opened event stores the token and calls Server.linkWithFacebook,
 * and the server's success or failure event finishes the job. OnEnable and OnDisable add and
 * remove all four event handlers.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Prime31;

public class MenuConfig : MonoBehaviour
{
	public Transform languageButton;
	public Transform soundButton;
	public GameObject FacebookButton;
        
    // Use this for initialization
    	void Start ()
	    {
	    	if(GoogleAnalytics.instance) {
	    		GoogleAnalytics.instance.LogScreen ("Config");
	    	}
	        // The button starts turned for English and unturned for any other language.
	        if(Localization.instance.currentLanguage == "English") {
	        	languageButton.localRotation = Quaternion.Euler(0, 180, 0);
	        }
	        // GetInt without a default returns 0 for a missing key, so with no saved volume the
	        // toggle shows sound off.
	        if(PlayerPrefs.GetInt("SoundVolume") == 0) {
	        	soundButton.localRotation = Quaternion.Euler(0, 180, 0);
	        }
	        if(User.hasFBAccessToken()) {
	            NGUITools.SetActive(FacebookButton, false);
	        }
	    }   
    
    	// Update is called once per frame
	    void Update ()
	    {
	    
	    }

	    public void LanguageEnglish()
	    {
	    	// Only changes the language; the button's rotation is not touched here.
	    	Localization.instance.currentLanguage = "English";
	    }
	    public void LanguageSpanish()
	    {
            Localization.instance.currentLanguage = "Spanish";
	    }
	    
	    public void SoundOff()
	    {
	    	// Saved as 0 or 1, the values Start reads to turn the sound button.
	    	PlayerPrefs.SetInt("SoundVolume", 0);
	    }
	    public void SoundOn()
	    {
	    	PlayerPrefs.SetInt("SoundVolume", 1);
	    }
	    
	    public void LogOff()
	    {
            // Passes true as the last argument; the answer comes back to onYes with the
            // "LogOffConfirm" token.
            Utils.showPopUp(this.gameObject, "Panel", "LogOffConfirm", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("MenuConfigLogoffWarning"), true);
	    }
	    public void Legal()
	    {
            Application.OpenURL(Localization.instance.Get("LegalURL"));
	    }
        
        /// <summary>
        /// Loading stays on until the login fails or the server link finishes.
        /// </summary>
        public void LinkWithFacebook () {
        	Utils.setLoading(true);
            FacebookCombo.login ();
        }
        
        void FBsessionOpenedEvent () {
            Debug.Log ("Successfully logged in to Facebook");
            // The token is stored before the server call, so the link request can use it.
            User.setFbAccessToken(FacebookCombo.getAccessToken());
            Server.linkWithFacebook();
        }
        
        void FBloginFailedEvent (P31Error error) {
            Debug.Log ("Facebook login failed: " + error);
            Utils.setLoading(false);
        }
        
        /// <summary>
        /// Expects JSON with a "user" object holding a "just_rewarded" boolean; User.update
        /// receives the whole response first.
        /// </summary>
        void onLinkWithFacebookSuccess (string result) {
            Utils.setLoading(false);
			User.update(result);
            IDictionary map = MiniJSON.Json.Deserialize(result) as IDictionary;
            IDictionary temp = map["user"] as IDictionary;
            // A true flag shows the 100-coin popup.
            if((bool) temp["just_rewarded"]) {
                Utils.setLoading(false);
                Utils.showPopUp100Coins(this.gameObject, "100pointsEarned");
            }
            NGUITools.SetActive(FacebookButton, false);
        }
		
        void onLinkWithFacebookFailed (string errors) {
            Utils.setLoading(false);
            // Clears the token stored in FBsessionOpenedEvent, so a later link attempt starts
            // over.
            User.setFbAccessToken(string.Empty);
            Utils.showPopUp(this.gameObject, "Panel", "onLinkWithFacebookFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
        }
        
        void OnEnable(){
        	// Both OnEnable and OnDisable remove the Flurry listener and ad for this object.
        	FlurryPlugin.removeListener (gameObject);
			FlurryPlugin.removeAd ();
            FacebookManager.sessionOpenedEvent += FBsessionOpenedEvent;
            FacebookManager.loginFailedEvent += FBloginFailedEvent;
            
            Server.linkWithFacebookSuccessEvent += onLinkWithFacebookSuccess;
            Server.linkWithFacebookFailedEvent += onLinkWithFacebookFailed;
        }
        
        void OnDisable(){
        	FlurryPlugin.removeListener (gameObject);
			FlurryPlugin.removeAd ();
            FacebookManager.sessionOpenedEvent -= FBsessionOpenedEvent;
            FacebookManager.loginFailedEvent -= FBloginFailedEvent;
		
            Server.linkWithFacebookSuccessEvent -= onLinkWithFacebookSuccess;
            Server.linkWithFacebookFailedEvent -= onLinkWithFacebookFailed;
        }
		
		public void onYes (string token) {
			if (token.Equals ("LogOffConfirm")) {
				// Logs out of Facebook and clears the user before the Splash scene loads.
				FacebookCombo.logout();
				User.clear();
				StartCoroutine("LoadDelayed", "Splash");
			} else if(token.Equals ("onLinkWithFacebookFailed")) {
			}
		}

/*  	NAVIGATION  */
        public void Back () {
            // Always returns to MenuHome, 0.1 seconds after the loading indicator is shown.
            Utils.setLoading(true);
            StartCoroutine("LoadDelayed", "MenuHome");
        }
        
        IEnumerator LoadDelayed(string sceneName)
        {
            yield return new WaitForSeconds(0.1f);
            Application.LoadLevel(sceneName);
        }

}
