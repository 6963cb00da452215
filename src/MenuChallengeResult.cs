/*
 * Shows the per-question results of the finished challenge held by the persistent "challengeData"
 * object, saves it to the server when this user's side needs saving, and sends the player onward.
 * Start fills both players' avatars, names and totals, hiding the second side for academic
 * challenges, and gives each result entry its matching answers. Start also sets blockInput until a
 * server success or failure event clears it. Continue then goes home, to a Facebook wall post or
 * to the countdown, or calls ShowWonOrLost, which writes the ChallengeWon result and streak
 * counters to PlayerPrefs before MenuChallengeWinLose loads. The server and Facebook handlers are
 * event subscriptions that are removed again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuChallengeResult : MonoBehaviour {
	public AvatarIcon P1AvatarIcon;
	public AvatarIcon P2AvatarIcon;
	public UILabel P1Name;
	public UILabel P2Name;
	public ChallengeResultEntry[] challengeResultEntries;
	public UILabel P1Score;
	public UILabel P2Score;
	public TutorialScreen TutorialChallengeResult;
	public AudioClip popSound;

	/// <summary>
	/// Stays null when no "challengeData" object exists; ShowQuestionInfo and GoHome check for
	/// that.
	/// </summary>
	private ChallengeData challengeData;
	/// <summary>
	/// True while a save request or scene change is pending; Continue does nothing while it is set.
	/// </summary>
	private bool blockInput = false;

	// Use this for initialization
	void Start () {
		// The first-time tutorial opens 2.5 seconds after start, until TutorialSeen stores 1 under
		// this key.
		if (PlayerPrefs.GetInt("TutorialChallengeResult", 0) < 1) {
			Invoke("ShowTutorial", 2.5f);
		}

		GameObject challengeDataGameObject = GameObject.Find("challengeData");
		if (challengeDataGameObject != null) {
			challengeData = challengeDataGameObject.GetComponent<ChallengeData>();

			UserData player1 = challengeData.Player1;

			AvatarColorSet avatarSet = Utils.getAvatarColorSet(player1.ColorSet);
			P1AvatarIcon.primaryColor = avatarSet.primaryColor;
			P1AvatarIcon.secondaryColor = avatarSet.secondaryColor;
			P1AvatarIcon.markIndex = player1.Mark;
			P1AvatarIcon.RefreshNow();

			P1Name.text = player1.Name;

			P1Score.text = "" + challengeData.GetTotalScore(1);

			if (!challengeData.isAcademic) {
				UserData player2 = challengeData.Player2;

				avatarSet = Utils.getAvatarColorSet(player2.ColorSet);
				P2AvatarIcon.primaryColor = avatarSet.primaryColor;
				P2AvatarIcon.secondaryColor = avatarSet.secondaryColor;
				P2AvatarIcon.markIndex = player2.Mark;
				P2AvatarIcon.RefreshNow();

				P2Name.text = player2.Name;

				P2Score.text = "" + challengeData.GetTotalScore(2);
			} 
			else {
				// Academic challenges have no second player, so the VS marker, second name and
				// score, and the "pts2" label are hidden; the marker and label are found by child
				// name under the icon's and score's parents.
				NGUITools.SetActive(P2AvatarIcon.gameObject, false);
				NGUITools.SetActive(P2AvatarIcon.transform.parent.Find("0_VS").gameObject, false);
				NGUITools.SetActive(P2Name.gameObject, false);
				NGUITools.SetActive(P2Score.gameObject, false);
				NGUITools.SetActive(P2Score.transform.parent.Find("pts2").gameObject, false);
			}

			// Entries past the end of either answer list get null. For example, with 5 entries and
			// a second player who has not played, every answer2 is null.
			for (int i = 0; i < challengeResultEntries.Length; i++) {
				ChallengeAnswer answer1 = null;
				if (i <= challengeData.Player1Answers.Count - 1) {
					answer1 = challengeData.Player1Answers[i];
				}

				ChallengeAnswer answer2 = null;
				if (i <= challengeData.Player2Answers.Count - 1) {
					answer2 = challengeData.Player2Answers[i];
				}

				challengeResultEntries[i].Init(
										challengeData.SkillID,
										answer1,
										answer2);
			}

			// Decides who writes to the server. Academic results are always saved. Otherwise the
			// first player posts the new challenge while the second has no answers, and the second
			// player puts the completed one once they have answered. Any other case, such as the
			// first player revisiting a finished challenge, saves nothing and leaves input open.
			if (challengeData.isAcademic) {
				blockInput = true;
				Utils.setLoading(true);
				Server.PutAcademicChallenge(challengeData);
			} else {
				// saving the results in the server
				bool iAmPlayer1 = challengeData.Player1.UserID == User.getID();

				if (challengeData.Player2Answers.Count < 1) {
					if (iAmPlayer1) {
						blockInput = true;
						Utils.setLoading(true);
						Server.PostChallenge(challengeData);
					}
				} else {
					if (!iAmPlayer1) {
						blockInput = true;
						Utils.setLoading(true);
						Server.PutChallenge(challengeData);
					}
				}
			}
		}

		// Schedules six pop sounds at 0, 0.3, 0.6, 0.9, 1.2 and 1.5 seconds, even when no
		// challenge data was found.
		for (int i = 0; i < 6; i++) {
			Invoke("PlayPopSound", 0.3f*i);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void ShowTutorial() {
		NGUITools.SetActive(TutorialChallengeResult.gameObject, true);
		TutorialChallengeResult.Init(gameObject, "TutorialChallengeResult");
	}


	/// <summary>
	/// The question index is the last character of the parent's name. A parent named "Entry3" gives
	/// 3, so only indexes 0 to 9 fit, and a name ending in a non-digit makes Convert.ToInt32 throw
	/// a FormatException.
	/// </summary>
	public void ShowQuestionInfo(GameObject source) {
		int questionIndex = System.Convert.ToInt32(source.transform.parent.name.Substring(source.transform.parent.name.Length-1));
		ShowQuestionInfo(questionIndex);
		
	}

	void ShowQuestionInfo(int questionIndex) {
		if (challengeData != null) {
			ChallengeQuestion question = challengeData.Questions[questionIndex];

			bool rightAnswer = false;
			int scratchTime = 0;
			string selectedAnswerLabel = string.Empty;

			// Shows the current user's own answer, whichever player slot they hold; a second player
			// who has not played yet has none to show.
			if (challengeData.Player1.UserID == User.getID()) {
				rightAnswer = challengeData.Player1Answers[questionIndex].Score > 0;
				scratchTime = (int)challengeData.Player1Answers[questionIndex].ElapsedTime;
				selectedAnswerLabel = challengeData.Player1Answers[questionIndex].givenAnswer;
			} else if (questionIndex >= challengeData.Player2Answers.Count) {
				return;
			} else {
				rightAnswer = challengeData.Player2Answers[questionIndex].Score > 0;
				scratchTime = (int)challengeData.Player2Answers[questionIndex].ElapsedTime;
				selectedAnswerLabel = challengeData.Player2Answers[questionIndex].givenAnswer;
			}

			// scratchTime is the elapsed time cut down to a whole number, e.g. 7.9 becomes 7.
			Utils.showAnswerDetailPopUp(question,
			                            selectedAnswerLabel,
			                            rightAnswer,
			                            scratchTime,
			                            questionIndex);
		}
	}

	/// <summary>
	/// blockInput is set first, so repeated taps are ignored while the next step is in progress.
	/// </summary>
	public void Continue() {
		if (!blockInput) {
			blockInput = true;
			Utils.setLoading(true);

			if (challengeData.isAcademic) {
				GoHome();
				return;
			}

			bool iAmPlayer1 = challengeData.Player1.UserID == User.getID();
			// first to play the challenge so post to the other guy's wall
			if (challengeData.Player2Answers.Count < 1) {
				if (iAmPlayer1) {
					// Only a Facebook rival with a negative Level gets a wall post. The dialog
					// handlers then show a popup whose token leads home through onYes.
					if (challengeData.Player2.IsFacebook() && challengeData.Player2.Level < 0) {
						PostToFriendWall(challengeData.Player2.FacebookID);
					}
					else {
						GoHome();
					}
				}
				else {
					// A second player who has not answered yet goes on to play the challenge.
					StartCoroutine("LoadDelayed", "MenuChallengeCountdown");
				}
			} else {
				if (!iAmPlayer1) {
					// The other player has done the Challenge.
					ShowWonOrLost(true);
				} else {
					// I have already checked the results, but
					// want to redo the challenge.
					ShowWonOrLost(false);
				}
			}
		}
	}

	/// <summary>
	/// Writes ChallengeWon from this user's point of view: 1 for a win, 0 for a loss and -1 for a
	/// tie, and a tie counts toward the rival's streak. For example, as player 1 with 40 points
	/// against 50 the result is 0, and RivalWons goes up by one when accumulateStreakCount is true.
	/// </summary>
	void ShowWonOrLost(bool accumulateStreakCount) {
		// calculate and setup everything before showing MenuChallengeWinLose
		int player1Score = challengeData.GetTotalScore(1);
		int player2Score = challengeData.GetTotalScore(2);
		
		bool iAmPlayer1 = challengeData.Player1.UserID == User.getID();
		if (player1Score == player2Score ||
		    (player1Score > player2Score && !iAmPlayer1) ||
		    (player1Score < player2Score && iAmPlayer1)) {
			// Equal scores or lost.
			if (player1Score == player2Score) {
				PlayerPrefs.SetInt("ChallengeWon", -1);
			}
			else {
				PlayerPrefs.SetInt("ChallengeWon", 0);
			}
			if (accumulateStreakCount) {
				int rivalWonCount = PlayerPrefs.GetInt("RivalWons", 0);
				rivalWonCount++;
				PlayerPrefs.SetInt("RivalWons", rivalWonCount);
			}
		}
		else {
			// Won.
			PlayerPrefs.SetInt("ChallengeWon", 1);
			if (accumulateStreakCount) {
				int mineWonCount = PlayerPrefs.GetInt("MineWons", 0);
				mineWonCount++;
				PlayerPrefs.SetInt("MineWons", mineWonCount);
			}
		}
		StartCoroutine("LoadDelayed", "MenuChallengeWinLose");
	}

	
	/// <summary>
	/// The Server events are static, so each handler added here is removed in OnDisable; otherwise
	/// this screen's handlers would still be called after it is gone.
	/// </summary>
	void OnEnable() {
		Server.postChallengeSuccessEvent += postChallengeSuccess;
		Server.postChallengeFailedEvent += postChallengeFailed;
		// Academic saves share these handlers with normal posts; PutChallenge answers through the
		// post events.
		Server.putAcademicChallengeSuccessEvent += postChallengeSuccess;
		Server.putAcademicChallengeFailedEvent += postChallengeFailed;
	}
	
	void OnDisable() {
		Server.postChallengeSuccessEvent -= postChallengeSuccess;
		Server.postChallengeFailedEvent -= postChallengeFailed;
		Server.putAcademicChallengeSuccessEvent -= postChallengeSuccess;
		Server.putAcademicChallengeFailedEvent -= postChallengeFailed;
	}
	
	/// <summary>
	/// Either outcome of a save reopens input and turns loading off; the result string is not read.
	/// </summary>
	void postChallengeSuccess(string result) {
		blockInput = false;
		Utils.setLoading(false);
	}

	/// <summary>
	/// The popup's token "postChallengeFailed" makes onYes send the user home.
	/// </summary>
	void postChallengeFailed(string errors) {
		blockInput = false;
		Utils.setLoading(false);
		
		Utils.showPopUp(gameObject, "Panel", "postChallengeFailed", 
		                "ico_warning",
		                Localization.instance.Get("PopUpTitleWarning"),
		                errors,
		                false);
	}

	/// <summary>
	/// Handlers are added on each call, and whichever one fires removes both, so each dialog
	/// outcome is handled once.
	/// </summary>
	void PostToFriendWall(string facebookID) {
		FacebookManager.dialogCompletedWithUrlEvent += PostToFriendWallSuccess;
		FacebookManager.dialogFailedEvent += PostToFriendWallFailed;
		
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("link", "http://www.quizarena.example");
		dict.Add("to", facebookID );
		dict.Add("name", "Quiz Arena");
		dict.Add("caption", "Quiz Arena Caption");
		dict.Add("description", "Quiz Arena Description");
		
		FacebookCombo.showDialog("stream.publish", dict );
	}
	
	void PostToFriendWallSuccess(string result) {
		Utils.setLoading(false);
		FacebookManager.dialogCompletedWithUrlEvent -= PostToFriendWallSuccess;
		FacebookManager.dialogFailedEvent -= PostToFriendWallFailed;
		Utils.showPopUp(gameObject, "Panel", "postToFriendWall", "ico_ok",
		                Localization.instance.Get("PopUpTitleWarning"),
		                Localization.instance.Get("FBInviteFriendSuccess"),
		                false);
	}
	
	void PostToFriendWallFailed(Prime31.P31Error error) {
		Utils.setLoading(false);
		FacebookManager.dialogCompletedWithUrlEvent -= PostToFriendWallSuccess;
		FacebookManager.dialogFailedEvent -= PostToFriendWallFailed;
		Utils.showPopUp(gameObject, "Panel", "postToFriendWall", "ico_warning",
		                Localization.instance.Get("PopUpTitleWarning"),
		                error.ToString(),
		                false);
	}

	/// <summary>
	/// Destroys the carried challenge object so later screens do not find it, and stores 1 under
	/// ShowInterSitial before loading MenuHome.
	/// </summary>
	void GoHome() {
		blockInput = false;
		if (challengeData != null) {
			DestroyImmediate(challengeData.gameObject);
		}
		PlayerPrefs.SetInt("ShowInterSitial", 1);
		StartCoroutine("LoadDelayed", "MenuHome");
	}

	/// <summary>
	/// Each of these popup tokens ends in GoHome, which discards the challenge data.
	/// </summary>
	public void onYes(string token) {
		if (token.Equals("postChallengeFailed")
		    || token.Equals("searchUserFailed")
		    || token.Equals("postToFriendWall")) {
			GoHome();
		}
	}

	public void TutorialSeen(string token) {
		if (token == "TutorialChallengeResult") {
			PlayerPrefs.SetInt("TutorialChallengeResult", 1);
			// After the tutorial, the first question's detail is opened once the player has answered it.
			ShowQuestionInfo(0);
		}
	}

	/// <summary>
	/// Plays only when a clip is assigned and the sound volume is above zero, at the main camera's
	/// position.
	/// </summary>
	public void PlayPopSound() {
		if (popSound != null && Utils.GetSoundVolume() > 0) {
			AudioSource.PlayClipAtPoint(popSound, Camera.main.transform.position);
		}
	}
	
	/// <summary>
	/// Started by name, so this method's name must match the strings passed to StartCoroutine; it
	/// waits 0.1 seconds of scaled time first.
	/// </summary>
	IEnumerator LoadDelayed(string NextLevel) {
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
	}
}
