/*
 * Runs the home screen: Start settles tutorials and ads, then starts a server chain that fills a
 * grid with match buttons. The chain goes from championships to class challenges (only when the
 * user has an academy) and then to tournaments. Every failure handler still calls the next step,
 * so the match list loads even after a failed request. Handlers are attached in OnEnable and
 * removed in OnDisable. The loading state raised in Awake is cleared when the tournament step ends
 * or when a failure handler runs. activeTournaments, counted from each tournament reply, gates
 * NewChallenge.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MenuHome : MonoBehaviour {

	public UIGrid buttonsGrid;
	
	public GameObject bannerPlaceHolder;

	public HomeTop homeTop;

	/// <summary>
	/// The button that is currently flipped open. OnFlip flips it back when a different button
	/// flips, so the previously open one closes.
	/// </summary>
	private FlipOnY activeTournamentButton;

	/// <summary>
	/// Set in Start for non-premium users with a positive ShowInterSitial preference. While it is
	/// true, getTournamentsSuccess leaves the next notification to flurry_adClosed, which
	/// OwnInterstitialSeen also calls.
	/// </summary>
	private bool showingIntersitial;

	public TutorialScreen TutorialHomeNewGame;
	public TutorialScreen TutorialHomeChampionships;

	void Awake(){
		Utils.setLoading(true);
	}
	
	void Start () {

		// The first-run tutorial opens while its preference is still below 1. TutorialSeen reacts
		// to this token by starting a new challenge.
		if(PlayerPrefs.GetInt("TutorialHomeNewGame",0) < 1){
			NGUITools.SetActive(TutorialHomeNewGame.gameObject, true);
			TutorialHomeNewGame.Init(gameObject, "TutorialHomeNewGame");
		}		

		if(GoogleAnalytics.instance)
		{
			GoogleAnalytics.instance.LogScreen("Home");
		}
		
		GCMManager.Instance.RegisterGCM();
		
		// Premium users skip all ads and go straight to the championships tutorial check.
		// Non-premium users start with the banner placeholder hidden until flurry_adLoaded shows
		// it.
		if (!User.isPremium()) {
			
			NGUITools.SetActive(bannerPlaceHolder, false);
			
			// A positive value asks for one interstitial this visit. The key is deleted below
			// whichever path runs, so the next visit takes the banner path unless the key is set
			// again.
			showingIntersitial = PlayerPrefs.GetInt("ShowInterSitial",0) > 0;
			
			if (showingIntersitial) {
				
				// When RandomRange returns 0, the own premium-offer interstitial is shown;
				// otherwise Flurry is asked for one. On this path the championships tutorial waits
				// for flurry_adClosed.
				if(NGUITools.RandomRange(0,1) == 0){
					Utils.showBecomePremiumInterstitial(this.gameObject);
				}else{
					FlurryPlugin.getAd("Interstitial");
				}				
				
			} else {				
				FlurryPlugin.getAd("Banner");	
				ShowChampionshipsTutorialIfNeeded();
			}
			
		} else {			
			ShowChampionshipsTutorialIfNeeded();
		}

		PlayerPrefs.DeleteKey("ShowInterSitial");

		// These clears run before Server.GetChampionships, which starts the chain that refills the
		// tournament data.
		Utils.ClearTempPreferences();
		Utils.ClearCacheObjects();
		Utils.ClearTournamentUsersCache();
		Server.GetChampionships();
	}

	void ShowChampionshipsTutorialIfNeeded(){
		// Opens only after the new-game tutorial is done, and only once. The preference is set to
		// 1 as soon as the screen opens, not when it closes.
		if(PlayerPrefs.GetInt("TutorialHomeNewGame",0) > 0 && PlayerPrefs.GetInt("TutorialHomeChampionships",0) < 1){
			NGUITools.SetActive(TutorialHomeChampionships.gameObject, true);
			PlayerPrefs.SetInt("TutorialHomeChampionships", 1);
		}
	}

	/// <summary>
	/// Only the new-game tutorial has a follow-up. It goes through NewChallenge, so the same
	/// active-match limits apply as for the button.
	/// </summary>
	public void TutorialSeen(string token){
		if(token == "TutorialHomeNewGame"){
			NewChallenge();
		}
	}


	void Update () {
		
	}
	
	void OnEnable(){
		FlurryPlugin.addListener(this.gameObject);
		Server.getChampionshipsSuccess += getChampionshipsSuccess;
		Server.getChampionshipsFailed += getChampionshipsFailed;
		Server.getTournamentsSuccessEvent += getTournamentsSuccess;
		Server.getTournamentsFailedEvent += getTournamentsFailed;		
		Server.deleteTournamentSuccess += deleteTournamentSuccess;

		// Class-challenge handlers are attached only for users with an academy. OnDisable repeats
		// the same test so it removes what was attached here.
		if(User.getAcademy() != string.Empty){
			Server.getAcademicChallengesSuccessEvent += getAcademicChallengesSuccess;
			Server.getAcademicChallengesFailedEvent += getAcademicChallengesFailed;
		}
	}

	void OnDisable () {
		FlurryPlugin.removeListener(this.gameObject);
		FlurryPlugin.removeAd();
		
		Server.getChampionshipsSuccess -= getChampionshipsSuccess;
		Server.getChampionshipsFailed -= getChampionshipsFailed;
		Server.getTournamentsSuccessEvent -= getTournamentsSuccess;
		Server.getTournamentsFailedEvent -= getTournamentsFailed;
		Server.deleteTournamentSuccess -= deleteTournamentSuccess;

		if(User.getAcademy() != string.Empty){
			Server.getAcademicChallengesSuccessEvent -= getAcademicChallengesSuccess;
			Server.getAcademicChallengesFailedEvent -= getAcademicChallengesFailed;
		}

		// The championship countdown shown by homeTop is saved whenever the screen is left.
		PlayerPrefs.SetFloat("TournamentRemainingSeconds", homeTop.GetRemainingSeconds());
	}

	/// <summary>
	/// Reset and recounted in getTournamentsSuccess and lowered by deleteTournamentSuccess.
	/// NewChallenge refuses a new match at 10 active matches without premium, or 50 with it.
	/// </summary>
	private int activeTournaments = 0;
	private int maxActiveTournamentsForNonPremium = 10;
	private int maxActiveTournamentsForPremium = 50;
	
	private void deleteTournamentSuccess(string result){
		activeTournaments--;
	}

	private void getChampionshipsSuccess(string result){
		// The reply is a JSON list. Element 0 is the current championship: it supplies
		// remaining_time for homeTop and an optional promotions list, of which only the first
		// entry is used. Element 1, when present, is the previous championship; its won, lost and
		// tied counts go to the end-of-championship popup.
		IList resultList = (IList) Json.Deserialize(result);

		if(resultList.Count > 0){

			IDictionary tournament = (IDictionary) resultList[0];
			
			homeTop.SetRemainingSeconds(Convert.ToInt64(tournament["remaining_time"]));
			IList promotions = (IList) tournament["promotions"];

			if(promotions != null && promotions.Count > 0){
				homeTop.SetPromotion((IDictionary) promotions[0]);				
			}

			if(resultList.Count > 1){
				IDictionary lastChampionship = (IDictionary) resultList[1];
				
				int lastTournamentWins = Convert.ToInt32(lastChampionship["won"]);
				int lastTournamentLoses = Convert.ToInt32(lastChampionship["lost"]);
				int lastTournamentTies = Convert.ToInt32(lastChampionship["tied"]);
				Utils.showEndChampionshipPopUp(lastTournamentWins, lastTournamentLoses, lastTournamentTies);
			}		
		}

		// Both championship handlers continue the chain here, so matches load whichever way the
		// championship request ends.
		if(User.getAcademy() != string.Empty){
			Server.GetAcademicChallenges();
		}else{
			Server.GetTournaments();
		}
	}

	private void getChampionshipsFailed(string errors){
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "getChampionshipsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , errors, false);

		if(User.getAcademy() != string.Empty){
			Server.GetAcademicChallenges();
		}else{
			Server.GetTournaments();
		}
	}

	private bool refreshingTournamentList = false;

	public void RefreshTournamentsList(){
		if( buttonsGrid.transform.childCount < 2 ){ //We dont want to refresh if we just didnt load the tournaments yet
			return;
		}

		// A refresh already running is ignored. The flag is cleared by both tournament handlers
		// and by the class-challenge failure handler.
		if(!refreshingTournamentList) {

			refreshingTournamentList = true;
			
			Utils.setLoading(true);

			// Children are destroyed from the last one down to index 1, so the grid's first child
			// stays. DestroyImmediate removes them at once rather than at frame end.
			for (int i = buttonsGrid.transform.GetChildCount()-1; i > 0 ; i--){
				DestroyImmediate(buttonsGrid.transform.GetChild(i).gameObject);
			}

			if(User.getAcademy() != string.Empty){
				Server.GetAcademicChallenges();
			}else{
				Server.GetTournaments();
			}
		}
	}
	
	private void getTournamentsSuccess(string result){
		IList resultList = (IList) Json.Deserialize(result);
		// Counted again from each list, so a refresh does not add the same matches twice.
		activeTournaments = 0;

		// There is one bucket per section type, 1 to 4. Buttons are added bucket by bucket, so
		// section 1 matches come first among the match buttons.
		List<List<IDictionary>> sortedTournaments = new List<List<IDictionary>>();
		sortedTournaments.Add(new List<IDictionary>());
		sortedTournaments.Add(new List<IDictionary>());
		sortedTournaments.Add(new List<IDictionary>());
		sortedTournaments.Add(new List<IDictionary>());
		
		if(resultList.Count > 0){
			for (int i=0; i < resultList.Count; i++) {
				IDictionary tournament = (IDictionary) resultList[i];
				
				string tournamentStatus = (string)tournament["status"];
				
				// For an inactive match, the other player is the owner. When the owner's name
				// equals the current user's name (ignoring case), the joined user is taken
				// instead. That name is recorded as hidden.
				if(tournamentStatus.Equals("inactive")){
					IDictionary update = (IDictionary) tournament["owner"];
					string otherPlayerName = (string)update["name"];
					
					if(otherPlayerName.ToLower().Equals(User.getName().ToLower())){
						IDictionary joinedUser = (IDictionary) tournament["joined"];
						otherPlayerName = (string)joinedUser["name"];
					}
					
					Utils.AddHiddenTournamentUser(otherPlayerName);					
				}
				
				if(tournamentStatus.Equals("active")){
					
					activeTournaments++;
					
					bool tournamentFinished = (bool)tournament["pokeable"];
					int tournamentMoveCount = Convert.ToInt32(tournament["movements_count"]);
					int tournamentSectionType = 0;

					// Pairs moves into rounds with integer division that truncates toward zero: 0,
					// 1 or 2 moves give round 1, 3 or 4 give round 2, and 5 gives round 3.
					int tournamentRoundCount = (tournamentMoveCount - 1)/2 + 1;

					IDictionary owner = (IDictionary) tournament["owner"];
					string ownerID = ""+Convert.ToInt32(owner["id"]);
										
					// Owner and joined player read round parity the opposite way. For the owner,
					// an even round means section 2; an odd round means section 3 when pokeable,
					// else 4. Example: with 3 moves (round 2), the owner lands in section 2 and
					// the joined player in section 3 or 4.
					if(ownerID == User.getID().ToString()){

						if(tournamentRoundCount % 2 == 0){
							tournamentSectionType = 2;
						}else {
							
							if(tournamentFinished){
								tournamentSectionType = 3;							
							}else{
								tournamentSectionType = 4;
							}
							
						}
						
					}else{					

						// For the joined player, fewer than 2 moves means section 1, which the
						// owner never gets. After that, an even round means section 3 or 4 and an
						// odd round means section 2.
						if(tournamentMoveCount < 2){
							tournamentSectionType = 1;
						}else if(tournamentRoundCount % 2 == 0){
							
							if(tournamentFinished){
								tournamentSectionType = 3;							
							}else{
								tournamentSectionType = 4;
							}
							
						}else {
							tournamentSectionType = 2;		
						}	
					}
					
					// Only active matches reach a bucket; any other status adds no button.
					sortedTournaments[tournamentSectionType-1].Add(tournament);
				}	
			}


			for (int i=0; i < sortedTournaments.Count; i++) {				
				for (int j=0; j < sortedTournaments[i].Count; j++) {

					IDictionary tournament = (IDictionary) sortedTournaments[i][j];

					IDictionary owner = (IDictionary) tournament["owner"];
					UserData ownerData = new UserData();
					ownerData.UserID = ""+Convert.ToInt32(owner["id"]);
					ownerData.FacebookID = (string)owner["uid"];
					ownerData.Name = (string)owner["name"];
					ownerData.Level = Convert.ToInt32(owner["level"]);
					ownerData.Mark = Convert.ToInt32(owner["mark"]);
					ownerData.ColorSet = Convert.ToInt32(owner["color"]);
					ownerData.Provider = (string)owner["provider"];
					
					IDictionary opponent = (IDictionary) tournament["joined"];
					UserData opponentData = new UserData();
					opponentData.UserID = ""+Convert.ToInt32(opponent["id"]);
					opponentData.FacebookID = (string)opponent["uid"];
					opponentData.Name = (string)opponent["name"];
					opponentData.Level = Convert.ToInt32(opponent["level"]);
					opponentData.Mark = Convert.ToInt32(opponent["mark"]);
					opponentData.ColorSet = Convert.ToInt32(opponent["color"]);
					opponentData.Provider = (string)opponent["provider"];
					
					// won_games is read for owner and opponent. When the current user is the
					// joined player, the pair is swapped so wins counts the user's own wins. The
					// other player is recorded as a running-tournament user in either case.
					int wins = Convert.ToInt32(owner["won_games"]);
					int losses = Convert.ToInt32(opponent["won_games"]);

					if(ownerData.UserID != User.getID().ToString()){
						int aux = losses;
						losses = wins;
						wins = aux;						
						Utils.AddRunningTournamentUser(ownerData.Name);
					}else{
						Utils.AddRunningTournamentUser(opponentData.Name);
					}			
					
					IList last_challenges = (IList) tournament["last_challenges"];
					bool has_messages = (bool) tournament["has_messages"];
					
					GameObject newItemButton = NGUITools.AddChild(buttonsGrid.gameObject, (GameObject)Resources.Load("TournamentFlipButton"));
					TournamentFlipButton flipButton = newItemButton.GetComponent<TournamentFlipButton>();
					// i+1 is the section type, 1 to 4, of the bucket the match came from.
					flipButton.Init (ownerData, opponentData, losses, wins, i+1, has_messages, last_challenges, this.gameObject);						
				}
			}

			// An empty reply adds nothing and skips Reposition, but the refresh flag and loading
			// state below are still cleared.
			buttonsGrid.Reposition();			
		}

		refreshingTournamentList = false;
		
		Utils.setLoading(false);

		if(!showingIntersitial){
			GCMManager.Instance.ShowNextNotification();
		}
		
	}
	
	private void getTournamentsFailed(string errors){
		refreshingTournamentList = false;
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "getTournamentsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , errors, false);
	}

	private void getAcademicChallengesSuccess(string result){
		IList challengesList = (IList) Json.Deserialize(result);

		// A null or empty reply adds no buttons but still moves on to GetTournaments. Class
		// buttons are added before any tournament button, so they sit ahead of them in the grid.
		if(challengesList != null && challengesList.Count > 0){

			for (int i=0; i < challengesList.Count; i++) {
				IDictionary challenge = (IDictionary) challengesList[i];

				GameObject newItemButton = NGUITools.AddChild(buttonsGrid.gameObject, (GameObject)Resources.Load("TournamentClassFlipButton"));
				TournamentClassFlipButton flipButton = newItemButton.GetComponent<TournamentClassFlipButton>();
				flipButton.Init (challenge, this.gameObject);
			}	

		}
		
		buttonsGrid.Reposition();
		
		Server.GetTournaments();

	}
	
	private void getAcademicChallengesFailed(string errors){
		refreshingTournamentList = false;
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "getAcademicChallengesFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , errors, false);
		// The chain goes on after a class challenges failure too, so matches still load.
		Server.GetTournaments();
	}
	
	// OnFlip
	public void OnFlip (GameObject source) {

		// Only a different button is flipped back; a repeat flip of the same button just keeps it
		// as the active one.
		if(activeTournamentButton != null && activeTournamentButton.gameObject != source)
			activeTournamentButton.FlipNow(0.2f, 0);

		activeTournamentButton = source.GetComponent<FlipOnY>();
	}

	
	public void onYes(string token) 
	{

		
		if (token.Equals("getTournamentsFailed")) 
		{

		} 
		else if (token.Equals("getChampionshipsFailed")) 
		{

		} 
		else if (token.Equals("maxActiveTournaments")) 
		{
			
		}
		else if (token.Equals("getAcademicChallengesFailed")) 
		{
			
		}

	}
	
	
	public void NewChallenge () {

		// Checked against the count from the last tournament reply, minus deletions since. At the
		// limit a warning popup is shown and no scene loads.
		if ( !User.isPremium() && activeTournaments >= maxActiveTournamentsForNonPremium ){
			Utils.showPopUp(gameObject, "Panel", "maxActiveTournaments", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , Localization.instance.Get("PopUpMaxTournamentsText"), false);	
		}else if ( User.isPremium() && activeTournaments >= maxActiveTournamentsForPremium ){
			Utils.showPopUp(gameObject, "Panel", "maxActiveTournaments", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , Localization.instance.Get("PopUpMaxTournamentsPremiumText"), false);	
		}else{
			Utils.setLoading(true);
			StartCoroutine("LoadDelayed","MenuNewChallenge");
		}
	}
	
	public void ShowProfile (GameObject source) {
		
		// The profile scene gets its way back through BackToScene. It gets the user to show
		// through a "userData" object kept across the scene load by DontDestroyOnLoad, which holds
		// only the current user's ID.
		PlayerPrefs.SetString("BackToScene","MenuHome");
		
		GameObject go = new GameObject("userData");
		UserDataList aux = go.AddComponent<UserDataList>();
		
		UserData auxData = new UserData();
		auxData.UserID = User.getID();
		
		aux.elements.Add(auxData);
		
		DontDestroyOnLoad(go);
		
		StartCoroutine("LoadDelayed","MenuUserProfile");
		
	}
	
	public void ShowRanking () {
		
		Utils.ClearCacheObjects();

		StartCoroutine("LoadDelayed","MenuRanking");
		
	}
	
	public void ShowShop () {
		StartCoroutine("LoadDelayed","MenuShop");
	}
	
	public void ShowSettings () {
		StartCoroutine("LoadDelayed","MenuConfig");
	}
	
	//If we showed our own intersitial it calls flurry_adClosed after it
	public void OwnInterstitialSeen()
	{
		flurry_adClosed();
	}
	
	// Flurry Stuff
	public void flurry_adLoaded () { NGUITools.SetActive(bannerPlaceHolder, true); }
	/// <summary>
	/// After an interstitial closes, the banner is requested and the tutorial and notification
	/// steps that Start skipped run here.
	/// </summary>
	public void flurry_adClosed () { 
		FlurryPlugin.getAd("Banner");				
		ShowChampionshipsTutorialIfNeeded();
		GCMManager.Instance.ShowNextNotification();
	}
	/// <summary>
	/// A failed ad of either kind falls back to requesting a banner.
	/// </summary>
	public void flurry_adFailed () { FlurryPlugin.getAd("Banner"); }
	
	/// <summary>
	/// Started by name through StartCoroutine; it waits 0.1 seconds of scaled time before replacing
	/// the scene.
	/// </summary>
	private IEnumerator LoadDelayed(string sceneName) {
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(sceneName);
	}
}
