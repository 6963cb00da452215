/*
 * Lets the player review the two candidate themes and the skill of the challenge in the persistent
 * "challengeData" object, and re-roll them for a powerup. ThemesIndexes holds the two offered
 * theme IDs. The ticked checkbox decides which one is written to ThemeID, with the other going to
 * ThemeIDtmp, so Start can restore the pair when the scene opens again. A re-roll first asks the
 * server to spend a powerup, records in afterSpendingPowerups which re-roll is pending and blocks
 * input. putPowerupsSuccess then deducts the powerup locally and performs the re-roll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuChallengeSelect : MonoBehaviour {
	public UICheckbox Theme1CheckBox;
	public UICheckbox Theme2CheckBox;
	public UILabel SkillLabel;
	public UISprite SkillSprite;
	public UILabel PowerupsCount;
	public AudioClip ChangeSound;
	public GameObject TutorialChallengeSelect;
	public UILabel TutorialPowerupsCount;
	
	private ChallengeData challengeData;
	/// <summary>
	/// Powerups charged for each re-roll.
	/// </summary>
	private int randomizePrice = 1;
	/// <summary>
	/// The two offered theme IDs; -1 means none has been drawn yet.
	/// </summary>
	private int[] ThemesIndexes = {-1, -1};
	/// <summary>
	/// 0 when no re-roll is pending, 1 for a theme re-roll and 2 for a skill re-roll; read when the
	/// server answers.
	/// </summary>
	private int afterSpendingPowerups = 0;
	private bool blockInput = false;
	
	void Start () {
		GameObject challengeDataGameObject = GameObject.Find("challengeData");
		if (challengeDataGameObject != null) {
			challengeData = challengeDataGameObject.GetComponent<ChallengeData>();

			UpdatePowerupsCount();

			// ForceRandomizeThemes is a one-shot request: it is deleted as soon as it is read, so
			// only this start is forced.
			int forceRandomize = PlayerPrefs.GetInt("ForceRandomizeThemes", 0);
			PlayerPrefs.DeleteKey("ForceRandomizeThemes");
			
			ThemesIndexes[0] = challengeData.ThemeID;
			ThemesIndexes[1] = challengeData.ThemeIDtmp;
			if (challengeData.ThemeID < 0 || forceRandomize == 1) {
				RandomizeThemes();
			} else {
				ShowThemes();
			}

			if (challengeData.SkillID < 0) {
				RandomizeSkill();
			} else {
				ShowSkill();
			}

			// At most one notice is shown. The tutorial comes first; otherwise a warning appears
			// once GamesPlayedWithoutJokers exceeds 2, which also resets that counter; otherwise a
			// warning appears when the user has no powerups.
			if (PlayerPrefs.GetInt("TutorialChallengeSelect", 0) < 1) {
				NGUITools.SetActive(TutorialChallengeSelect, true);
			} else if (PlayerPrefs.GetInt("GamesPlayedWithoutJokers", 0) > 2) {
				Utils.showPopUp(gameObject, "Panel", "NoPowerupsUsed", "ico_warning",
				                Localization.instance.Get("PopUpTitleWarning"),
				                Localization.instance.Get("MenuChallengeSelectNoPowerupsUsed"),
				                false);
				PlayerPrefs.SetInt("GamesPlayedWithoutJokers", 0);
			} else if (User.getPowerups() < 1) {
				Utils.showPopUp(gameObject, "Panel", "NoPowerups", "ico_warning",
				                Localization.instance.Get("PopUpTitleWarning"),
				                Localization.instance.Get("MenuChallengeSelectNoPowerups"),
				                false);
			}
		}
	}
	
	void Update () {

	}

	void UpdatePowerupsCount() {
		this.PowerupsCount.text = "" + User.getPowerups();
		this.TutorialPowerupsCount.text = this.PowerupsCount.text;
	}

	public void DoChangeThemes() {
		if (!blockInput) {
			// The local balance is checked before asking the server, so a short balance gives a
			// popup and no request.
			if (User.getPowerups() < randomizePrice) {
				Utils.showPopUp(gameObject, "Panel", "NotEnoughPowerUps", "ico_warning",
				                Localization.instance.Get("PopUpTitleWarning"),
				                Localization.instance.Get("MenuChallengeSelectNoPowerups"),
				                false);
				return;
			}

			if (Utils.GetSoundVolume() > 0) {
				Camera.mainCamera.audio.PlayOneShot(ChangeSound);
			}


			Utils.setLoading(true);
			// The local balance is not changed here; putPowerupsSuccess deducts it only after the
			// server accepts.
			Server.PutPowerups(-randomizePrice);
			afterSpendingPowerups = 1;
			blockInput = true;
		}
	}

	public void DoChangeSkill() {
		if (!blockInput) {
			if (User.getPowerups() < randomizePrice) {
				Utils.showPopUp(gameObject, "Panel", "NotEnoughPowerUps", "ico_warning",
				                Localization.instance.Get("PopUpTitleWarning"),
				                Localization.instance.Get("MenuChallengeSelectNoPowerups"),
				                false);
				return;
			}

			if (Utils.GetSoundVolume() > 0) {
				Camera.mainCamera.audio.PlayOneShot(ChangeSound);
			}

			Utils.setLoading(true);
			Server.PutPowerups(-randomizePrice);
			afterSpendingPowerups = 2;
			blockInput = true;
		}
	}
	
	/// <summary>
	/// Draws until each theme differs from the one it replaces, and the second also differs from
	/// the new first, so the loops end only when there are at least two distinct owned IDs.
	/// Example: with owned themes A and B offered as (A, B), the call always gives (B, A).
	/// </summary>
	void RandomizeThemes() {
		int[] ownedIDs = User.GetOwnedThemesIds();

		int random = ThemesIndexes[0];
		while(random == ThemesIndexes[0]) {
			random = ownedIDs[NGUITools.RandomRange(0, ownedIDs.Length-1)];
		}
		ThemesIndexes[0] = random;
		
		random = ThemesIndexes[1];
		while(random == ThemesIndexes[1]
		      || random == ThemesIndexes[0]) {
			random = ownedIDs[NGUITools.RandomRange(0, ownedIDs.Length-1)];
		}
		ThemesIndexes[1] = random;

		// by default, there's always a selected checkbox but we need to check if there was one previously selected
		if (Theme2CheckBox.isChecked) {
			challengeData.ThemeID = ThemesIndexes[1];
			challengeData.ThemeIDtmp = ThemesIndexes[0];
		}
		else {
			challengeData.ThemeID = ThemesIndexes[0];
			challengeData.ThemeIDtmp = ThemesIndexes[1];
		}


		ShowThemes();
	}

	/// <summary>
	/// Both IDs must be keys of the owned-themes dictionary, or the lookup throws
	/// KeyNotFoundException.
	/// </summary>
	void ShowThemes() {
		Dictionary<int, string> ownedThemes = User.GetOwnedThemes();

		UILabel theme1 = Theme1CheckBox.transform.Find("Label").GetComponent<UILabel>();
		UILabel theme2 = Theme2CheckBox.transform.Find("Label").GetComponent<UILabel>();
		
		theme1.text = ownedThemes[ThemesIndexes[0]];
		theme2.text = ownedThemes[ThemesIndexes[1]];
	}

	/// <summary>
	/// Draws until the skill changes; a SkillID of -1 accepts the first draw.
	/// </summary>
	void RandomizeSkill() {
		int currentSkill = challengeData.SkillID;

		while (currentSkill == challengeData.SkillID) {
			currentSkill = NGUITools.RandomRange(0, Utils.challengeSkillsNumber()-1);
		}

		challengeData.SkillID = currentSkill;
		ShowSkill();
	}

	void ShowSkill() {
		// Text and sprite name both come from localization keys. For example, SkillID 2 reads
		// "ChallengeSkill2" and "ChallengeSkill2Sprite".
		SkillLabel.text = Localization.instance.Get("ChallengeSkill" + challengeData.SkillID);
		SkillSprite.spriteName = Localization.instance.Get("ChallengeSkill" + challengeData.SkillID + "Sprite");
		SkillSprite.MakePixelPerfect();
	}

	public void Theme1Selected(bool isSelected) {
		// Calls made while no challenge data is loaded are ignored.
		if (challengeData == null) {
			return;
		}

		// Only the box being ticked writes; the other box being unticked changes nothing.
		if (isSelected) {
			challengeData.ThemeID = ThemesIndexes[0];
			challengeData.ThemeIDtmp = ThemesIndexes[1];
		}
	}
	
	public void Theme2Selected(bool isSelected) {
		if (challengeData == null) {
			return;
		}

		if (isSelected) {
			challengeData.ThemeID = ThemesIndexes[1];
			challengeData.ThemeIDtmp = ThemesIndexes[0];
		}
	}

	/// <summary>
	/// The Server events are static, so each handler added here is removed in OnDisable.
	/// </summary>
	void OnEnable() {
		Server.putPowerupsSuccess += putPowerupsSuccess;
		Server.putPowerupsFailed += putPowerupsFailed;
	}
	
	void OnDisable() {
		Server.putPowerupsSuccess -= putPowerupsSuccess;
		Server.putPowerupsFailed -= putPowerupsFailed;
	}
	
	/// <summary>
	/// Applies the re-roll recorded in afterSpendingPowerups, then clears the pending state and
	/// refreshes the shown count. For example, state 2 deducts one powerup and draws a new skill.
	/// </summary>
	void putPowerupsSuccess(string result) {
		Utils.setLoading(false);
		if (afterSpendingPowerups == 1) {
			User.addPowerups(-randomizePrice);
			RandomizeThemes();
		} else if (afterSpendingPowerups == 2) {
			User.addPowerups(-randomizePrice);
			RandomizeSkill();
		}
		blockInput = false;
		afterSpendingPowerups = 0;
		UpdatePowerupsCount();
	}
	
	/// <summary>
	/// A failed charge drops the pending re-roll without touching the local balance.
	/// </summary>
	void putPowerupsFailed(string errors) {
		Utils.setLoading(false);
		blockInput = false;
		Debug.LogError(errors);
		afterSpendingPowerups = 0;
	}


	/// <summary>
	/// Stores 1 under BackIsSelect before loading the countdown.
	/// </summary>
	public void Submit() {
		if (!blockInput) {
			Utils.setLoading(true);
			PlayerPrefs.SetInt("BackIsSelect", 1);
			StartCoroutine("LoadDelayed", "MenuChallengeCountdown");
			blockInput = true;
		}
	}
	
	/// <summary>
	/// Stores this scene's name under BackToScene before opening the shop.
	/// </summary>
	public void ShowShop() {
		if (!blockInput) {
			Utils.setLoading(true);
			PlayerPrefs.SetString("BackToScene", "MenuChallengeSelect");
			StartCoroutine("LoadDelayed", "MenuShop");
			blockInput = true;
		}
	}

	IEnumerator LoadDelayed(string NextLevel) {
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
	}
}
