/*
 * Drives one row of the home-screen tournament list. Init fills the rival's picture, name, win
 * counts, win-ratio circle, status banner and both avatars, and stores the one or two challenge
 * ids. The button callbacks subscribe handlers to Server events, send a request, and have each
 * success or failure handler remove both subscriptions. Continue fetches the challenges, turns
 * each one into a ChallengeData object that outlives the scene load, and picks the next scene from
 * the stored status. Poke and delete report back through pop-ups, whose answers return to onYes
 * keyed by a token string, while profile and chat hand the rival to the next scene in a
 * UserDataList object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class TournamentFlipButton : MonoBehaviour {
	public WebImageDisplay RivalPicture;
	public UILabel RivalName;
	public UILabel RivalWon;
	public UILabel MineWon;
	public UIFilledSprite MineCircle;
	public UISprite StatusBannerSprite;
	public UILabel StatusBannerText;
	public GameObject StatusWaitingIcon;
	public GameObject ChatIconForeground;
	public UISprite ChatIconBackground;
	public GameObject ContinueButton;
	public GameObject WaitingLabel;
	public GameObject PokeButton;
	public AvatarIcon P1Avatar;
	public AvatarIcon P2Avatar;
	public UIButtonMessage onFlipButtonMessage;

	/// <summary>
	/// Holds the lower of the challenge ids given to Init. nextChallenge holds the higher one, or
	/// keeps its default of 0 when only one id was given, and the callbacks test nextChallenge &gt;
	/// 0 to tell the two cases apart.
	/// </summary>
	private int currentChallenge;
	private int nextChallenge;

	/// <summary>
	/// Status code from Init. 1 and 2 show the banner with Continue, 3 shows the poke banner, and 4
	/// shows the waiting icon and label; any other value shows none of them. GoToNextScene checks
	/// it again for 1.
	/// </summary>
	private int tournamentStatus;
	private int rivalWons;
	private int mineWons;
	private UserData RivalData;
	
	/// <summary>
	/// Banner tints for statuses 1, 2 and 3, given as RGBA components in the range 0 to 1.
	/// </summary>
	private Color StatusNewColor = new Color( 0.8984375f, 0.078125f,  0.65234375f, 1.0f);
	private Color StatusPlayColor = new Color(0f,         0.73828125f,0.65234375f, 1.0f);
	private Color StatusPokeColor = new Color(0.75390625f,0.5546875f, 0f,     	  1.0f);

	/// <summary>
	/// Must run before any callback, since every callback reads RivalData or the challenge ids set
	/// here. challenges must hold one or more values convertible to int, of which only the first
	/// two are used. listener becomes the target of the flip button's message.
	/// </summary>
	public void Init(UserData P1Data, UserData P2Data, int rivalWon, int mineWon, int state, bool has_messages, IList challenges, GameObject listener)
	{
		// A null or empty list logs an error and destroys the row at once, so none of the setup
		// below runs.
		if(challenges == null || challenges.Count < 1)
		{
			Debug.LogError("TOURNAMENT " + P1Data.Name + " VS " + P2Data.Name + " HAS NO CHALLENGES!");
			DestroyImmediate(gameObject);
			return;
		}

		// Hides every status element first, so only the ones the switch below turns on are
		// visible.
		NGUITools.SetActive(StatusBannerSprite.gameObject.transform.parent.gameObject, false);
		NGUITools.SetActive(ContinueButton, false);
		NGUITools.SetActive(StatusWaitingIcon, false);
		NGUITools.SetActive(ChatIconForeground, false);
		NGUITools.SetActive(WaitingLabel, false);
		NGUITools.SetActive(PokeButton, false);
		
		// choose the right user
		if(P1Data.UserID == User.getID()) {
			// The player whose UserID equals the current user's is treated as self, and the other
			// as the rival. If neither ID matches, P1 becomes the rival.
			RivalData = P2Data;

		} else {
			RivalData = P1Data;
		}

		// boards
		if(RivalData.IsFacebook()) {
			// A picture is fetched by Facebook id only for rivals linked to Facebook; for anyone
			// else the image widget is left as it is.
			RivalPicture.imageUrl = "http://graph.facebook.com/" + RivalData.FacebookID + "/picture?width=136&height=136";
			RivalPicture.Refresh();

		}

		RivalName.text = RivalData.Name;
		RivalWon.text = "" + rivalWon;
		MineWon.text = "" + mineWon;
		
		// set percent circle
		if(mineWon+rivalWon > 0) {
			// The circle shows the user's share of wins: 3 mine and 1 rival gives 3/4 = 0.75. With
			// no games played the sum is 0, so the code uses half instead of dividing by zero.
			MineCircle.fillAmount = (float)mineWon / (float)(mineWon+rivalWon);
		}else{
			MineCircle.fillAmount = 0.5f;
		}
		
		// Kept so that GoToNextScene can pass both counts to the last-challenge scene through
		// PlayerPrefs.
		rivalWons = rivalWon;
		mineWons = mineWon;
		
		
		tournamentStatus = state;
		switch(tournamentStatus) {
		case 1:
			NGUITools.SetActive(StatusBannerSprite.gameObject.transform.parent.gameObject, true);
			NGUITools.SetActive(ContinueButton, true);
			StatusBannerSprite.color = StatusNewColor;
			StatusBannerText.text = Localization.instance.Get("MenuHomeBannerNew");
			break;
		case 2:
			NGUITools.SetActive(StatusBannerSprite.gameObject.transform.parent.gameObject, true);
			NGUITools.SetActive(ContinueButton, true);
			StatusBannerSprite.color = StatusPlayColor;
			StatusBannerText.text = Localization.instance.Get("MenuHomeBannerPlay");
			break;
		case 3:
			NGUITools.SetActive(StatusBannerSprite.gameObject.transform.parent.gameObject, true);
			NGUITools.SetActive(PokeButton, true);
			StatusBannerSprite.color = StatusPokeColor;
			StatusBannerText.text = Localization.instance.Get("MenuHomeBannerPoke");
			break;
		case 4:
			NGUITools.SetActive(StatusWaitingIcon, true);
			NGUITools.SetActive(WaitingLabel, true);
			break;
		}
		
		// Unread messages switch on the chat foreground and swap the chat background sprite.
		if(has_messages){
			NGUITools.SetActive(ChatIconForeground, true);
			ChatIconBackground.spriteName = "ico_chat";
		}

		// Send data to avatars
		AvatarColorSet P1AvatarColorSet = Utils.getAvatarColorSet(P1Data.ColorSet);
		P1Avatar.primaryColor = P1AvatarColorSet.primaryColor;
		P1Avatar.secondaryColor = P1AvatarColorSet.secondaryColor;
		P1Avatar.markIndex = P1Data.Mark;
		P1Avatar.RefreshNow();

		AvatarColorSet P2AvatarColorSet = Utils.getAvatarColorSet(P2Data.ColorSet);
		P2Avatar.primaryColor = P2AvatarColorSet.primaryColor;
		P2Avatar.secondaryColor = P2AvatarColorSet.secondaryColor;
		P2Avatar.markIndex = P2Data.Mark;
		P2Avatar.RefreshNow();


		// challenges
		currentChallenge = Convert.ToInt32(challenges[0]);
		// Orders the two ids so the smaller one is current: [22, 20] becomes current 20 and next
		// 22. With a single id, nextChallenge is left as it was.
		if (challenges.Count > 1) {
			nextChallenge = Convert.ToInt32(challenges[1]);
			if(nextChallenge < currentChallenge)
			{
				int backup = currentChallenge;
				currentChallenge = nextChallenge;
				nextChallenge = backup;
			}
		}
		
		// prepare flip action
		onFlipButtonMessage.target = listener;
	}
	
	
	/**
	 * UI Callbacks
	 **/
	
	// continue 
	public void OnContinue() {
		// Clears cached objects before new ChallengeData objects are built and shows the loading
		// state. getChallengesFailed turns loading off; on success the scene changes instead.
		Utils.ClearCacheObjects();
		Utils.setLoading(true);
		
		// prepare request
		int[] challengesToRequest;
		// Requests both ids, lower first, when a second challenge exists.
		if(nextChallenge > 0) {
			challengesToRequest = new int[2] {
				currentChallenge,
				nextChallenge
			};
		} else {
			challengesToRequest = new int[1] {
				currentChallenge
			};
		}
				
		// request
		Server.getChallengesSuccessEvent += new Action<string>(getChallengesSuccess);
		Server.getChallengesFailedEvent += new Action<string>(getChallengesFailed);
		
		// Both handlers are subscribed before the request is sent. Whichever one runs removes
		// both, and an empty reply also ends in getChallengesFailed.
		Server.GetChallenges(challengesToRequest);
	}
	
	// poke
	public void OnPoke() {
		Utils.setLoading(true);
		
		Server.pokeSuccess += new Action<string>(PokeSuccess);
		Server.pokeFailed += new Action<string>(PokeFailed);
		// Pokes the later challenge when there are two, otherwise the only one.
		if(nextChallenge > 0) {
			Server.PokeChallenge(nextChallenge);
		} else {
			Server.PokeChallenge(currentChallenge);
		}
	}

	/// <summary>
	/// Switches the row from the poke view to the waiting view, matching status 4, without
	/// reloading the list.
	/// </summary>
	public void PokeSuccess(string value)
	{
		Server.pokeSuccess -= new Action<string>(PokeSuccess);
		Server.pokeFailed -= new Action<string>(PokeFailed);
		Utils.setLoading(false);
		NGUITools.SetActive(StatusBannerSprite.gameObject.transform.parent.gameObject, false);
		NGUITools.SetActive(PokeButton, false);
		NGUITools.SetActive(StatusWaitingIcon, true);
		NGUITools.SetActive(WaitingLabel, true);
	}
	
	/// <summary>
	/// The pop-up token pokeFailed makes a Yes in onYes reload the home menu after the short delay
	/// in LoadDelayed.
	/// </summary>
	public void PokeFailed(string errors)
	{
		Server.pokeSuccess -= new Action<string>(PokeSuccess);
		Server.pokeFailed -= new Action<string>(PokeFailed);
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel",
		                "pokeFailed", "ico_warning",
		                Localization.instance.Get("PopUpTitleWarning"), errors, false);
	}
	
	
	// pop-up callback
	public void onYes(string token)
	{
		// Receives the token given when the pop-up was shown. Only removeTournament and pokeFailed
		// do anything. The first sends the delete request with the rival's UserID, which
		// Int32.Parse requires to be a whole number, and the second reloads the home menu. The two
		// error tokens are ignored.
		if(token.Equals("getChallengesFailed")) {
			
		}else if(token.Equals("removeTournament")) {
			Server.deleteTournamentSuccess += new Action<string>(deleteTournamentSuccess);
			Server.deleteTournamentFailed += new Action<string>(deleteTournamentFailed);
			Server.DeleteTournament(Int32.Parse(RivalData.UserID));
		}else if(token.Equals("deleteTournamentError")) {
			
		}
                else if (token.Equals("pokeFailed"))
		{
			StartCoroutine("LoadDelayed", "MenuHome");
		}
	}
	
	
	
	
	/**
	 * Respond from getChallenge
	 **/
	private void getChallengesSuccess(string result)
	{
		// challenges arrived
		IList challengesData = (IList)Json.Deserialize(result);
		
		// An empty array counts as a failure: getChallengesFailed removes both handlers and shows
		// the localized not-found message.
		if(challengesData.Count < 1)
			getChallengesFailed( Localization.instance.Get("ChallengeNotFound") );
		else
		{
			Server.getChallengesSuccessEvent -= new Action<string>(getChallengesSuccess);
			Server.getChallengesFailedEvent -= new Action<string>(getChallengesFailed);
			
			ChallengeData challengeData = null;
			ChallengeData nextChallengeData = null;
			
			
			// If it has two challenges, we evaluate the second first
			// This because sometimes a Tournament seems finished when the first is done
			if(challengesData.Count > 1) {
				nextChallengeData = CreateChallengeCacheObject((IDictionary)challengesData[1], "nextChallengeData");
			}
			challengeData = CreateChallengeCacheObject((IDictionary)challengesData[0], "challengeData");
			
			
			// check that queues are correct
			
			// we should use the challenge which is unique in sequency:
			// if this tournament still going on, the first one should be finished
			// and the second one should be to play.
			// But MySql sometimes mixes their sequence of ids (e.g. #20->#22)  	
			// -> this line fixes this
			if(nextChallengeData != null && nextChallengeData.ID < challengeData.ID ) {
				// Only the game object names are swapped, not the variables, so the object named
				// challengeData always holds the lower id. For ids 22 then 20, the object for 20
				// is renamed challengeData and the one for 22 is renamed nextChallengeData.
				challengeData.gameObject.name = "nextChallengeData";
				nextChallengeData.gameObject.name = "challengeData";
			}
			
			// Reached only after at least one ChallengeData object has been built and kept across
			// scene loads.
			GoToNextScene();
		}
	}
	
	/// <summary>
	/// Runs on a server failure and on an empty reply. Its pop-up token, getChallengesFailed, is
	/// ignored by onYes.
	/// </summary>
	private void getChallengesFailed(string errors)
	{
		Server.getChallengesSuccessEvent -= new Action<string>(getChallengesSuccess);
		Server.getChallengesFailedEvent -= new Action<string>(getChallengesFailed);
		
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel",
		                "getChallengesFailed", "ico_warning",
		                Localization.instance.Get("PopUpTitleWarning"), errors, false);
	}
	
	
	/// <summary>
	/// Builds a ChallengeData component, on a new object with the given name, from one challenge
	/// dictionary of the JSON reply. Needs the owner, joined and data entries, with questions and
	/// results inside data. A missing one of these, or a value of the wrong type, makes the casts
	/// or Convert calls throw.
	/// </summary>
	private ChallengeData CreateChallengeCacheObject(IDictionary data, string name)
	{
		// get data:
		GameObject gameObject = new GameObject(name);
		ChallengeData challengeData = gameObject.AddComponent<ChallengeData>();
		
		// tournament data:
		challengeData.ID = Convert.ToInt32(data["id"]);
		// owner becomes Player1 and joined becomes Player2; numeric ids are read as ints and
		// stored as strings.
		IDictionary playerData1 = (IDictionary)data["owner"];
		UserData user1 = new UserData();
		user1.UserID = ""+Convert.ToInt32(playerData1["id"]);
		user1.Name = (string)playerData1["name"];
		user1.Level = Convert.ToInt32(playerData1["level"]);
		user1.Mark = Convert.ToInt32(playerData1["mark"]);
		user1.ColorSet = Convert.ToInt32(playerData1["color"]);
		user1.Provider = (string)playerData1["provider"];
		challengeData.Player1 = user1;
		
		IDictionary playerData2 = (IDictionary)data["joined"];
		UserData user2 = new UserData();
		user2.UserID = ""+Convert.ToInt32(playerData2["id"]);
		user2.Name = (string)playerData2["name"];
		user2.Level = Convert.ToInt32(playerData2["level"]);
		user2.Mark = Convert.ToInt32(playerData2["mark"]);
		user2.ColorSet = Convert.ToInt32(playerData2["color"]);
		user2.Provider = (string)playerData2["provider"];
		challengeData.Player2 = user2;
		
		
		challengeData.SkillID = Convert.ToInt32(data["skill"]);
		challengeData.ThemeID = Convert.ToInt32(data["theme"]);
		challengeData.TypeID = Convert.ToInt32(data["exercise_type"]);
		challengeData.TauntQuote = (string)data["message"];

		IDictionary allData = (IDictionary)data["data"];
		
		// questions
		IList questionsData = (IList)allData["questions"];
		for(int iq = 0; iq < questionsData.Count; iq++)
		{
			IDictionary letData = (IDictionary)questionsData[iq];
			ChallengeQuestion let = new ChallengeQuestion();
			let.Id = Convert.ToInt32(letData["id"]);
			let.Level = Convert.ToInt32(letData["level"]);
			let.Title = (string)letData["title"];
			let.Question = (string)letData["question"];
			let.Help = (string)letData["tip"];
			let.MediaType = (string)letData["media_type"];

			IList options = (IList)letData["options"];
			// Each option must be a string, or the foreach cast throws InvalidCastException.
			foreach (string option in options)
			{
				let.Options.Add(option);
			}                

			challengeData.Questions.Add(let);
		}
		
		
		// Results:
		IDictionary results = (IDictionary)allData["results"];
		
		
		// 1st Player
		IList results1Data = (IList)results["owner"];
		// A null or empty result list leaves that player's answer list empty.
		if(results1Data != null && results1Data.Count > 0)
		{
			for(int ir1 = 0; ir1 < results1Data.Count; ir1++)
			{
				IDictionary letData = (IDictionary)results1Data[ir1];
				
				ChallengeAnswer answer = new ChallengeAnswer();
				answer.QuestionID = Convert.ToInt32(letData["question_id"]);
				// The direct bool cast needs JSON true or false here; a numeric 0 or 1 would
				// throw.
				answer.SplitJokerUsed = (bool)letData["joker_split"];
				answer.TimeJokerUsed = (bool)letData["joker_time"];
				answer.Score = Convert.ToInt32(letData["score"]);
				answer.givenAnswer = (string)letData["given_answer"];
				
				challengeData.Player1Answers.Add(answer);
			}
		}
		
		
		// 2nd Player
		IList results2Data = (IList)results["joined"];
		if(results2Data != null && results2Data.Count > 0)
		{
			for(int ir2 = 0; ir2 < results2Data.Count; ir2++)
			{
				IDictionary letData = (IDictionary)results2Data[ir2];
				ChallengeAnswer answer = new ChallengeAnswer();
				
				answer.QuestionID = Convert.ToInt32(letData["question_id"]);
				answer.SplitJokerUsed = (bool)letData["joker_split"];
				answer.TimeJokerUsed = (bool)letData["joker_time"];
				answer.Score = Convert.ToInt32(letData["score"]);
				answer.givenAnswer = (string)letData["given_answer"];
				
				challengeData.Player2Answers.Add(answer);
			}
		}
		
		// Lets the object survive Application.LoadLevel so that the next scene can still reach it.
		DontDestroyOnLoad(gameObject);
		

		return challengeData;
	}
	
	
	/**
	 * Other callbacks
	 **/
	
	// go to user profile
	public void ShowInfo()
	{
		// beware: view UserData and List to get more infos about this design pattern
		PlayerPrefs.SetString("BackToScene", "MenuHome");
		// Passes the rival to the profile scene in a UserDataList object that survives the load,
		// after storing MenuHome under BackToScene.
		UserDataList data = new GameObject("userData").AddComponent<UserDataList>();
		data.elements.Add(RivalData);
		DontDestroyOnLoad( data.gameObject );
		
		// load
		StartCoroutine("LoadDelayed", "MenuUserProfile");
	}
	
	// go to chat
	public void ShowChat()
	{
		// Unlike ShowInfo, clears cached objects first and stores the return scene under
		// ChatBackScene.
		Utils.ClearCacheObjects();
		
		// beware: view UserData and List to get more infos about this design pattern
		PlayerPrefs.SetString("ChatBackScene", "MenuHome");
		UserDataList data = new GameObject("userData").AddComponent<UserDataList>();
		data.elements.Add(RivalData);
		DontDestroyOnLoad( data.gameObject );
		
		// load
		StartCoroutine("LoadDelayed", "MenuChat");
	}
	
	// delete tournament
	public void Delete()
	{
		// Only asks for confirmation. The removeTournament token routes a Yes to onYes, which
		// sends the delete request.
		GameObject pop_up = Utils.showPopUp(gameObject, "Panel",
		                                    "removeTournament", "ico_warning",
		                                    Localization.instance.Get("PopUpTitleWarning"),
		                                    Localization.instance.Get("MenuHomeTournamentSureToRemove1")+" " +
		                                    RivalData.Name + " "+
		                                    Localization.instance.Get("MenuHomeTournamentSureToRemove2"), true);
		// Sets the pop-up's local z to -125 relative to its parent.
		pop_up.transform.localPosition = new Vector3(0,0, -125);
	}
	
	private void deleteTournamentSuccess(string result)
	{
		Server.deleteTournamentSuccess -= new Action<string>(deleteTournamentSuccess);
		Server.deleteTournamentFailed -= new Action<string>(deleteTournamentFailed);
		
		// Deactivates the row and flags the parent UIGrid to reposition before destroying the row,
		// so the remaining rows close the gap. The parent must carry a UIGrid.
		NGUITools.SetActive(gameObject, false);
		transform.parent.gameObject.GetComponent<UIGrid>().repositionNow = true;
		DestroyImmediate(gameObject);
	}
	
	/// <summary>
	/// On failure the row stays in place and only a warning pop-up is shown.
	/// </summary>
	private void deleteTournamentFailed(string errors)
	{
		Server.deleteTournamentSuccess -= new Action<string>(deleteTournamentSuccess);
		Server.deleteTournamentFailed -= new Action<string>(deleteTournamentFailed);
		Utils.showPopUp(gameObject, "Panel", 
		                "deleteTournamentError", "ico_warning",
		                Localization.instance.Get("PopUpTitleWarning"), errors, false);
	}
	
	
	/// <summary>
	/// Checks status first: 1 always goes to the taunt scene. Otherwise a second id saves both win
	/// counts and opens the last-challenge scene, and a single id opens the countdown.
	/// </summary>
	private void GoToNextScene() {
		if(tournamentStatus == 1) {
			// we are answering, watch out for taunt.
			Application.LoadLevel("MenuChallengeTaunt");
		}else if(nextChallenge > 0) {
			// we have two challenges, the one before the current is finished:
			PlayerPrefs.SetInt("RivalWons", rivalWons);
			PlayerPrefs.SetInt("MineWons", mineWons);
			Application.LoadLevel("MenuChallengeOnLastChallenge");
		}else {
			// only one challenge, and we finished it: countdown for next challenge.
			Application.LoadLevel("MenuChallengeCountdown");
		}
	}
	
	// per evitare bug
	IEnumerator LoadDelayed(string sceneName)
	{
		// Waits 0.1 s before loading. StartCoroutine calls this by name, so the callers' string
		// must match the method name.
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(sceneName);
	}
}
