using UnityEngine;
using System.Collections;

public class MenuChallengeWinLose : MonoBehaviour
{
	private bool blockInput;
	public float countDownSeconds = 2.0f;
	private float showDataPause = 1.0f;
	private float currentPause;
	
	private int state;
	
	/// <summary>
	/// The win background.
	/// </summary>
	public GameObject WinBackground;
	/// <summary>
	/// The win avatar.
	/// </summary>
	public GameObject WinAvatar;
	/// <summary>
	/// The win badge.
	/// </summary>
	public GameObject WinBadge;
	
	private int gainedCoins = 3;
	
	/// <summary>
	/// The lose background.
	/// </summary>
	public GameObject LoseBackground;
	/// <summary>
	/// The lose avatar.
	/// </summary>
	public GameObject LoseAvatar;
	/// <summary>
	/// The lose badge.
	/// </summary>
	public GameObject LoseBadge;
	
	/// <summary>
	/// The experience bubble.
	/// </summary>
	public GameObject ExpBubble;
	/// <summary>
	/// The experience bubble label.
	/// </summary>
	public UILabel ExpBubbleLabel;
	/// <summary>
	/// The exp bubble enter animations.
	/// </summary>
	public UITweener[] ExpBubbleEnterAnims;
	/// <summary>
	/// The exp bubble leave animations.
	/// </summary>
	public UITweener[] ExpBubbleLeaveAnims;
	/// <summary>
	/// The coins bubble.
	/// </summary>
	public GameObject CoinsBubble;
	/// <summary>
	/// The coins bubble label.
	/// </summary>
	public UILabel CoinsBubbleLabel;
	/// <summary>
	/// The coins bubble enter animations.
	/// </summary>
	public UITweener[] CoinsBubbleEnterAnims;
	/// <summary>
	/// The coins bubble leave animations.
	/// </summary>
	public UITweener[] CoinsBubbleLeaveAnims;
	/// <summary>
	/// The skill icons.
	/// </summary>
	public GameObject[] skillIcons;
	/// <summary>
	/// The XP bar.
	/// </summary>
	public GameObject XPBar;
	/// <summary>
	/// The XP value.
	/// </summary>
	public GameObject XPValue;
	/// <summary>
	/// The coins value.
	/// </summary>
	public GameObject CoinsValue;
	/// <summary>
	/// The ambient win sound.
	/// </summary>
	public AudioClip ambientWinSound;
	/// <summary>
	/// The ambient lose sound.
	/// </summary>
	public AudioClip ambientLoseSound;
	/// <summary>
	/// The exp sound.
	/// </summary>
	public AudioClip expSound;
	/// <summary>
	/// The exp end sound.
	/// </summary>
	public AudioClip expEndSound;
	/// <summary>
	/// The coin sound.
	/// </summary>
	public AudioClip coinSound;
	/// <summary>
	/// The coin end sound.
	/// </summary>
	public AudioClip coinEndSound;
	/// <summary>
	/// The pop sound.
	/// </summary>
	public AudioClip popSound;
	/// <summary>
	/// The continue button.
	/// </summary>
	public GameObject continueButton;
	
	
	/// <summary>
	/// The colored parts.
	/// </summary>
	public UISprite[] MainColorSprites;
	/// <summary>
	/// The secondary colored parts.
	/// </summary>
	public UISprite[] SecondaryColorSprites;
	/// <summary>
	/// The mark sprite.
	/// </summary>
	public UISprite MarkSprite;
	
	
	private float sumUpValue = 0.0f;
	
	private int gainedXP;
	private int challengeSkillID;
	private int currentXPValue;
	private int newXPValue;
	private int currentCoinsValue;
	private int newCoinsValue;
	
	private AudioSource ambientAudioSource;
	private AudioSource normalAudioSource;
	// Use this for initialization
	void Start () {
		AvatarColorSet acs = Utils.getAvatarColorSet(User.getAvatarColorSet());
		int mark = User.getAvatarMark();
		
		//colors and mark
		foreach(UISprite colorUISprite in MainColorSprites)
		{
			colorUISprite.color = acs.primaryColor;
		}
		foreach(UISprite colorUISprite in SecondaryColorSprites)
		{
			colorUISprite.color = acs.secondaryColor;
		}
		
		MarkSprite.spriteName = "avatar_win_layer_4_"+mark;
		MarkSprite.MakePixelPerfect();
		MarkSprite.color = acs.secondaryColor;
		
		// The main camera must carry at least two AudioSources: the first is used for ambient
		// sound, the second for effects.
		AudioSource[] sources = Camera.mainCamera.GetComponents<AudioSource>();
		ambientAudioSource = sources[0];
		normalAudioSource = sources[1];
		
		// One second is taken off here, so the default of 2 makes each count-down last about one
		// second.
		countDownSeconds--;
		
		int iWon = PlayerPrefs.GetInt("ChallengeWon");
		Refresh(iWon);
		if (Utils.GetSoundVolume() > 0) {
			if (iWon > 0)
				ambientAudioSource.PlayOneShot(ambientWinSound);
			else
				ambientAudioSource.PlayOneShot(ambientLoseSound);
		}
		
		// Without challenge data a warning pop-up is shown and no XP or coins are set up or
		// counted; confirming it leads back to MenuHome through onYes.
		GameObject challengeDataObj = GameObject.Find("challengeData");
		if (challengeDataObj == null) {
			Utils.setLoading(false);
			Utils.showPopUp(this.gameObject, "Panel", "ChallengeNotFound", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("ChallengeNotFound"), false);
			enabled = false;
			return;
		}
		
		ChallengeData challengeData = challengeDataObj.GetComponent<ChallengeData>();
		
		// The score of whichever side matches the current user becomes the XP gained.
		if (challengeData.Player1.UserID == User.getID())
			gainedXP = challengeData.GetTotalScore(1);
		else
			gainedXP = challengeData.GetTotalScore(2);
		
		ExpBubbleLabel.text = "+"+gainedXP;
		
		challengeSkillID = challengeData.SkillID;
		
		// Only the icon whose index equals the skill ID is shown.
		for (int i=0; i<skillIcons.Length;i++) {
			if (i == challengeSkillID)
				NGUITools.SetActive(skillIcons[i], true);
			else
				NGUITools.SetActive(skillIcons[i], false);
		}
		
		currentXPValue = 0;
		switch (challengeSkillID) {
			case 0:
				currentXPValue = User.getListening();
				break;
			case 1:
				currentXPValue = User.getReading();
				break;
			case 2:
				currentXPValue = User.getWriting();
				break;
		}
		
		newXPValue = currentXPValue;
		
		UpdateXPBar();
		UpdateXPValue();
		
		if (iWon > 0) {
			gainedCoins = 3;
		} else {
			gainedCoins = 1;
		}
		CoinsBubbleLabel.text = "+"+gainedCoins;
		currentCoinsValue = User.getCredit();
		newCoinsValue = currentCoinsValue;
		
		UpdateCoinsValue();
		
		currentPause = showDataPause;
		blockInput = true;
	}
	
	private void UpdateXPBar() {
		// Example: with a maximum of 200 and a value of 50, fValue is 0.25, giving a bar 192 units
		// wide and a label of 25%.
		float fValue = (float)newXPValue/(float)Utils.challengeMaximumPoints();
		
		if (fValue > 1.0f)
			fValue = 1.0f;
		
		float newXSize = fValue*768.0f;
		
		// A bar narrower than 0.1 units is hidden rather than drawn at zero width.
		if (newXSize > 0.1f) {
			NGUITools.SetActive(XPBar.gameObject, true);
			Vector3 xpBarScale = XPBar.transform.localScale;
			xpBarScale.x = newXSize;
			XPBar.transform.localScale = xpBarScale;
		} else {
			NGUITools.SetActive(XPBar.gameObject, false);
			
		}
	}
	
	private void UpdateXPValue() {
		float fValue = (float)newXPValue/(float)Utils.challengeMaximumPoints();
		
		if (fValue > 1.0f)
			fValue = 1.0f;
		
		XPValue.GetComponent<UILabel>().text = ""+(int)(fValue*100.0f)+"%";
	}
	
	private void UpdateCoinsValue() {
		CoinsValue.GetComponent<UILabel>().text = ""+newCoinsValue;
	}
	
	private void Refresh(int iWon) {
		// Only exactly 1 counts as a win here, while Start picks the win sound for any positive
		// value; negative means a draw and is shown on the lose layout.
		bool bWon = iWon == 1;
		
		NGUITools.SetActive(WinBackground, bWon);
		NGUITools.SetActive(WinAvatar, bWon);
		NGUITools.SetActive(WinBadge, bWon);
		
		NGUITools.SetActive(LoseBackground, !bWon);
		NGUITools.SetActive(LoseAvatar, !bWon);
		NGUITools.SetActive(LoseBadge, !bWon);
		
		//in case of iWon < 0 set Draw instead of Lost
		if (iWon < 0) {
			// The UILocalize component is removed first, or it could overwrite the draw text with
			// the localized lose text.
			DestroyImmediate(LoseBadge.transform.Find("Label").GetComponent<UILocalize>());
			LoseBadge.transform.Find("Label").GetComponent<UILabel>().text = Localization.instance.Get("MenuChallengeDraw");
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch (state) {
			case 0:
				if (!ExpBubbleEnterAnims[0].enabled) {
					foreach (UITweener tween in ExpBubbleEnterAnims) {
						tween.enabled = true;
					}
				}
				
				currentPause -= Time.deltaTime;
				if (currentPause <= 0) {
					state++;
					currentPause = showDataPause;
					
					if (Utils.GetSoundVolume() > 0) {
						normalAudioSource.clip = expSound;
						normalAudioSource.Play();
					}
				}
				break;
			case 1:
			
				//count down XP
				sumUpValue += Time.deltaTime/countDownSeconds*gainedXP;
				int iValue = gainedXP - (int)sumUpValue;
			
				// A gainedXP of 0 finishes this state on the first frame.
				if (iValue <= 0) {
					//Update current XP
					//End
					state++;
					
					sumUpValue = 0.0f;
					newXPValue = currentXPValue + gainedXP;
					ExpBubbleLabel.text = "+0";
					
					foreach (UITweener tween in ExpBubbleLeaveAnims) {
						tween.enabled = true;
					}
					
					if (Utils.GetSoundVolume() > 0) {
						normalAudioSource.Stop();
						normalAudioSource.PlayOneShot(expEndSound);
					}
				} else {
					ExpBubbleLabel.text = "+"+iValue;
					newXPValue = currentXPValue + (int)sumUpValue;
				}
				
				UpdateXPBar();
				
				break;
			// States 2 and 3 wait on the tween callbacks CountXPFinished and PopXPFinished, which
			// each advance state by one.
			case 2:
				//Do nothing currently
				break;
			// This runs every frame while in state 3, so the label and its scale tween are
			// refreshed until PopXPFinished moves on.
			case 3:
				UpdateXPValue();
				XPValue.GetComponent<TweenScale>().enabled = true;
				break;
			case 4:
				//show coins bubble
				if (!CoinsBubbleEnterAnims[0].enabled) {
					foreach (UITweener tween in CoinsBubbleEnterAnims) {
						tween.enabled = true;
					}
				}
				
				currentPause -= Time.deltaTime;
				if (currentPause <= 0) {
					state++;
					currentPause = showDataPause;
				}
				break;
			case 5:
			
				//count down coins
				sumUpValue += Time.deltaTime/countDownSeconds*gainedCoins;
				int iValueCoins = gainedCoins - (int)sumUpValue;
			
				if (iValueCoins <= 0) {
					//Update current coins
					//End
					state++;
					
					sumUpValue = 0.0f;
					newCoinsValue = currentCoinsValue + gainedCoins;
					CoinsBubbleLabel.text = "+0";
					
					foreach (UITweener tween in CoinsBubbleLeaveAnims) {
						tween.enabled = true;
					}
					
					if (Utils.GetSoundVolume() > 0) {
						normalAudioSource.PlayOneShot(coinEndSound);
					}
				} else {
					// The coin sound plays only when the shown number changes, not on every frame.
					if (Utils.GetSoundVolume() > 0 && CoinsBubbleLabel.text != "+"+iValueCoins) {
						normalAudioSource.PlayOneShot(coinSound);
					}
					
					CoinsBubbleLabel.text = "+"+iValueCoins;
					newCoinsValue = currentCoinsValue + (int)sumUpValue;
				}
				break;
			// States 6 and 7 wait on CountCoinsFinished and PopCoinsFinished, in the same way as
			// the XP steps.
			case 6:
				//Do nothing currently
				break;
			case 7:
				UpdateCoinsValue();
				CoinsValue.GetComponent<TweenScale>().enabled = true;
				break;
			// Input stays blocked from Start until the whole sequence has reached this state.
			case 8:
				Debug.Log("BlockInput FALSE!");
				continueButton.SetActiveRecursively(true);
				blockInput = false;
				state++;
				break;
			default:
				break;
		}
	}
	
	public void CountXPFinished() {
		NGUITools.SetActive(ExpBubble, false);
		if (Utils.GetSoundVolume() > 0) {
			normalAudioSource.PlayOneShot(popSound);
		}
		state++;
	}
	
	/// <summary>
	/// Pops the XP finished.
	/// </summary>
	public void PopXPFinished() {
		// The stored skill value is raised only here, after the pop animation; the bar and label
		// above are display only.
		currentPause = 0.5f;
		// A skill ID outside 0 to 2 adds no XP, and Start then shows a bar starting from 0.
		switch (challengeSkillID) {
			case 0:
				User.setListening(User.getListening()+gainedXP);
				break;
			case 1:
				User.setReading(User.getReading()+gainedXP);
				break;
			case 2:
				User.setWriting(User.getWriting()+gainedXP);
				break;
		}
		state++;
	}
	
	/// <summary>
	/// Counts the coins finished.
	/// </summary>
	public void CountCoinsFinished() {
		NGUITools.SetActive(CoinsBubble, false);
		if (Utils.GetSoundVolume() > 0) {
			normalAudioSource.PlayOneShot(popSound);
		}
		state++;
	}
	
	/// <summary>
	/// Pops the coins finished.
	/// </summary>
	public void PopCoinsFinished() {
		// Coins are added to the stored credit only here, after the coin pop animation.
		User.addCredit(gainedCoins);
		state++;
	}
	
	public void Continue () {
		if (!blockInput) {
			blockInput = true;
			Utils.setLoading(true);
			
			int wins = PlayerPrefs.GetInt("RivalWons", 0);
			int loses = PlayerPrefs.GetInt("MineWons", 0);
			
			// With no recorded wins on either side the new-week streak screen is loaded instead.
			if (wins == 0 && loses == 0) {
				StartCoroutine("LoadDelayed", "MenuChallengeShowStreakNewWeek");
			} else {
				StartCoroutine("LoadDelayed", "MenuChallengeShowStreak");
			}
		}
	}
	
	public void onYes(string token) {
		if (token.Equals("ChallengeNotFound")) {
			StartCoroutine("LoadDelayed", "MenuHome");
		}
	}
	
	/// <summary>
	/// The short wait before loading gives the loading indicator time to appear.
	/// </summary>
	IEnumerator LoadDelayed(string NextLevel) {
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
	}
}
