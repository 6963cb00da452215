/*
 * Shows one user's profile. Awake hides every panel and moves the content offscreen, and Start
 * takes the first user from a scene object named "userData", captures the tab colors and asks the
 * server for that user by ID. A successful search fills the UserData from JSON, and fillData draws
 * the info view. For the signed-in user, fillData chains a trophies request and then a reports
 * request before tab 0 appears and loading clears; for anyone else, tab 0 appears at once. The
 * search, trophies and reports handlers are bound in OnEnable and unbound in OnDisable, while the
 * friend handlers are bound only around a ToggleFriend request. Load failures raise popups whose
 * tokens make onYes call Back, which removes the userData object and loads the saved return scene
 * after a short delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

public class MenuUserProfile : MonoBehaviour
{
	/// <summary>
	/// Awake parks this panel at x = 2000 so nothing shows while data loads, and ShowTabContent
	/// sets x back to 0.
	/// </summary>
	public Transform innerPanel;
	public GameObject tabsPanel, infoPanel, statsPanel, trophiesPanel;
	
	public UIGrid reportsGrid;
	/// <summary>
	/// Each tab needs children named "bg", "bgShadow" and "Label", which Start and RefreshTabs look
	/// up by name. An entry's index here is the same index used by selectedTab and ShowTabContent.
	/// </summary>
	public GameObject[] tabs;
	public GameObject configLevelButton, configPremiumButton, configAvatarButton, addFriendButton, chatButton;
	public UIDraggablePanel scrollPanel;
	
	public UILabel title;
	public UILabel subtitle;
	public UILabel NameLabel;
	public UILabel SchoolLabel;
	public WebImageDisplay FacebookPicture;
	public UILabel[] LevelLabels;
	public UISprite LevelBadge;
	/// <summary>
	/// Index 0 is reading, 1 is writing and 2 is listening, so this array and ExperiencesBars each
	/// need at least three entries.
	/// </summary>
	public UILabel[] ExperiencesLabels;
	public UISprite[] ExperiencesBars;
	public UILabel HoursPlayed;
	public UISprite WonPercentage;
	public UILabel Won;
	public UILabel Lost;
	public UILabel Total;
	public Avatar avatar;
	
	/// <summary>
	/// Set from the "following" field of the search result and flipped only by FriendSuccess;
	/// ToggleFriend reads it to choose between a delete and a post request.
	/// </summary>
	private bool isFriend = false;
	private UserData userData;
	/// <summary>
	/// Starts at 0, so the first RefreshTabs call in Start highlights the first tab.
	/// </summary>
	private int selectedTab;
	/// <summary>
	/// Start captures these four colors from tab 0 before RefreshTabs first runs. The selected tab
	/// is painted with the hover pair and every other tab with the normal pair.
	/// </summary>
	private Color32 normalColor;
	private Color32 hoverColor;
	private Color32 textNormalColor;
	private Color32 textHoverColor;
    /// <summary>
    /// Start reads this from PlayerPrefs, defaulting to "MenuHome", and Back loads it.
    /// </summary>
    private String backToScene = String.Empty;
	
    void Awake()
    {
        // Loading stays on until a success path finishes or a failure popup is shown.
        Utils.setLoading(true);

        NGUITools.SetActive(tabsPanel, false);
        NGUITools.SetActive(infoPanel, false);
        NGUITools.SetActive(statsPanel, false);
        NGUITools.SetActive(trophiesPanel, false);

        Vector3 pos = innerPanel.localPosition;
        pos.x = 2000;
        innerPanel.localPosition = pos;
    }

    // Use this for initialization
    void Start()
    {
        if(GoogleAnalytics.instance)
        {
            GoogleAnalytics.instance.LogScreen("UserProfile");
        }
        backToScene = PlayerPrefs.GetString("BackToScene", "MenuHome");

        userData = null;

        GameObject data = GameObject.Find("userData");
        if (data != null)
        {
            // Only the first element of the list is shown; an empty list leaves no user, which
            // reaches the not-found popup.
            UserDataList list = data.GetComponent<UserDataList>();
            if (list.elements.Count > 0) userData = list.elements[0];
        }
        
		if (userData == null)
		{
			Utils.setLoading(false);
			Utils.showPopUp(gameObject, "Panel", "userNotFound", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("SearchUserNotFound"), false);	
		}
		else
		{
            // The colors are read before RefreshTabs repaints any tab, so they hold tab 0's
            // unselected look.
            UISprite bg = tabs[0].transform.Find("bg").GetComponent<UISprite>();
            normalColor = bg.color;

            UILabel label = tabs[0].transform.Find("Label").GetComponent<UILabel>();
            textNormalColor = label.color;

            // The bg must carry at least two UIButtonColor components, one tweening the bg and one
            // the label. Whichever one targets the bg supplies the background hover color, and the
            // other supplies the text hover color.
            UIButtonColor[] bgColors = bg.GetComponents<UIButtonColor>();
            if (bgColors[0].tweenTarget == bg.gameObject)
            {
                hoverColor = bgColors[0].hover;
                textHoverColor = bgColors[1].hover;
            }
            else
            {
                hoverColor = bgColors[1].hover;
                textHoverColor = bgColors[0].hover;
            }

			RefreshTabs();
			
			// The reply arrives through the events bound in OnEnable, which Unity runs before
			// Start, so the handlers are in place before the request goes out.
			Server.SearchUserByID(userData.UserID);
		}
	}
	
	void OnEnable()
	{
		FlurryPlugin.removeListener(gameObject);
		FlurryPlugin.removeAd();
		
		Server.searchUserSuccessEvent += onSearchUserSuccess;
		Server.searchUserFailedEvent += onSearchUserFailed;
		Server.getTrophiesSuccess += onGetTrophiesSuccess;
		Server.getTrophiesFailed += onGetTrophiesFailed;
		Server.getReportsSuccess += onGetReportsSuccess;
		Server.getReportsFailed += onGetReportsFailed;
	}
	
	void OnDisable()
	{
		FlurryPlugin.removeListener(gameObject);
		FlurryPlugin.removeAd();
		
		Server.searchUserSuccessEvent -= onSearchUserSuccess;
		Server.searchUserFailedEvent -= onSearchUserFailed;
		Server.getTrophiesSuccess -= onGetTrophiesSuccess;
		Server.getTrophiesFailed -= onGetTrophiesFailed;
		Server.getReportsSuccess -= onGetReportsSuccess;
		Server.getReportsFailed -= onGetReportsFailed;
		// The friend handlers are removed here too, in case the object is disabled while a friend
		// request is pending; removing a handler that is not bound does nothing.
		Server.postFriendSuccess -= FriendSuccess;
		Server.postFriendFailed -= FriendFailed;
		Server.deleteFriendSuccess -= FriendSuccess;
		Server.deleteFriendFailed -= FriendFailed;
	}
	
	private void onSearchUserSuccess(string result)
	{
		IList arrayResult =  Json.Deserialize(result) as IList;
				
		if (arrayResult.Count < 1)
		{
			Utils.setLoading(false);
			Utils.showPopUp(gameObject, "Panel", "searchUserFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("SearchUserNotFound"), false);	
		}
		else
		{
            // Only the first array element is used. Numbers pass through Convert.ToInt32 so that
            // any numeric type the parser produced becomes an int.
            IDictionary item = (IDictionary)arrayResult[0];
			isFriend = (bool)item["following"];
			// The id is kept as a string; ToggleFriend later parses it back with Int32.Parse.
			userData.UserID = "" + Convert.ToInt32(item["id"]);
			userData.FacebookID = (string)item["uid"];
			userData.Name = (string)item["name"];
			userData.ColorSet = Convert.ToInt32(item["color"]);
			userData.Mark = Convert.ToInt32(item["mark"]);
			userData.Level = Convert.ToInt32(item["level"]);
			userData.Provider = (string)item["provider"];
			
			IDictionary experience = (IDictionary)item["experience"];
			userData.ReadingPercentage = Convert.ToInt32(experience["reading"]);
			userData.WritingPercentage = Convert.ToInt32(experience["writing"]);
			userData.ListeningPercentage = Convert.ToInt32(experience["listening"]);
			
			// Reset first, so a null classroom leaves the school empty instead of keeping an
			// earlier value.
			userData.School = string.Empty;			
			IDictionary classRoom = (IDictionary)item["classroom"];
            if (classRoom != null)
                userData.School = (string)classRoom["name"];
            
			// Integer division truncates, so 7199 seconds shows as 1 hour.
			userData.HoursPlayed = Convert.ToInt32(item["seconds_played"]) / 3600;
			userData.GamesWon = Convert.ToInt32(item["games_won"]);
			userData.GamesLost = Convert.ToInt32(item["games_lost"]);
			
			fillData();
		}
	}
	
	private void onSearchUserFailed(string errors)
	{
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "searchUserFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);				
	}
	
	public void Tab0Clicked()
	{
		selectedTab = 0;
		RefreshTabs();
		ShowTabContent(0);
	}
	
	public void Tab1Clicked()
	{
		selectedTab = 1;
		RefreshTabs();
		ShowTabContent(1);		
	}

    public void Tab2Clicked()
    {
        selectedTab = 2;
        RefreshTabs();
        ShowTabContent(2);
    }
	
	/// <summary>
	/// The selected tab has its color tweens and collider turned off, so hovering or clicking it
	/// again changes nothing. It is painted with the hover colors and its shadow is hidden. Every
	/// other tab gets its tweens, collider, normal colors and shadow back.
	/// </summary>
	private void RefreshTabs()
	{
		for(int i=0;i<tabs.Length;i++)
		{
            UISprite bg = tabs[i].transform.Find("bg").GetComponent<UISprite>();
            UISprite bgShadow = tabs[i].transform.Find("bgShadow").GetComponent<UISprite>();
            UILabel label = tabs[i].transform.Find("Label").GetComponent<UILabel>();

            UIButtonColor[] buttonColors = bg.GetComponents<UIButtonColor>();

            if (i == selectedTab)
            {
                foreach (UIButtonColor bc in buttonColors)
                    bc.enabled = false;

                bg.collider.enabled = false;
                bg.color = hoverColor;

                label.color = textHoverColor;

                bgShadow.alpha = 0f;
            }
            else
            {
                foreach (UIButtonColor bc in buttonColors)
                    bc.enabled = true;

                bg.collider.enabled = true;
                bg.color = normalColor;

                label.color = textNormalColor;

                bgShadow.alpha = 1f;
            }
		}
	}
	
	private void fillData()
	{
        NGUITools.SetActive(tabsPanel, true);
        NGUITools.SetActive(infoPanel, true);
        
        // The string ID is compared with the signed-in user's ID. The result sets the titles, the
        // trophies tab visibility and whether trophies and reports are requested.
        bool sameUser = (userData.UserID == User.getID());
		if (sameUser)
		{
			title.text = Localization.instance.Get("MenuUserProfileMineTitle");
			subtitle.text = Localization.instance.Get("MenuUserProfileMineSubtitle");
		}
		else
		{
            title.text = Localization.instance.Get("MenuUserProfileTitle");
            subtitle.text = Localization.instance.Get("MenuUserProfileSubtitle");

            // The trophies tab is found by its child name and hidden on other users' profiles.
            GameObject trophiesTab = tabsPanel.transform.Find("2_Trophies").gameObject;
            NGUITools.SetActive(trophiesTab, false);
		}

		NameLabel.text = userData.Name;
        SchoolLabel.text = userData.School;
		
		if (userData.IsFacebook())
		{   
			// A 136 by 136 picture is requested from the Facebook Graph endpoint for the user's
			// FacebookID.
			FacebookPicture.imageUrl = "http://graph.facebook.com/" + userData.FacebookID + "/picture?width=136&height=136";
			FacebookPicture.Refresh();
		}
        
        // A negative level falls back to UserData.LEVELS[0]. The number builds both the
        // localization key and the sprite name, so level 2 gives "MenuChallengeReadyLevel2" and
        // "level_badge_2_big".
        int finalLevel = (userData.Level < 0) ? UserData.LEVELS[0] : userData.Level;
		
		string challengeLevel = Localization.instance.Get("MenuChallengeReadyLevel" + finalLevel);
		foreach(UILabel label in LevelLabels)
            label.text = challengeLevel.ToUpper();
		
		LevelBadge.spriteName = "level_badge_" + finalLevel + "_big"; 
		
		HoursPlayed.text = "" + userData.HoursPlayed + "h";
		
		int totalGames = userData.GamesWon + userData.GamesLost;
		// The fill is a ratio from 0 to 1; for example 3 won and 1 lost gives 0.75. With no games
		// played it is 0, which avoids dividing by zero.
		WonPercentage.fillAmount = (totalGames > 0) ? ((float) userData.GamesWon / (float) totalGames) : 0;
		Won.text = "" + userData.GamesWon;
		Lost.text = "" + userData.GamesLost;
		Total.text = "" + totalGames;

        AvatarColorSet set = Utils.getAvatarColorSet(userData.ColorSet);
        avatar.primaryColor = set.primaryColor;
        avatar.secondaryColor = set.secondaryColor;
        avatar.markIndex = userData.Mark;
		avatar.RefreshNow();
		
		// On the user's own profile loading stays on through the trophies and reports requests,
		// and onGetReportsSuccess finally shows tab 0 and clears it.
		if (sameUser)
			Server.GetTrophies();
		else
		{
			ShowTabContent(0);
			Utils.setLoading(false);
		}
	}

	private void onGetTrophiesSuccess(string result)
	{
		IList arrayResult =  Json.Deserialize(result) as IList;
	
		if (arrayResult != null)
		{
            for (int i = 0; i < arrayResult.Count; i++)
			{
                IDictionary item = (IDictionary)arrayResult[i];
				
				// Each trophy is instantiated from the "TrophyEntry" resource as a child of
				// trophiesPanel, whose UIGrid lays the entries out.
				GameObject trophyGO = NGUITools.AddChild(trophiesPanel, (GameObject)Resources.Load("TrophyEntry"));
				TrophyEntry trophy = trophyGO.GetComponent<TrophyEntry>();
                // The two-digit pad turns 3 into "03", so child names sort in list order for up to
                // 100 entries.
                trophyGO.name = "" + i.ToString("00") + "_TrophyEntry";
				
				string name = (string)item["name"];
				string description = (string)item["description"];
				bool isChecked = (bool)item["is_checked"];
				
				trophy.Init(name, description, isChecked);
			}
			trophiesPanel.GetComponent<UIGrid>().repositionNow = true;
		}
		
		// Reports are requested even when the trophies reply is not a list, so the chain still
		// reaches onGetReportsSuccess.
		Server.GetReports ();	
	}

	private void onGetTrophiesFailed(string errors)
	{	
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "getTrophiesFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);	
	}
	
	private void onGetReportsSuccess(string result)
	{
		IList arrayResult =  Json.Deserialize(result) as IList;
		
		if (arrayResult != null)
		{
            for (int i = 0; i < arrayResult.Count; i++)
			{
                IDictionary item = (IDictionary)arrayResult[i];
				
				GameObject reportGO = NGUITools.AddChild(reportsGrid.gameObject, (GameObject)Resources.Load("UserProfileReportEntry"));
				UserProfileReportEntry report = reportGO.GetComponent<UserProfileReportEntry>();
				reportGO.name = "" + i.ToString("00") + "_UserProfileReportEntry";
				
				// ParseExact needs exactly this shape, with three fractional digits and a trailing
				// Z; any other text throws FormatException.
				DateTime startsAt = DateTime.ParseExact((string)item["starts_at"],"yyyy-MM-ddTHH:mm:ss.fffZ",CultureInfo.InvariantCulture);
                
				// A current language name containing "spanish", in any case, picks Spanish
				// formatting; everything else uses US English.
				String istr = "en-US";
				if (Localization.instance.currentLanguage.ToLower().Contains("spanish"))
					istr = "es-ES";
				
				// The "m" specifier is the month-day pattern, so the entry shows the month name
				// and day in the chosen culture without the year.
				string startsAtStr = String.Format(new CultureInfo(istr),"{0:m}",startsAt);
				string title = Localization.instance.Get("UserProfileReportEntryWeeklyReport");
				string url = (string)item["url"];
				
				report.Init(startsAtStr, title, url);
			}
            reportsGrid.repositionNow = true;
		}
		
		// This ends the own-profile chain started in fillData.
		ShowTabContent(0);
		Utils.setLoading(false);
	}
	
	private void onGetReportsFailed(string errors)
	{	
        Utils.setLoading(false);
        Utils.showPopUp(gameObject, "Panel", "getReportsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
	}	
	
	/// <summary>
	/// Any index other than 0 or 1 shows the trophies panel. Tab 0 also sets up the owner or
	/// visitor buttons and the experience bars. The scroll view is reset after every switch.
	/// </summary>
	private void ShowTabContent(int index)
	{	
		Vector3 pos = innerPanel.localPosition;
		pos.x = 0;
		innerPanel.localPosition = pos;
		
		if (index == 0)
		{
			NGUITools.SetActive(infoPanel, true);
            NGUITools.SetActive(statsPanel, false);
            NGUITools.SetActive(trophiesPanel, false);

            bool sameUser = userData.UserID == User.getID();
            if (sameUser)
            {
                NGUITools.SetActive(tabsPanel, true);
                RefreshPremiumButton();
                NGUITools.SetActive(addFriendButton, false);
                NGUITools.SetActive(chatButton, false);
            }
            else
            {
                RefreshFriendButton();

                NGUITools.SetActive(configPremiumButton, false);
                NGUITools.SetActive(configLevelButton, false);
                // On other users' profiles the avatar button keeps showing but cannot be clicked,
                // and its subtitle is hidden.
                configAvatarButton.collider.enabled = false;
                NGUITools.SetActive(configAvatarButton.transform.Find("Subtitle").gameObject, false);
            }

			int[] experiences = new int[3];
			experiences[0] = userData.ReadingPercentage;
            experiences[1] = userData.WritingPercentage;
            experiences[2] = userData.ListeningPercentage;
            
			for(int i=0;i<experiences.Length;i++)
			{
                // Each value is scaled against Utils.challengeMaximumPoints(). For example, 50 of
                // 200 gives a factor of 0.25, the label "25%" and a bar width of 768 × 0.25 = 192.
                float factor = (float)experiences[i] / (float)Utils.challengeMaximumPoints();
                int percentage = (int) (100 * factor);
                
                ExperiencesLabels[i].text = percentage + "%";
                
                // A bar at zero percent or less is destroyed outright. On later calls, Unity's
                // overloaded null check sees the destroyed bar as null and skips it.
                if (percentage > 0)
                {
                    float maxScaleX = 768;
                    float scaleX = maxScaleX * factor;
                    
                    ExperiencesBars[i].transform.localScale = new Vector3(scaleX, ExperiencesBars[i].transform.localScale.y, ExperiencesBars[i].transform.localScale.z);
                }
                else if (ExperiencesBars[i] != null)
                {
                    DestroyImmediate(ExperiencesBars[i].gameObject);
                }
			}
		}
		else if (index == 1)
		{
            NGUITools.SetActive(infoPanel, false);
            NGUITools.SetActive(statsPanel, true);
            NGUITools.SetActive(trophiesPanel, false);
		}
		else
		{
            NGUITools.SetActive(infoPanel, false);
            NGUITools.SetActive(statsPanel, false);
            NGUITools.SetActive(trophiesPanel, true);
		}
	
		scrollPanel.repositionClipping = true;
		scrollPanel.ResetPosition();
		// The SpringPanel is destroyed so a spring motion still running cannot move the panel that
		// ResetPosition just placed.
		SpringPanel sp = scrollPanel.GetComponent<SpringPanel>();
		if (sp != null)
		{
			DestroyImmediate(sp);
		}	
	}

	/// <summary>
	/// The "Icon/add" and "Icon/remove" children and the "Title" label are switched by isFriend.
	/// </summary>
	private void RefreshFriendButton()
	{
		if (isFriend)
		{
			NGUITools.SetActive(addFriendButton.transform.Find("Icon/add").gameObject, false);
			NGUITools.SetActive(addFriendButton.transform.Find("Icon/remove").gameObject, true);
            addFriendButton.transform.Find("Title").GetComponent<UILabel>().text = Localization.instance.Get("MenuUserProfileFriend");
		}
		else
		{
            NGUITools.SetActive(addFriendButton.transform.Find("Icon/add").gameObject, true);
			NGUITools.SetActive(addFriendButton.transform.Find("Icon/remove").gameObject, false);
            addFriendButton.transform.Find("Title").GetComponent<UILabel>().text = Localization.instance.Get("MenuUserProfileNotFriend");
		}
	}

	// Update is called once per frame
	void Update()
	{
	}
	
	/// <summary>
	/// The four failure tokens that Start and the load handlers pass to Utils.showPopUp all lead to
	/// Back. Any other token, such as "removeFriendError", does nothing here.
	/// </summary>
	public void onYes(string token)
	{
		if (token.Equals("userNotFound"))
		{
			Back();
		}
		else if (token.Equals("searchUserFailed"))
		{
			Back();
		}
		else if (token.Equals("getTrophiesFailed"))
		{
			Back();
		}
		else if (token.Equals("getReportsFailed"))
		{
			Back();
		}
	}

    public void ShowAvatarConfig()
    {
        // This scene's name is stored under "AvatarNextScene" before MenuAvatar loads.
        PlayerPrefs.SetString("AvatarNextScene", "MenuUserProfile");
        Utils.setLoading(true);

        NGUITools.SetActive(tabsPanel, false);
        NGUITools.SetActive(infoPanel, false);
        NGUITools.SetActive(statsPanel, false);
        NGUITools.SetActive(trophiesPanel, false);

        // The coroutine is started by name, so it receives the scene name as its single argument.
        StartCoroutine("LoadDelayed", "MenuAvatar");
    }

    public void ShowLevelConfig()
    {
        // The picture and panels stay hidden while the level popup is open, and onLevelChanged
        // brings back the picture and tab 0.
        NGUITools.SetActive(FacebookPicture.gameObject, false);
        NGUITools.SetActive(tabsPanel, false);
        NGUITools.SetActive(infoPanel, false);
        NGUITools.SetActive(statsPanel, false);
        NGUITools.SetActive(trophiesPanel, false);

		Utils.showChangeLevelPopUp(gameObject);
    }
	
	public void ShowChat()
    {
        PlayerPrefs.SetString("ChatBackScene", "MenuUserProfile");
        StartCoroutine("LoadDelayed", "MenuChat");
    }
	
	/// <summary>
	/// Both the add and remove events are bound to the same handlers, once however often it is
	/// tapped, and whichever one fires unbinds all four, so one request leaves no handlers behind.
	/// </summary>
	public void ToggleFriend()
	{	
		Server.postFriendSuccess -= FriendSuccess;
		Server.postFriendFailed -= FriendFailed;
		Server.deleteFriendSuccess -= FriendSuccess;
		Server.deleteFriendFailed -= FriendFailed;

		Server.postFriendSuccess += FriendSuccess;
		Server.postFriendFailed += FriendFailed;
		
		Server.deleteFriendSuccess += FriendSuccess;
		Server.deleteFriendFailed += FriendFailed;
			
		if (isFriend)
		{
			// UserID holds the integer id written by onSearchUserSuccess, so it parses back to the
			// same number.
			Server.DeleteFriend(Int32.Parse(userData.UserID));
		}
		else 
		{
			Server.PostFriend(Int32.Parse(userData.UserID));
		}
	}
	
	private void FriendSuccess(string result)
	{
		Server.postFriendSuccess -= FriendSuccess;
		Server.postFriendFailed -= FriendFailed;
		
		Server.deleteFriendSuccess -= FriendSuccess;
		Server.deleteFriendFailed -= FriendFailed;
		
		// The flag flips only on success; after a failure the button keeps its previous state.
		isFriend = !isFriend;
		RefreshFriendButton();
	}
	
	private void FriendFailed(string errors)
	{
		Server.postFriendSuccess -= FriendSuccess;
		Server.postFriendFailed -= FriendFailed;
		
		Server.deleteFriendSuccess -= FriendSuccess;
		Server.deleteFriendFailed -= FriendFailed;
		
		// Add and remove failures share the "removeFriendError" token, which onYes does not
		// handle, so closing this popup does not navigate away.
		Utils.showPopUp(gameObject, "Panel", "removeFriendError", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);	
	}

	public void PremiumButtonClicked()
	{
		bool isPremium = User.isPremium();

		// Premium users get an informational popup. Everyone else is sent to shop tab 3, with
		// BackToScene set so the shop can return here.
		if (isPremium)
		{
			string text = Localization.instance.Get("PopUpPremiumSince");
			text = String.Format(text, "90", "12/12/2013", "24");
			
			Utils.showPopUp(gameObject, "Panel", "RemainingPremium", "ico_premium", " " + Localization.instance.Get("MenuUserProfilePremiumTitle"), text, false);
		}
		else
		{
            PlayerPrefs.SetString("BackToScene", "MenuUserProfile");
            PlayerPrefs.SetInt("SelectedShopTab", 3);
            StartCoroutine("LoadDelayed", "MenuShop");
		}
	}

    private void RefreshPremiumButton()
    {
        bool isPremium = User.isPremium();

        // The children "badge", "title" and "subtitle" are looked up by name and set according to
        // User.isPremium().
        UISprite badge = configPremiumButton.transform.Find("badge").GetComponent<UISprite>();
        UILabel title = configPremiumButton.transform.Find("title").GetComponent<UILabel>();
        UILabel subtitle = configPremiumButton.transform.Find("subtitle").GetComponent<UILabel>();

        if (isPremium)
        {
            badge.spriteName = "user_profile_premium_icon";

            title.text = Localization.instance.Get("MenuUserProfilePremiumTitle");
            subtitle.text = Localization.instance.Get("MenuUserProfilePremiumSubTitle");
        }
        else
        {
            badge.spriteName = "user_profile_premium_icon_off";

            title.text = Localization.instance.Get("MenuUserProfileNotPremiumTitle");
            subtitle.text = Localization.instance.Get("MenuUserProfileNotPremiumSubTitle");
        }
    }

	/// <summary>
	/// The label text and badge sprite are built the same way as in fillData. userData.Level is not
	/// changed here.
	/// </summary>
	public void onLevelChanged(Int32 index)
	{
		string challengeLevel = Localization.instance.Get("MenuChallengeReadyLevel" + index);
		foreach(UILabel label in LevelLabels)
            label.text = challengeLevel.ToUpper();
		
		LevelBadge.spriteName = "level_badge_" + index + "_big"; 
		
        NGUITools.SetActive(FacebookPicture.gameObject, true);
		ShowTabContent(0);
	}
	
	public void Back()
	{
        // The key is deleted so the next time Start runs it falls back to "MenuHome" unless
        // another scene sets it again.
        PlayerPrefs.DeleteKey("BackToScene");

        NGUITools.SetActive(FacebookPicture.gameObject, false);

        // The userData object is destroyed, so the next profile scene will not read this user.
        GameObject data = GameObject.Find("userData");
        if (data != null)
            DestroyImmediate(data);

        NGUITools.SetActive(tabsPanel, false);
        NGUITools.SetActive(infoPanel, false);
        NGUITools.SetActive(statsPanel, false);
        NGUITools.SetActive(trophiesPanel, false);

        Utils.setLoading(true);
        StartCoroutine("LoadDelayed", backToScene);
	}

    private IEnumerator LoadDelayed(string scene)
    {
        // The 0.2 second wait lets the hidden panels and loading state render before
        // Application.LoadLevel replaces the scene.
        yield return new WaitForSeconds(0.2f);
        Application.LoadLevel(scene);
    }
}
