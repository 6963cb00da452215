/*
 * Shows a challenger's taunt screen: on start it looks up the "challengeData" object and, if
 * found, fills the quote, the avatar and the contact tab from Player1; buttons load the countdown
 * or home scene.
 */
using UnityEngine;

public class MenuChallengeTaunt : MonoBehaviour
{
	
	public UILabel tauntQuote;
	public Avatar avatar;
	public ChallengeTauntContactTab contactTab;
	
	private ChallengeData challengeData;
	
	public MenuChallengeTaunt()
	{
	}


	void Start() {
		GameObject challengeDataObj = GameObject.Find("challengeData");
		if (challengeDataObj != null) {	
			challengeData = challengeDataObj.GetComponent<ChallengeData>();
			
			// Runs only when challenge data was found, because Refresh reads challengeData without
			// a null check.
			Refresh();
		}
		else {
		}
	}
	
	void OnEnable() {
		FlurryPlugin.removeListener(gameObject);
		FlurryPlugin.removeAd();
	}
	
	void OnDisable() {
		FlurryPlugin.removeListener(gameObject);
		FlurryPlugin.removeAd();
	}
	
	void Refresh() {
		//quote
		tauntQuote.text = challengeData.TauntQuote;
		
		//avatar
		AvatarColorSet acs = Utils.getAvatarColorSet(challengeData.Player1.ColorSet);
		avatar.primaryColor = acs.primaryColor;
		avatar.secondaryColor = acs.secondaryColor;
		avatar.markIndex = challengeData.Player1.Mark;
		// Called after colors and mark are set.
		avatar.RefreshNow();
		
		//player info
		contactTab.init(challengeData.Player1);
	}
	
	public void Continue() {
		Application.LoadLevel("MenuChallengeCountdown");
	}
	
	public void Back() {
		Application.LoadLevel("MenuHome");
	}
}
