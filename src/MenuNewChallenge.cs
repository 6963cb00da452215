/*
 * Lets the user choose an opponent for a new challenge: Facebook friends, friends, classmates, a
 * user search, or the best user. The list options set PlayerPrefs flags and load MenuFriendsList
 * after a short delay. Search replies arrive through Server events hooked in OnEnable. A found
 * user is packed into a UserDataList object that survives the load of MenuChallengeReady. Elements
 * meant only for academic users are removed at start when the user has no academy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MenuNewChallenge : MonoBehaviour {
	
	public ExpandGridToFit expandableGrid;
	public GameObject[] academicElements;
	// Use this for initialization
	void Start () {
		PlayerPrefs.SetInt("TutorialHomeNewGame", 1);
		
		bool isAcademic = User.getAcademy() != string.Empty;
		
		if(!isAcademic){
			// DestroyImmediate removes each element at once. The grid therefore lays out only the
			// remaining children when Reposition runs after the offset is zeroed.
			for(int i = academicElements.Length - 1; i >= 0; i--) {
				DestroyImmediate(academicElements[i]);
			}
			
			expandableGrid.relativeOffset.y = 0;
			expandableGrid.GetComponent<UIGrid>().Reposition();
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Facebook() {
		// Facebook friends are offered only when a Facebook token is stored. Otherwise a warning
		// is shown.
		if(User.hasFBAccessToken()) {
			Utils.setLoading(true);
			PlayerPrefs.SetInt("FacebookFriends", 1);
			StartCoroutine("LoadDelayed","MenuFriendsList");
		} else {
			Utils.showPopUp(
				this.gameObject,
				"Panel",
				"noFacebookAccount",
				"ico_warning",
				Localization.instance.Get("PopUpTitleWarning"),
				Localization.instance.Get("noFacebookAccount"),
				false);
		}
	}

	public void Friends() {
		Utils.setLoading(true);
		// FacebookFriends is set to 0 so the list does not open in Facebook mode. Class
		// additionally sets ClassMates to 1.
		PlayerPrefs.SetInt("FacebookFriends", 0);
		StartCoroutine("LoadDelayed","MenuFriendsList");
	}
	
	public void Class() {
		Utils.setLoading(true);
		PlayerPrefs.SetInt("FacebookFriends", 0);
		PlayerPrefs.SetInt("ClassMates", 1);
		StartCoroutine("LoadDelayed","MenuFriendsList");
	}
	
	public void Users() {
		Utils.showSearchUserPopUp();
	}

	public void Best() {
		Utils.setLoading(true);
		Server.SearchBestUser();
	}

	void OnEnable() {
		// The same listener and ad removal runs on both enable and disable.
		FlurryPlugin.removeListener(this.gameObject);
		FlurryPlugin.removeAd();
		
		Server.searchUserSuccessEvent += onSearchUserSuccess;
		Server.searchUserFailedEvent += onSearchUserFailed;
	}
	
	void OnDisable() {
		FlurryPlugin.removeListener(this.gameObject);
		FlurryPlugin.removeAd();
		
		Server.searchUserSuccessEvent -= onSearchUserSuccess;
		Server.searchUserFailedEvent -= onSearchUserFailed;
	}
	
	private void onSearchUserSuccess(string result) {
		// The reply must be a JSON array; the cast throws on anything else.
		IList results = (IList)Json.Deserialize(result);
		
		// No Results
		if(results.Count < 1) {
			Utils.setLoading(false);
			
			// Get Search Name
			string searchName = string.Empty;
			GameObject searchUserPopUp = GameObject.Find("PopUpSearchUser");
			if(searchUserPopUp != null) {
				PopUpSearchUser popUp = searchUserPopUp.GetComponent<PopUpSearchUser>();
				// The typed name is wrapped in an NGUI color tag and followed by a newline, so it
				// shows above the not-found message.
				searchName = "[f3230c]" + popUp.nameInput.text + "[-]\n";
			}
			
			Utils.showPopUp(
				this.gameObject,
				"Panel",
				"searchUserFailed",
				"ico_warning",
				Localization.instance.Get("PopUpTitleWarning"),
				searchName + Localization.instance.Get("SearchUserNotFound"),
				false);
			
		// Results
		} else {

			// The result is an array, get the first element
			IDictionary user = (IDictionary)results[0];

			// Create a new UserData from the search result
			UserDataList userData = new GameObject().AddComponent<UserDataList>();
			userData.name = "userData";
			
			UserData current = new UserData();
			current.Name = (string)user["name"];
			// The id is converted to an int and then to a string. MiniJSON parses whole numbers as
			// long, so 42 becomes "42".
			current.UserID = ""+Convert.ToInt32(user["id"]);
			current.FacebookID = (string)user["uid"];
			current.ColorSet = Convert.ToInt32(user["color"]);
			current.Mark = Convert.ToInt32(user["mark"]);
			current.Level = Convert.ToInt32(user["level"]);
			current.Provider = (string)user["provider"];

			IDictionary experience = (IDictionary)user["experience"];
			current.ReadingPercentage = Convert.ToInt32(experience["reading"]);
			current.WritingPercentage = Convert.ToInt32(experience["writing"]);
			current.ListeningPercentage = Convert.ToInt32(experience["listening"]);
			
			// Add it to the selected friend list
			userData.elements.Add(current);
			
			// Without this the object would be destroyed when MenuChallengeReady loads. The
			// loading overlay also stays on until that load.
			DontDestroyOnLoad(userData.gameObject);

			StartCoroutine("LoadDelayed", "MenuChallengeReady");
		}
	}
	
	private void onSearchUserFailed(string errors) {
		Utils.setLoading(false);
		
		Utils.showPopUp(
			this.gameObject,
			"Panel",
			"searchUserFailed",
			"ico_warning",
			Localization.instance.Get("PopUpTitleWarning"),
			errors,
			false);
	}
	
	public void onYes(string token){
		// Confirming a search error calls hideMe(false) on the search pop-up if it still exists.
		if(token.Equals("searchUserFailed")){
			GameObject searchPopUp  = GameObject.Find("PopUpSearchUser");
			if(searchPopUp != null) {
				searchPopUp.GetComponent<PopUpSearchUser>().hideMe(false);
			}
		}
	}
	
	public void Back() {
		Utils.setLoading(true);
		StartCoroutine("LoadDelayed", "MenuHome");
	}
	
	/// <summary>
	/// Waits 0.2 s before loading the named scene.
	/// </summary>
	private IEnumerator LoadDelayed(string scene) {
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel(scene);
	}
}
