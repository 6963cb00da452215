/*
 * Shows ranking lists in four tabs (users, friends, classmates, classroom), each with weekly and
 * monthly sub-tabs. Choosing a tab or sub-tab records the choice in selectedTab or currentSubTab,
 * restyles the tabs, clears the list and calls Server.getRanking. The reply arrives through events
 * hooked in OnEnable and fills the grid with RankingEntry prefabs. Start captures the tab colors
 * from the first tab before the first request, because RefreshTabs reuses those colors.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MenuRanking : MonoBehaviour {
	public GameObject[] tabs;
	public GameObject[] WeeklySubTab;
	public GameObject[] MonthlySubTab;
	public UIGrid entriesRoot;
	public GameObject scrollPanel;
	public GameObject tabsBGWhenNotAcademic;
	private int selectedTab;
	private Color32 normalColor;
	private Color32 hoverColor;
	private Color32 textNormalColor;
	private Color32 textHoverColor;
	private string currentSubTab = "weekly";
	// Use this for initialization;
	void Start () {
		if(GoogleAnalytics.instance) { GoogleAnalytics.instance.LogScreen("Ranking"); }
		
		// These normal colors are read before any tab has been restyled, so they are the colors as
		// set up in the scene.
		UISprite firstTabSprite = tabs[0].transform.Find("bg").GetComponent<UISprite>();
		normalColor = (Color32)firstTabSprite.color;
		
		UILabel firstTabLabel = tabs[0].transform.Find("Label").GetComponent<UILabel>();
		textNormalColor = (Color32)firstTabLabel.color;
		
		// The bg sprite carries two UIButtonColor components: one tweens the sprite and the other
		// the label. Checking tweenTarget tells them apart. If [0] targets bg, then [0].hover is
		// the tab hover color and [1].hover is the text hover color; otherwise the two are
		// swapped.
		UIButtonColor[] buttonColorTarget = firstTabSprite.GetComponents<UIButtonColor>();
		if(buttonColorTarget[0].tweenTarget == firstTabSprite.gameObject) {
			hoverColor = (Color32)buttonColorTarget[0].hover;
			textHoverColor = (Color32)buttonColorTarget[1].hover;
		} else {
			hoverColor = (Color32)buttonColorTarget[1].hover;
			textHoverColor = (Color32)buttonColorTarget[0].hover;
		}
		// The users tab loads first, with the weekly sub-tab.
		Tab0Clicked();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Tab0Clicked() {
		Utils.setLoading(true);
		selectedTab = 0;
		RefreshTabs();
		ClearEntries();
		Server.getRanking("users", currentSubTab);
	}
	
	public void Tab1Clicked() {
		Utils.setLoading(true);
		selectedTab = 1;
		RefreshTabs();
		ClearEntries();
		Server.getRanking("friends", currentSubTab);
	}
	
	public void Tab2Clicked() {
		Utils.setLoading(true);
		selectedTab = 2;
		RefreshTabs();
		ClearEntries();
		Server.getRanking("classmates", currentSubTab);
	}
	
	public void Tab3Clicked() {
		Utils.setLoading(true);
		selectedTab = 3;
		RefreshTabs();
		ClearEntries();
		Server.getRanking("classroom", currentSubTab);
	}

	/// <summary>
	/// Reissues the request for the current tab so that it picks up a changed currentSubTab.
	/// </summary>
	private void ReloadCurrentTab() {
		switch(selectedTab){
		case 0:
			Tab0Clicked();
			break;
		case 1:
			Tab1Clicked();
			break;
		case 2:
			Tab2Clicked();
			break;
		case 3:
			Tab3Clicked();
			break;
		default:
			break;
		}
	}
	
	public void WeeklyClicked() {
		// Clicking the sub-tab that is already active does nothing, which avoids a needless
		// reload.
		if(currentSubTab == "weekly") 
			return;
		
		// In each sub-tab pair, element [0] is shown when that period is selected and element [1]
		// when it is not.
		NGUITools.SetActive(MonthlySubTab[0], false);
		NGUITools.SetActive(MonthlySubTab[1], true);
		NGUITools.SetActive(WeeklySubTab[0], true);
		NGUITools.SetActive(WeeklySubTab[1], false);
		currentSubTab = "weekly";
		ReloadCurrentTab();
	}
	
	public void MonthlyClicked() {
		if(currentSubTab == "monthly")
			return;

		NGUITools.SetActive(WeeklySubTab[0], false);
		NGUITools.SetActive(WeeklySubTab[1], true);
		NGUITools.SetActive(MonthlySubTab[0], true);
		NGUITools.SetActive(MonthlySubTab[1], false);
		currentSubTab = "monthly";
		ReloadCurrentTab();
	}

	private void RefreshTabs() {
		
		// Teachers count as non-academic here, so they see only the first two tabs.
		bool isAcademic = User.getAcademy() != string.Empty && !User.isTeacher();
		
		// The tabs[3] != null check makes the destroy run only once. A destroyed Unity object
		// compares equal to null, and the loop below skips such entries.
		if(!isAcademic && tabs[3] != null){
			DestroyImmediate(tabs[3]);
			DestroyImmediate(tabs[2]);
			NGUITools.SetActive(tabsBGWhenNotAcademic, true);
		}
		
		for(int i = 0; i < tabs.Length; i++) {
			
			if(tabs[i] == null) {
				continue;
			}
			
			UISprite tabSprite = tabs[i].transform.Find("bg").GetComponent<UISprite>();
			UISprite tabShadow = tabs[i].transform.Find("bgShadow").GetComponent<UISprite>();
			UILabel tabLabel = tabs[i].transform.Find("Label").GetComponent<UILabel>();
			UILabel tabLabel2 = null;
			Transform t = tabs[i].transform.Find("Label2");
			if(t != null) {
				tabLabel2 = t.GetComponent<UILabel>();
			}
			UIButtonColor[] buttonColorTarget = tabSprite.GetComponents<UIButtonColor>();
			// The selected tab disables its UIButtonColor tweens so hover effects cannot override
			// the fixed colors. Its collider is turned off so it cannot be clicked again, and its
			// shadow is hidden.
			if(i == selectedTab) {
				// Selected Tab
				foreach(UIButtonColor b in buttonColorTarget) {
					b.enabled = false;
				}
				tabSprite.collider.enabled = false;
				tabSprite.color = hoverColor;
				tabLabel.color = textHoverColor;
				if(tabLabel2 != null) {
					tabLabel2.color = textHoverColor;
					tabLabel2.alpha = 0.5f;
				}
				tabShadow.alpha = 0;
			} else {
				// Not selected tab
				foreach(UIButtonColor b in buttonColorTarget) {
					b.enabled = true;
				}
				tabSprite.collider.enabled = true;
				tabSprite.color = normalColor;
				tabLabel.color = textNormalColor;
				if(tabLabel2 != null) {
					tabLabel2.color = textNormalColor;
					tabLabel2.alpha = 0.5f;
				}
				tabShadow.alpha = 1;
			}
			
			
		}
	}
	
	void OnEnable() {
		FlurryPlugin.removeListener(this.gameObject);
		FlurryPlugin.removeAd();

		// Subscribe to GetRanking events
		Server.getRankingSuccess += GetRankingSuccess;
		Server.getRankingFailed += GetRankingFailed;
	}
	
	void OnDisable() {
		FlurryPlugin.removeListener(this.gameObject);
		FlurryPlugin.removeAd();

		// Unsubscribe to GetRanking events
		Server.getRankingSuccess -= GetRankingSuccess;
		Server.getRankingFailed -= GetRankingFailed;
	}
	
	private void GetRankingSuccess(string result) {
		// The reply must be a JSON array of entries; the cast throws otherwise.
		IList entries = (IList)Json.Deserialize(result);
		
		// No Entries?
		if(entries.Count < 1) {
			Utils.showPopUp(
			this.gameObject,
			"Panel",
			"noRanking",
			"ico_warning",
			Localization.instance.Get("PopUpTitleWarning"),
			Localization.instance.Get("MenuRankingNoEntriesFound"),
			false);
		} else {
			
			for(int i = 0; i < entries.Count; i++) {
				
				IDictionary entry = (IDictionary)entries[i]; 
				
				GameObject newEntry = NGUITools.AddChild(entriesRoot.gameObject, (GameObject)Resources.Load("RankingEntry")); 
				
				RankingEntry script = newEntry.GetComponent<RankingEntry>();
				
				int position = Convert.ToInt32(entry["position"]);
				
				// Entry names start with the rank, so position 7 gives "7_RankingEntry".
				newEntry.name = "" + position + "_RankingEntry";
				script.Init(
					""+Convert.ToInt32(entry["id"]),
					position,
					Convert.ToInt32(entry["color"]),
					Convert.ToInt32(entry["mark"]),
					(string)entry["name"],
					Convert.ToInt32(entry["score"]));
			}
			// The grid is repositioned once, after every entry has been added.
			entriesRoot.Reposition();
			
			UIDraggablePanel dragPanel = scrollPanel.GetComponent<UIDraggablePanel>();
			if(dragPanel != null) {
				// The scroll view is reset to its start, and any SpringPanel is destroyed so that
				// an ongoing spring motion cannot move the panel after the reset.
				dragPanel.repositionClipping = true;
				dragPanel.ResetPosition();
			}
			
			SpringPanel sPanel = scrollPanel.GetComponent<SpringPanel>();
			if(sPanel != null) {
				DestroyImmediate(sPanel);
			}
		}
		// The loading overlay is turned off in both branches, including after the empty-list
		// pop-up.
		Utils.setLoading(false);
	}
	
	private void GetRankingFailed(string errors) {
		Utils.setLoading(false);
		
		Utils.showPopUp(
			this.gameObject,
			"Panel",
			"getRankingFailed",
			"ico_warning",
			Localization.instance.Get("PopUpTitleWarning"),
			errors,
			false);
	}
	
	public void onYes(string token){
		// Confirming a failed or empty ranking leaves for MenuHome.
		if(token.Equals("getRankingFailed") || token.Equals("noRanking")){
			Back();
		}
	}
	
	private void ClearEntries() {
		
		Transform parent = entriesRoot.gameObject.transform;
		
		// Destroying children inside the foreach changes the children being enumerated, so the
		// outer while repeats until no child is left.
		while(parent.GetChildCount() > 0) {
			foreach (Transform child in parent) { 
				DestroyImmediate(child.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Entries are cleared and cached objects dropped before MenuHome is loaded after a 0.2 s
	/// delay.
	/// </summary>
	public void Back() {
		ClearEntries();
		Utils.ClearCacheObjects();
		Utils.setLoading(true);
		StartCoroutine("LoadDelayed", "MenuHome");
	}
	
	private IEnumerator LoadDelayed(string scene) {
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel(scene);
	}
}
