/*
 * Turns a rival picked on an earlier screen into a new challenge. Start takes the rival from the
 * first entry of the "userData" object's UserDataList, shows their avatar and contact tab, then
 * destroys that object. StartChallenge copies the current user and the rival into a new
 * "challengeData" object that survives scene loads, and picks which scene comes next. Back
 * discards any such object instead.
 */
using UnityEngine;
using System.Collections;

public class MenuChallengeReady : MonoBehaviour {

	public ChallengeReadyContactTab contactInfo;
	public AvatarIcon avatarIcon;
	private UserData rivalData;
	
	void Awake() {
	}
	
	void Start () {
		GameObject userData = GameObject.Find("userData");
		if (userData != null) {
			rivalData = userData.GetComponent<UserDataList>().elements[0];
			AvatarColorSet avatarSet = Utils.getAvatarColorSet(rivalData.ColorSet);
			avatarIcon.primaryColor = avatarSet.primaryColor;
			avatarIcon.secondaryColor = avatarSet.secondaryColor;
			avatarIcon.markIndex = rivalData.Mark;
			avatarIcon.RefreshNow();
			contactInfo.init(rivalData);
			// Destroyed at once rather than at the end of the frame, so a later
			// GameObject.Find("userData") does not return this used list.
			DestroyImmediate(userData);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowChallengePopUp() {
		Utils.showPopUpStartChallenge(this);
	}
	
	public void StartChallenge(string message) {
		Utils.setLoading(true);

		ChallengeData challengeData = new GameObject().AddComponent<ChallengeData>();
		challengeData.gameObject.name = "challengeData";
		challengeData.Player1 = User.getAsUserData();
		challengeData.Player2 = rivalData;
		challengeData.TauntQuote = message;
		DontDestroyOnLoad(challengeData.gameObject);

		// When either player is on the first level, theme and skill are chosen here and the select
		// screen is skipped. The theme is a random owned theme. The skill is Listening when the
		// roll is below 11 (roughly 11 percent of rolls) and Reading otherwise.
		if (challengeData.Player1.Level == UserData.LEVELS[0]
		    || challengeData.Player2.Level == UserData.LEVELS[0]) {
			// if yours or your opponent's level is the first level
			int[] ownedIDs = User.GetOwnedThemesIds();
			int themeID = ownedIDs[NGUITools.RandomRange(0, ownedIDs.Length-1)];
			challengeData.ThemeID = themeID;
			int diceRoll = NGUITools.RandomRange(0, 100);
			if (diceRoll < 11) {
				challengeData.SkillID = ChallengeData.LISTENING;
			}
			else {
				challengeData.SkillID = ChallengeData.READING;
			}
			StartCoroutine("LoadDelayed", "MenuChallengeCountDown");
		}
		else {
			StartCoroutine("LoadDelayed", "MenuChallengeSelect");
		}
	}

	public void Back() {
		Utils.setLoading(true);
		GameObject oldChallengeData = GameObject.Find("challengeData");
		if (oldChallengeData != null) {
			DestroyImmediate(oldChallengeData);
		}

		StartCoroutine("LoadDelayed", "MenuNewChallenge");
	}

	/// <summary>
	/// Started by name through StartCoroutine, so renaming this method breaks every caller; it
	/// waits 0.2 seconds of scaled time before loading.
	/// </summary>
	IEnumerator LoadDelayed(string scene) {
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel(scene);
	}
}
