/*
 * Shows the user's level: Awake builds the label's localization key and the badge sprite name from
 * User.getLevel(), and GoHome loads MenuHome after half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MenuLevelTestResult : MonoBehaviour {

	public UILabel levelLabel;
	public UISprite badgeSprite;

	void Awake () {
		if(levelLabel != null){
			levelLabel.text = Localization.instance.Get("MenuLevel" + User.getLevel());
		}

		if(badgeSprite != null){
			badgeSprite.spriteName = "level_badge_" + User.getLevel() + "_big";
			badgeSprite.MakePixelPerfect();
		}
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}

	public void GoHome () {
		Utils.setLoading(true);		
		StartCoroutine("LoadHomeDelayed");
	}
	
	IEnumerator LoadHomeDelayed() {
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel("MenuHome");
	}
}
