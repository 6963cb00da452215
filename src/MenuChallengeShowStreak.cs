/*
 * Shows the running win tally between the current user and the rival of the finished challenge,
 * using the RivalWons, MineWons and ChallengeWon values in PlayerPrefs. Start names both sides and
 * shows each count with its previous value. It also picks the start and end fill of MineCircle,
 * which stands for this user's share of wins. Update then waits, plays a sound once and animates
 * the fill. Continue either moves to a waiting "nextChallengeData" object or builds a rematch with
 * the players swapped, keeping the "challengeData" name that the next scenes look up.
 */
using UnityEngine;
using System.Collections;

public class MenuChallengeShowStreak : MonoBehaviour {

	public WebImageDisplay RivalPicture;
	public UILabel RivalName;
	public UILabel MyName;
	public UILabel RivalWon;
	public UILabel MineWon;
	public UILabel RivalWonPrevious;
	public UILabel MineWonPrevious;
	public UIFilledSprite MineCircle;
	public AudioClip changeSound;
	public UILabel continueButtonText;

	private int rivalWonCount;
	private int mineWonCount;
	private bool iWon;

	/// <summary>
	/// Seconds before the circle starts animating.
	/// </summary>
	private float waitingPause = 1.5f;
	private bool blockInput;

	private float startingCircleValue = 0.5f;
	private float endingCircleValue;
	/// <summary>
	/// Seconds the fill takes to go from its start value to its end value.
	/// </summary>
	private float circleAnimTime = 0.5f;
	private bool animatingCircle = false;
	private float elapsedTime = 0f;
	private bool endAnimating = false;

	/// <summary>
	/// Seconds before the change sound plays.
	/// </summary>
	private float soundPause = 1.1f;
	private bool playingSound = false;

	void Start () {
		rivalWonCount = PlayerPrefs.GetInt("RivalWons");
		mineWonCount = PlayerPrefs.GetInt("MineWons");
		// Only 1 counts as a win; a tie (-1) and a loss (0) both show as not won.
		iWon = PlayerPrefs.GetInt("ChallengeWon", 0) > 0;

		GameObject challengeDataGameObject = GameObject.Find("challengeData");
		if (challengeDataGameObject == null) {
			Utils.setLoading(false);
			Utils.showPopUp(gameObject, "Panel", "ChallengeNotFound",
				"ico_warning",
				Localization.instance.Get("PopUpTitleWarning"),
				Localization.instance.Get("ChallengeNotFound"),
				false);
			return;
		}
		ChallengeData challengeData = challengeDataGameObject.GetComponent<ChallengeData>();

		MyName.text = User.getName();

		UserData rival;
		// The rival is whichever player slot does not hold this user's ID.
		if (challengeData.Player1.UserID == User.getID()) {
			rival = challengeData.Player2;
		} else {
			rival = challengeData.Player1;
		}
		RivalName.text = rival.Name;

		if (rival.IsFacebook()) {
			RivalPicture.imageUrl = "http://graph.facebook.com/" + rival.FacebookID + "/picture?width=136&height=136";
			RivalPicture.Refresh();
		}

		MineWon.text = "" + mineWonCount;
		RivalWon.text = "" + rivalWonCount;
		// Previous counts are one less, clamped at 0, so 0 wins shows a previous value of 0.
		int prevMineCount = mineWonCount - 1;
		int prevRivalCount = rivalWonCount - 1;
		MineWonPrevious.text = "" + (prevMineCount >= 0 ? prevMineCount : 0);
		RivalWonPrevious.text = "" + (prevRivalCount >= 0 ? prevRivalCount : 0);

		int totalScore = mineWonCount + rivalWonCount;
		// On a win, the first game goes from 0.5 to 1 and an unbeaten run stays full. Otherwise
		// the fill goes from (mine-1)/total to mine/total, e.g. 3 to 1 goes from 0.5 to 0.75.
		if (iWon) {
			if (totalScore == 1) {
				startingCircleValue = 0.5f;
				endingCircleValue = 1f;
			} else if (rivalWonCount == 0) {
				startingCircleValue = 1f;
				endingCircleValue = 1f;
			} else {
				startingCircleValue = (float) (mineWonCount-1f)/(float)totalScore;
				endingCircleValue = (float) mineWonCount/(float)totalScore;
			}

			// The rival's previous count is hidden, the rival's label gets a y scale equal to its
			// x, and every UITweener on this user's current and previous labels is enabled.
			NGUITools.SetActive(RivalWonPrevious.gameObject, false);
			
			Vector3 v = RivalWon.transform.localScale;
			v.y = v.x;
			RivalWon.transform.localScale = v;

			MineCircle.fillAmount = startingCircleValue;

			UITweener[] MineTweens = MineWon.GetComponents<UITweener>();
			UITweener[] RivalTweens = MineWonPrevious.GetComponents<UITweener>();

			foreach (UITweener t in MineTweens) {
				t.enabled = true;
			}
			foreach (UITweener t in RivalTweens) {
				t.enabled = true;
			}
		} else {
			// A loss mirrors this from the rival's side. For example, 1 to 3 goes from 1-2/4 = 0.5
			// down to 1-3/4 = 0.25, and with no wins for this user the circle stays empty.
			if (totalScore == 1) {
				startingCircleValue = 0.5f;
				endingCircleValue = 0f;
			} else if (mineWonCount == 0) {
				startingCircleValue = 0;
				endingCircleValue = 0f;
			} else {
				startingCircleValue = (float) 1f - ((rivalWonCount-1f)/(float)totalScore);
				endingCircleValue = (float) 1f - ((float) rivalWonCount/(float)totalScore);
			}

			NGUITools.SetActive(MineWonPrevious.gameObject, false);

			Vector3 v = MineWon.transform.localScale;
			v.y = v.x;
			MineWon.transform.localScale = v;
			
			MineCircle.fillAmount = startingCircleValue;

			UITweener[] MineTweens = RivalWon.GetComponents<UITweener>();
			UITweener[] RivalTweens = RivalWonPrevious.GetComponents<UITweener>();
			
			foreach (UITweener t in MineTweens) {
				t.enabled = true;
			}
			foreach (UITweener t in RivalTweens) {
				t.enabled = true;
			}
		}

		// The button text tells whether another challenge with this rival is waiting under the
		// name "nextChallengeData".
		GameObject nextChallengeData = GameObject.Find("nextChallengeData");
		if (nextChallengeData == null) {
			continueButtonText.text = Localization.instance.Get("MenuChallengeShowStreakNewChallenge");
		} else {
			continueButtonText.text = Localization.instance.Get("MenuChallengeShowStreakYourTurn");
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The sound countdown runs only while the volume is above zero, and the sound plays once;
		// at zero volume it never plays.
		if (Utils.GetSoundVolume() > 0 && !playingSound) {
			soundPause -= Time.deltaTime;
			if (soundPause <= 0 ) {
				Camera.mainCamera.GetComponent<AudioSource>().PlayOneShot(changeSound);
				playingSound = true;
			}
		}

		// The circle animates only after waitingPause seconds, and stops once endAnimating is set.
		if (!animatingCircle) {
			waitingPause -= Time.deltaTime;
			if (waitingPause <= 0) {
				animatingCircle = true;
			}
		} else if (!endAnimating) {
			AnimateCircle(Time.deltaTime);
		}
	}
	
	void AnimateCircle(float deltaTime) {
		// elapsedTime is progress from 0 to 1; with circleAnimTime 0.5, a 0.1 second frame adds
		// 0.2.
		elapsedTime += deltaTime / circleAnimTime;
		if (elapsedTime >= 1f) {
			elapsedTime = 1f;
		}
		
		float val = 0;
		if (endingCircleValue > startingCircleValue) {
			val =  startingCircleValue + (endingCircleValue - startingCircleValue) * elapsedTime;
			if (val >= endingCircleValue) {
				val = endingCircleValue;
				endAnimating = true;
			}
		} else {
			// This branch also covers equal start and end values, such as 1 to 1, which finish on
			// the first frame.
			val = startingCircleValue - (startingCircleValue - endingCircleValue) * elapsedTime;
			if (val <= endingCircleValue) {
				val = endingCircleValue;
				endAnimating = true;
			}
		}
		
		MineCircle.fillAmount = val;
	}


	public void Continue() {
		if (!blockInput) {
			blockInput = true;
			Utils.setLoading(true);

			// Maybe there is a next challenge with the same rival, continue
			// with that one
			GameObject challengeDataGameObject = GameObject.Find("challengeData");
			GameObject nextChallengeDataGameObject = GameObject.Find("nextChallengeData");

			if (nextChallengeDataGameObject != null) {
				// The current challenge is destroyed before the rename, so only one object answers
				// to "challengeData".
				DestroyImmediate(challengeDataGameObject);
				nextChallengeDataGameObject.name = "challengeData";
				StartCoroutine("LoadDelayed", "MenuChallengeCountdown");
			} else {
				// No challenge found, start a new one
				ChallengeData challengeData = challengeDataGameObject.GetComponent<ChallengeData>();
				// Players are read before their object is destroyed.
				UserData player1 = challengeData.Player1;
				UserData player2 = challengeData.Player2;

				// DestroyImmediate so the gameobject name is changed so that subsequent GameObject.Find calls fail
				DestroyImmediate(challengeDataGameObject);
				
				ChallengeData newChallengeData = new GameObject().AddComponent<ChallengeData>();
				newChallengeData.gameObject.name = "challengeData";
				// The players swap slots, so the previous second player becomes Player1 of the
				// rematch.
				newChallengeData.Player1 = player2;
				newChallengeData.Player2 = player1;
				newChallengeData.TauntQuote = string.Empty;
				DontDestroyOnLoad(newChallengeData.gameObject);
				
				// Same first-level shortcut as MenuChallengeReady.StartChallenge: theme and skill
				// are chosen here and the select screen is skipped.
				if (newChallengeData.Player1.Level == UserData.LEVELS[0]
				    || newChallengeData.Player2.Level == UserData.LEVELS[0]) {
					// if yours or your opponent's level is the first level
					int[] ownedIDs = User.GetOwnedThemesIds();
					int themeID = ownedIDs[NGUITools.RandomRange(0, ownedIDs.Length-1)];
					newChallengeData.ThemeID = themeID;
					int diceRoll = NGUITools.RandomRange(0, 100);
					if (diceRoll < 11) {
						newChallengeData.SkillID = ChallengeData.LISTENING;
					}
					else {
						newChallengeData.SkillID = ChallengeData.READING;
					}
					StartCoroutine("LoadDelayed", "MenuChallengeCountdown");
				}
				else {
					StartCoroutine("LoadDelayed", "MenuChallengeSelect");
				}
			}
		}
		
	}

	/// <summary>
	/// Answers the popup shown by Start when no challenge data exists.
	/// </summary>
	public void onYes(string token) {
		if (token.Equals("ChallengeNotFound")) {
			StartCoroutine("LoadDelayed", "MenuHome");
		}
	}

	IEnumerator LoadDelayed(string NextLevel) {
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
	}
}
