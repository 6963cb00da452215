/*
 * Static helpers shared across screens. They cover fixed game constants, a lazily built table of
 * avatar colour pairs, a list of seven row shades, a single loading spinner, and pop-ups
 * instantiated from Resources prefabs under a scene object found by name. Also here are email
 * checking, shuffling and random strings from one shared System.Random, and removal of temporary
 * PlayerPrefs keys and named cache objects. Two in-memory lists of tournament user names complete
 * the set. The tables fill themselves on first use, while the spinner and name lists persist in
 * static fields until cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;


public class Utils {

	private static int BuildVersion = 2;
	
	private static List<AvatarColorSet> avatarColorSets = new List<AvatarColorSet>();
	
	/// <summary>
	/// Holds the one spinner created by setLoading; null means none is shown.
	/// </summary>
	private static GameObject spinnerInstance = null;

	private static List<Color32> listColors = new List<Color32>();

	/// <summary>
	/// One generator serves both RandomizeStrings and GetRandomString, so their draws come from a
	/// single sequence.
	/// </summary>
	private static System.Random _random = new System.Random ();

	/// <summary>
	/// Names are stored lower-cased and trimmed by the Add methods; duplicates are kept.
	/// </summary>
	private static List<string> runningTournamentsUsers = new List<string> ();
	
	private static List<string> hiddenTournamentsUsers = new List<string> ();

	public static int GetBuildVersion(){
		return BuildVersion;
	}

	public static int challengeTypesNumber(){
		return 5;
	}

	public static int challengeSkillsNumber(){
		return 3;
	}

	public static int challengeMaximumPoints(){
		return 500000;
	}

	public static AvatarColorSet getAvatarColorSet(int index){
		// Built once on first call; the order of these adds decides which pair each index selects.
		if(avatarColorSets.Count < 1){
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(192,245,0, 255), (Color) new Color32(103,29,101, 255)));
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(44,151,22, 255), (Color) new Color32(246,76,87, 255)));
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(255,88,47, 255), (Color) new Color32(45,143,115, 255)));
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(244,27,124, 255), (Color) new Color32(30,158,152, 255)));
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(221,19,19, 255), (Color) new Color32(161,187,33, 255)));
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(22,158,208, 255), (Color) new Color32(209,31,52, 255)));
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(50,62,225, 255), (Color) new Color32(227,56,33, 255)));
			avatarColorSets.Add(new AvatarColorSet((Color) new Color32(11,39,70, 255), (Color) new Color32(46,194,171, 255)));
		}

		// Out-of-range indexes clamp rather than throw. For example, -1, the stored default when
		// no colour was chosen, gives pair 0, and 20 gives the last pair, 7.
		if(index < 0){
			index = 0;
		}else if(index > avatarColorSets.Count - 1){
			index = avatarColorSets.Count -1;
		}
		
		return avatarColorSets[index];
	}

	public static void setLoading(bool value){
		setLoading(value, "Panel");
	}

	public static void setLoading(bool value, string parent){
		if(value){
			// A second setLoading(true) while a spinner exists does nothing, so nested calls share
			// one spinner and the first setLoading(false) removes it.
			if(spinnerInstance == null){
				GameObject panel = GameObject.Find(parent);
				// The parent is found by name with GameObject.Find, and the prefab is loaded from
				// a Resources folder under the name LoadingSpinner.
				spinnerInstance = NGUITools.AddChild(panel, (GameObject) Resources.Load("LoadingSpinner"));
			}
		}else{			
			NGUITools.DestroyImmediate(spinnerInstance);
			spinnerInstance = null;
		}
	}

	public static void showRegistrationPopUp(){
		// Each show method below follows this pattern. It finds the parent by name and logs and
		// returns if that is absent. It then instantiates the prefab as a child, names the
		// instance after the prefab and hands its arguments to the prefab's script.
		GameObject panel = GameObject.Find("Panel");

		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}

		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpRegister"));
		instance.name = "PopUpRegister";
	}

	public static void showLoginPopUp(){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpLogin"));
		instance.name = "PopUpLogin";
	}

	public static void showPopUp100Coins(GameObject listener, string token){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUp100coins"));
		instance.name = "PopUp100coins";
		
		PopUp100coins script = instance.GetComponent<PopUp100coins>();
		// The prefab must carry a PopUp100coins component, since GetComponent returns null when it
		// is missing.
		script.init(listener, token);
	}

	public static void showPopUpStartChallenge(MenuChallengeReady listener){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpStartChallenge"));
		instance.name = "PopUpStartChallenge";
		
		PopUpStartChallenge script = instance.GetComponent<PopUpStartChallenge>();
		script.init(listener);
	}

	/// <summary>
	/// Unlike the other show methods, this takes the parent name as an argument and returns the
	/// instance, or null when the parent is missing.
	/// </summary>
	public static GameObject showPopUp(GameObject listener, string parent, string token, string iconSpriteName, string title, string description, bool hasCancel){

		GameObject panel = GameObject.Find(parent);
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return null;
		}

		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpYesNo"));
		instance.name = "PopUpYesNo";

		PopUpYesNo script = instance.GetComponent<PopUpYesNo>();
		// A false hasCancel builds the pop-up through initSingleOption instead of init.
		if(hasCancel){
			script.init(listener, token, iconSpriteName, title, description);
		}else{
			script.initSingleOption(listener, token, iconSpriteName, title, description);
		}

		return instance;
	}


	public static void showSearchUserPopUp(){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpSearchUser"));
		instance.name = "PopUpSearchUser";
	}

	public static void showChangeLevelPopUp(GameObject listener){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpChangeLevel"));
		instance.name = "PopUpChangeLevel";
		PopUpChangeLevel script = instance.GetComponent<PopUpChangeLevel>();
		script.setListener(listener);
	}

	public static void showAnswerDetailPopUp(ChallengeQuestion question, string givenAnswer, bool isCorrect, int time, int questionIndex){
		
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpAnswerDetail"));
		instance.name = "PopUpAnswerDetail";
		
		PopUpAnswerDetail script =  instance.GetComponent<PopUpAnswerDetail>();
		script.Init(question, givenAnswer, isCorrect, time, questionIndex);
	}

	public static void showTrophyPopUp(string trophyname){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpTrophy"));
		instance.name = "PopUpTrophy";
		
		PopUpTrophy script =  instance.GetComponent<PopUpTrophy>();
		script.Init(trophyname);
	}

	public static void showEndChampionshipPopUp(int won, int lost, int tied){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpChampionshipEnd"));
		instance.name = "PopUpChampionshipEnd";
		
		PopUpChampionshipEnd script =  instance.GetComponent<PopUpChampionshipEnd>();
		script.Init(won, lost, tied);
	}

	public static void showProChampionshipInfo(string description, string price, string bannerURL, string webURL){
			GameObject panel = GameObject.Find("Panel");
			
			if(panel == null){
				Debug.LogError("Parent Panel not found!!! ");
				return;
			}
			
			GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpProChampionshipEnd"));
			instance.name = "PopUpProChampionshipEnd";
			
			PopUpProChampionshipEnd script =  instance.GetComponent<PopUpProChampionshipEnd>();
			script.Init(description, price, bannerURL, webURL);
	}
	
	public static void showBecomePremiumInterstitial(GameObject listener){
		GameObject panel = GameObject.Find("Panel");
		
		if(panel == null){
			Debug.LogError("Parent Panel not found!!! ");
			return;
		}
		
		GameObject instance = NGUITools.AddChild(panel, (GameObject) Resources.Load("PopUpBecomePremium"));
		instance.name = "PopUpBecomePremium";
		PopUpBecomePremium script = instance.GetComponent<PopUpBecomePremium>();
		script.SetListener(listener);
	}

	public static bool IsValidEmail(string strIn)
	{
		return Regex.IsMatch(strIn, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
	}

	public static void InitListColors(){
		// Clearing first lets repeated calls rebuild the list instead of appending a second copy.
		listColors.Clear ();

		listColors.Add (new Color32 (52, 163, 255, 255));
		listColors.Add (new Color32 (31, 155, 255, 255));
		listColors.Add (new Color32 (10, 144, 255, 255));
		listColors.Add (new Color32 (0, 134, 255, 255));
		listColors.Add (new Color32 (0, 124, 224, 255));
		listColors.Add (new Color32 (0, 112, 204, 255));
		listColors.Add (new Color32 (0, 100, 185, 255));
	}

	/// <summary>
	/// Indexes fold to a mirrored shade: middleIndex is 5, so 0..11 give shades 0,1,2,3,4,6,5,4,3,2,1,0.
	/// Larger indexes wrap by fraction, e.g. 23/11 = 2.09, 0.09*11 gives 1.
	/// </summary>
	public static Color32 GetColorForIndexInPairs(int index){
		if (listColors.Count < 1) {
			InitListColors();		
		}

		int maximumIndex = 11;

		if (index > maximumIndex){
			// Example: 22/11 is exactly 2, so the fraction is 0 and index becomes 0.
			float novalue = ((float)index / (float)maximumIndex);
			int novalueInt = (int) novalue;
			float rest = novalue - novalueInt;
			index = (int) (rest * maximumIndex);
		}

		int middleIndex = (maximumIndex / 2);

		// Mirrors from the middle: 5 gives 6, 6 gives 5, 11 gives 0.
		if (index >= middleIndex) {
			index = middleIndex - (index - (middleIndex + 1));		
		}

		return listColors [index];
	}

	public static Color32 GetColorForIndex(int index){

		if (listColors.Count < 1) {
			InitListColors();		
		}

		int maximumIndex = 11;

		if (index > maximumIndex){
			// Divides by 10 rather than 11, so large indexes wrap differently than in
			// GetColorForIndexInPairs. For example, 15/10 = 1.5 gives 0.5*11 = 5.5, which
			// truncates to 5 and is then mirrored to 6.
			float novalue = ((float)index / ((float)maximumIndex - 1));
			int novalueInt = (int) novalue;
			float rest = novalue - novalueInt;
			index = (int) (rest * maximumIndex);
		}

		int middleIndex = (maximumIndex / 2);

		// Same mirroring as in GetColorForIndexInPairs, which keeps results for 0 to 11 within the
		// seven listColors entries.
		if (index >= middleIndex) {
			index = middleIndex - (index - (middleIndex + 1));		
		}

		return listColors [index];
	}

	/// <summary>
	/// Shuffles by drawing unused slots, and sets each drawn slot of the caller's array to null, so
	/// the input is emptied afterwards.
	/// </summary>
	public static string[] RandomizeStrings(string[] arr) {

		string[] newArr = new string[arr.Length];

		// Each pass draws random slots until it finds one not yet taken, then moves that value to
		// the next result slot. Retries grow as fewer slots remain.
		for (int j=0; j < newArr.Length; j++) {
			int toTake;
			
			do {
				// Next() is non-negative, so the modulo yields a slot from 0 to arr.Length - 1.
				toTake = _random.Next()%(arr.Length);
			}while(arr[toTake]==null);
				
			newArr[j] = arr[toTake];
			arr[toTake]=null;
		}
		
		return newArr;
	}

	public static string GetRandomString(int length)
	{
		// The pool and the result are written to the Unity log on each call.
		Debug.Log("charPool1: " + "abcdefghijklmnopqrstvwxyz");
		string charPool = "abcdefghijklmnopqrstvwxyz";
		
		Debug.Log("charPool2: " + charPool);
		// initialize a StringBuilder that will
		// hold the result
		StringBuilder sb = new StringBuilder();
		
		// A length of 0 or below skips the loop and returns an empty string; otherwise Next(n)
		// returns 0 to n - 1, so each pool position is equally likely.
		for (int i = 0; i < length; i++)
		{
			// pick a random character from the
			// character pool defined above
			int index = _random.Next(charPool.Length);
			
			// and append the character to the
			// StringBuilder object
			sb.Append(charPool[index]);
		}
		
		Debug.Log("charPool3: " + sb.ToString());
		
		// return the string
		return sb.ToString();
	}

	public static void ClearTempPreferences()
	{
		// Removes these five keys; DeleteKey ignores a key that is not stored.
		PlayerPrefs.DeleteKey("RivalWons");

		PlayerPrefs.DeleteKey("MineWons");

		PlayerPrefs.DeleteKey("ChallengeWon");

		PlayerPrefs.DeleteKey("isPreviousChallenge");

		PlayerPrefs.DeleteKey("TournamentRemainingSeconds");
	}

	public static void ClearCacheObjects()
	{
		// Each named object is destroyed immediately, so a GameObject.Find later in the same frame
		// no longer returns it; only the first object found under each name is removed.
		var oldUserData = GameObject.Find ("userData");
		
		if (oldUserData != null){
			Object.DestroyImmediate(oldUserData);
		}
		
		var oldUserDataList = GameObject.Find("userDataList");
		
		if(oldUserDataList != null){
			Object.DestroyImmediate(oldUserDataList);
		}
		
		var oldChallengeData = GameObject.Find("challengeData");
		
		if(oldChallengeData != null){
			Object.DestroyImmediate(oldChallengeData);
		}
		
		var oldNextChallengeData = GameObject.Find("nextChallengeData");
		
		if(oldNextChallengeData != null){
			Object.DestroyImmediate(oldNextChallengeData);
		}
	}

	public static  void ClearTournamentUsersCache(){
		// Empties both name lists, so later lookups fail until names are added again.
		runningTournamentsUsers.Clear ();
		hiddenTournamentsUsers.Clear ();
	}
	
	public static void AddRunningTournamentUser(string userName){
		// Lower-casing and trimming here and in the lookups makes matching ignore case and
		// surrounding spaces, e.g. " Player1 " matches "player1". A null name throws.
		runningTournamentsUsers.Add (userName.ToLower ().Trim ());
	}
	
	public static bool isInTournament(string userName){
		return runningTournamentsUsers.Contains (userName.ToLower ().Trim ());
	}
	
	public static void AddHiddenTournamentUser(string userName){
		hiddenTournamentsUsers.Add (userName.ToLower ().Trim ());
	}
	
	public static bool isInHiddenTournament(string userName){
		return hiddenTournamentsUsers.Contains (userName.ToLower ().Trim ());
	}

	public static int GetSoundVolume(){
		// Returns 0 when no volume has been stored.
		return PlayerPrefs.GetInt ("SoundVolume", 0);
	}
}
