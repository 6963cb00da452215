/*
 * Runs one writing round of a challenge: for each question, the answer is spelled by tapping
 * shuffled letter tiles into slots. showNextQuestion builds the slots and tiles from the
 * question's first option and shows text, image or audio content. The time bar resumes in Update
 * only once readyToStart is set, the wait pause has run out and no tutorial is open. OnSubmit
 * scores the answer into the shared ChallengeData and starts a one-second pause, after which
 * Update calls showNextQuestion again. Jokers cost powerups: the server request is sent first, and
 * the joker is applied only in the success callback, chosen by afterSpendingPowerups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuChallengeWriting : MonoBehaviour{
	
	public GameObject ImageRoot;
	public WebImageDisplay ImageDisplay;
	public UILabel ImageQuestion;
	public GameObject TextRoot;
	public UILabel TextTitle, TextQuestion;
	public AudioSource audioSource;
	public GameObject AudioRoot;
	public UILabel AudioQuestion;
	public GameObject AudioButtonVeil;
	/// <summary>
	/// Set only by LoadAudio once a download succeeds. Update polls it until the clip is ready to
	/// play.
	/// </summary>
	private AudioClip audioClip;
	/// <summary>
	/// waitingForTutorialPopUp holds back both the timer start in Update and the audio autoplay
	/// while any tutorial is on screen.
	/// </summary>
	private bool isAudioQuestion, waitingForTutorialPopUp;
	
	public UISprite[] stars;
	public GameObject OptionsRoot;
	public UILabel[] Options;
	public UITweener[] freezeAnimations;
	public UISprite[] freezeIces;
	
	public TimeBar timeBar;
	public TweenColor[] backgroundsTweens;
	
	public UILabel PowerupCount;
	public UIButton JokerTimeButton, JokerSplitButton;
	public UILabel JokerTimeLabel, JokerSplitLabel;
	public TutorialScreen TutorialJokerSplit, TutorialJokerTime;
	
	public GameObject AnswerCharactersRoot;
	public UISprite AnswerBackground;
	public AudioClip JokerSplitAudio;
	public AudioClip JokerTimeAudio;

	/// <summary>
	/// Found by name in Start. If no such object exists, Start returns without showing any
	/// question.
	/// </summary>
	private ChallengeData challengeData;
	private ChallengeQuestion currentQuestion;
	/// <summary>
	/// Lowercased, trimmed and cut to maxSelectableChars. OnSubmit compares against it, and
	/// ResolveSlots reads it letter by letter.
	/// </summary>
	private string correctAnswer = string.Empty;
	private float preQuestionPause = 0.5f;
	private bool readyToStart = false;
	/// <summary>
	/// Counts down in Update. It restarts at preQuestionPause for each question, or at the clip
	/// length for audio, and the timer cannot resume until it reaches zero.
	/// </summary>
	private float waitingPause = 0.5f;
	private bool readyForNextQuestion = false;
	private float maxPossibleScore = 1000f;
	private int afterSpendingPowerups; //{0:normal question, 1: time, 2: split}
	private float nextQuestionPause = 1f;
	/// <summary>
	/// Counts down only while readyForNextQuestion is set. It is reset to nextQuestionPause after
	/// each transition.
	/// </summary>
	private float nextQuestionCurrentPause = 1f;
	private bool splitJokerUsed, timeJokerUsed;
	
	private Color correctColor = new Color(0.56f, 0.93f, 0.08f);
	private Color wrongColor = new Color(1f, 0.23f, 0.1f);
	private Color normalColor = new Color(0.9f, 0.91f, 0.914f);
	private int JokersPrice = 1;

	
	/// <summary>
	/// One label per answer slot, in answer order. An empty text marks a free slot.
	/// </summary>
	List<UILabel> selectedChars = new List<UILabel>();
	/// <summary>
	/// The option labels in click order. Backspace undoes the newest one, so this works as a stack.
	/// </summary>
	List<UILabel> clickedOptions = new List<UILabel>();
	/// <summary>
	/// Slot indexes filled by the split joker. Backspace skips them.
	/// </summary>
	List<int> lockedCharsIndexes = new List<int>();

	/// <summary>
	/// Caps both the answer length and the number of letter tiles shown.
	/// </summary>
	int maxSelectableChars = 17;

	/// <summary>
	/// Cleared while a submit, a joker request or a tutorial is pending. Option clicks, submits and
	/// jokers are ignored while it is false.
	/// </summary>
	private bool inputAllowed = true;
	
    void Start(){
		//increment the number of games played without using jokers
		int GamesPlayed = PlayerPrefs.GetInt("GamesPlayedWithoutJokers", 0);
		GamesPlayed ++;
		PlayerPrefs.SetInt("GamesPlayedWithoutJokers", GamesPlayed);
		
		GameObject challengeDataObject = GameObject.Find("challengeData");
		
		if(challengeDataObject != null){
		
			challengeData = challengeDataObject.GetComponent<ChallengeData>();
			
			// Clears only this player's list, so OnSubmit can insert at the current question
			// index.
			if(IamPlayer1()){
				challengeData.Player1Answers.Clear();
			}else{
				challengeData.Player2Answers.Clear();
			}
			
			if(challengeData.isAcademic){
				NGUITools.SetActive(JokerSplitButton.gameObject, false);
				NGUITools.SetActive(JokerTimeButton.gameObject, false);
				NGUITools.SetActive(PowerupCount.transform.parent.gameObject, false);
			}else{
				// Only non-academic rounds register this object with the time bar at the 0.5
				// portion.
				timeBar.setOnTimePortionListener(gameObject, 0.5f);
			}
			
			showNextQuestion();
		}
	}
	
	void showNextQuestion(){
	
		// The increment comes first: the index that reaches Count ends the round, and the else
		// branch resets it to 0.
		challengeData.currentQuestion++;
		if(challengeData.currentQuestion < challengeData.Questions.Count){
			
			inputAllowed = true;
			audioClip = null;
			isAudioQuestion = false;
			waitingForTutorialPopUp = false;
			UpdatePowerupsCount();
			timeBar.Reset();
			NGUITools.SetActive(TextRoot, false);
			NGUITools.SetActive(ImageRoot, false);
			NGUITools.SetActive(OptionsRoot, false);
			splitJokerUsed = false;
			timeJokerUsed = false;
			
			if(!challengeData.isAcademic){
				bool hasPowerups = User.getPowerups() > 0;
				JokerSplitButton.UpdateColor(hasPowerups, true);
				JokerSplitButton.collider.enabled = hasPowerups;
				JokerSplitLabel.alpha = 1f;
				JokerTimeButton.UpdateColor(hasPowerups, true);
				JokerTimeButton.collider.enabled = hasPowerups;
				JokerTimeLabel.alpha = 1f;
			}
			
			readyToStart = false;
			// Every question waits this long after it becomes ready before the timer resumes.
			waitingPause = preQuestionPause;
			correctAnswer = string.Empty;
			
			// Stars for earlier questions are shown again. The current question's star is shown
			// and colored by OnSubmit.
			for(int i = 0; i < challengeData.currentQuestion; i++){
				NGUITools.SetActive(stars[i].gameObject, true);
			}
			
			currentQuestion = challengeData.Questions[challengeData.currentQuestion];
			
			NGUITools.SetActive(OptionsRoot, true);
			freezeAnimations[0].GetComponent<UISprite>().alpha = 0f;
			foreach(UISprite u in freezeIces){u.enabled = false;}
			
			// Tile backgrounds are found by the name pattern "NN_opt", with a two-digit index.
			// Every one is made clickable again here.
			Transform options = OptionsRoot.transform.Find("OptionsBackgrounds");
			for(int i = 0; i < options.childCount; i++){
				GameObject goc = options.Find(i.ToString("00") + "_opt").gameObject;
				goc.collider.enabled = true;
			}
			
			AnswerBackground.color = normalColor;
			
			selectedChars.Clear();
			clickedOptions.Clear();
			lockedCharsIndexes.Clear();
			
			//delete all characters entries
			Transform childT = AnswerCharactersRoot.transform;
			// Deletes the previous question's slot objects until none remain.
			while(childT.GetChildCount() > 0){
				foreach (Transform T in childT) {
					DestroyImmediate(T.gameObject);
				}
			}
			
			//populate answer slots
			correctAnswer = currentQuestion.Options[0].ToLower().Trim();
			
			if(correctAnswer.Length > maxSelectableChars){
				correctAnswer = correctAnswer.Substring(0, maxSelectableChars);
			}
			
			for(int i = 0; i < correctAnswer.Length; i++){
				GameObject ChallengeCharacterEntry = NGUITools.AddChild(AnswerCharactersRoot, 
				                                                        (GameObject)Resources.Load("ChallengeCharacterEntry"));
				selectedChars.Add(ChallengeCharacterEntry.transform.Find("Label").GetComponent<UILabel>());
			}
			
			//center the answer slots
			int paddingH = -((correctAnswer.Length >= 10 ? 10 : correctAnswer.Length)  * 32);
			int paddingV = correctAnswer.Length > 10 ? 18 : -9;
			AnswerCharactersRoot.transform.localPosition = new Vector3(paddingH,
			                                                           paddingV,
			                                                           AnswerCharactersRoot.transform.localPosition.z);
			AnswerCharactersRoot.GetComponent<UIGrid>().repositionNow = true;
			
			
			//select the options to be shown
			string optionNames = correctAnswer;
			// For questions at these two levels, random letters fill the tiles up to 17. For
			// example, a 7-letter answer gets 10 extra letters. At other levels only the answer's
			// own letters are offered.
			if(currentQuestion.Level == UserData.LEVELS[2] ||
               currentQuestion.Level == UserData.LEVELS[3]){
				optionNames += Utils.GetRandomString(maxSelectableChars - correctAnswer.Length);
			}
			
			Debug.Log(optionNames);
			
			string[] lettersToUse = new string[optionNames.Length];
			for(int i = 0; i < optionNames.Length; i++) lettersToUse[i] = optionNames[i].ToString();
			lettersToUse = Utils.RandomizeStrings(lettersToUse);
			
			int addToInt = 0;
			// Options index 5 is never used. Letters 0–4 go to Options 0–4, and letter i from 5 on
			// goes to Options[i+1], so letter 7 lands on Options[8].
			for(int i = 0; i < maxSelectableChars; i++){
				if(i == 5){
					addToInt = 1;
				}
				// Tiles beyond the available letters are blanked and their background colliders
				// disabled, so they cannot be clicked.
				if(i >= optionNames.Length){
					Options[i + addToInt].text = string.Empty;
					string optionIndex = Options[i + addToInt].name.Substring(0, 2);
					GameObject c = OptionsRoot.transform.Find("OptionsBackgrounds/" + optionIndex + "_opt")
						.GetComponent<BoxCollider>().gameObject;
					c.collider.enabled = false;
				}else{
					Options[i + addToInt].enabled = true;
					string option = lettersToUse[i];
					// A space would be invisible on a tile, so it is shown as "[_]".
					// OnOptionClicked and ResolveSlots map it back to a space.
					if(option == " ") option = "[_]";
					Options[i + addToInt].text = option;
				}
			}
			
			if(currentQuestion.MediaType == null || currentQuestion.MediaType.ToLower().StartsWith("text")){
				
				NGUITools.SetActive(TextRoot, true);
				TextTitle.text = string.Empty;
				TextQuestion.text = string.Empty;
				
				if(currentQuestion.Title == string.Empty){//there is no title. visible, but empty text to keep the labels aligned
					TextTitle.text = currentQuestion.Question;
				}else{
					TextTitle.text = currentQuestion.Title;
					TextQuestion.text = currentQuestion.Question;
				}
				
				// The joker tutorials come first and leave readyToStart false. TutorialSeen sets
				// it once the split tutorial has been seen.
				if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0) < 1){
					ShowTutorialJokerTime();
				}else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0) < 1){
					ShowTutorialJokerSplit();
				}else{
					readyToStart = true;
				}
				
			}else if(currentQuestion.MediaType.ToLower().StartsWith("image")){
				
				NGUITools.SetActive(ImageRoot, true);
				ImageDisplay.imageUrl = currentQuestion.Title;
				// The image's own callback, ImageDownloaded, sets readyToStart. This branch
				// therefore refreshes the image only when no tutorial is pending.
				ImageDisplay.setListener(gameObject);
				ImageQuestion.text = currentQuestion.Question;
				
				if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0) < 1){
					ShowTutorialJokerTime();
				}else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0) < 1){
					ShowTutorialJokerSplit();
				}else{
					ImageDisplay.Refresh();
				}
			}else{
				//show audio only
				isAudioQuestion = true;
				NGUITools.SetActive(AudioRoot, true);
				AudioQuestion.text = currentQuestion.Question;
				NGUITools.SetActive(AudioButtonVeil, true);
				// The download runs in the background. Update plays the clip once it is ready and
				// the veil is still up.
				StartCoroutine(LoadAudio(currentQuestion.Title));
				
				// The audio tutorial is shown before the joker tutorials. onYes continues that
				// chain when it is dismissed.
				if(PlayerPrefs.GetInt("TutorialAudio", 0) < 1){
					waitingForTutorialPopUp = true;
					Utils.showPopUp(gameObject, "Panel", "AudioTutorial", "icon_listening",
					                Localization.instance.Get("TutorialAudioTitle"),
					                Localization.instance.Get("TutorialAudioDescription"),
					                false);
				}else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0) < 1){
					ShowTutorialJokerTime();
				}else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0) < 1){
					ShowTutorialJokerSplit();
				}
			}
		}else{
			challengeData.currentQuestion = 0;
			// All questions are done, so the result scene is loaded after LoadDelayed's short
			// wait.
			Utils.setLoading(true);
			StartCoroutine("LoadDelayed", "MenuChallengeResult");
		}
	}
	
	void UpdatePowerupsCount(){
		PowerupCount.text = string.Empty + User.getPowerups();
	}

	void OnOptionClicked(GameObject source){
		if(!inputAllowed) return;
		// The first two characters of the clicked object's name are its tile index. For example,
		// "08_opt" selects Options[8].
		string optionIndex = source.name.Substring(0, 2);
		int i = System.Convert.ToInt32(optionIndex);
		
		//if disabled
		if(!Options[i].enabled){return;}
		
		//find the first free slot
		int slotOffset = 0;
		// Slots filled by the split joker already hold text, so they are skipped. If every slot is
		// full, the click does nothing.
		while(slotOffset < selectedChars.Count && selectedChars[slotOffset].text != string.Empty){
			slotOffset ++;
		}
		
		if(slotOffset < selectedChars.Count){
		
			clickedOptions.Add(Options[i]);
			
			Options[i].enabled = false;
			source.GetComponent<BoxCollider>().enabled = false;
			string t = Options[i].text;
			if(t == "[_]"){
				t = " ";
			}
			selectedChars[slotOffset].text = t;
		}
	}
	
	public void OnBackSpaceClicked(){
		
		int i = selectedChars.Count - 1;
		// Scans from the end for the last filled slot that was not locked by the split joker.
		while(i >= 0 && (lockedCharsIndexes.Contains(i) || selectedChars[i].text == string.Empty)){
			i--;
		}
		
		if(i >= 0){
			selectedChars[i].text = string.Empty;
			
			// Restores the most recently clicked tile, whichever slot it was placed in.
			clickedOptions[clickedOptions.Count - 1].enabled = true;
			string optionIndex = clickedOptions[clickedOptions.Count - 1].name.Substring(0, 2);
			GameObject c = OptionsRoot.transform.Find("OptionsBackgrounds/" + optionIndex + "_opt")
				.GetComponent<BoxCollider>().gameObject;
			c.collider.enabled = true;
			
			clickedOptions.RemoveAt(clickedOptions.Count - 1);
		}
	}
	
	void ClearAnswerTab(){
		
		// Empties every slot, including earlier joker-locked ones. lockedCharsIndexes is left as
		// is.
		foreach(UILabel slot in selectedChars){
			slot.text = string.Empty;
		}
		
		foreach(UILabel option in clickedOptions){
			option.enabled = true;
			string optionIndex = option.name.Substring(0, 2);
			GameObject c = OptionsRoot.transform.Find("OptionsBackgrounds/" + optionIndex + "_opt")
				.GetComponent<BoxCollider>().gameObject;
			c.collider.enabled = true;
		}
		
		clickedOptions.Clear();
	}
	
	void ResolveSlots(int[] indexes){
		
		for(int i = 0; i < indexes.Length; i++){
			
			// Each index is a slot position in correctAnswer, for example index 2 of "house" gives
			// "u".
			string correctChar = string.Empty + correctAnswer[indexes[i]];
			
			for(int j = 0; j < Options.Length; j++){
				// Matches the unused gap at index 5 in showNextQuestion's tile layout.
				if(j == 5){
					continue;
				}
				string optionText = Options[j].text;
				if(optionText == "[_]"){
					optionText = " ";
				}
				// Takes the first enabled tile that shows the needed letter, so a letter the
				// player already placed is not reused.
				if(Options[j] != null 
				   && Options[j].enabled
				   && optionText == correctChar){
					
					GameObject jokerObject = OptionsRoot.transform.Find("OptionsBackgrounds/" + j.ToString("00") + "_opt").gameObject;
					jokerObject.collider.enabled = false;
				
					Options[j].enabled = false;				
					
					selectedChars[indexes[i]].text = correctChar;
					GameObject goSlot = selectedChars[indexes[i]].gameObject;

					Vector3 defaultScale = goSlot.transform.localScale;
					goSlot.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
					TweenScale tw;
					tw = goSlot.GetComponent<TweenScale>();
					if(tw != null){DestroyImmediate(tw);}
					tw = goSlot.AddComponent<TweenScale>();
					// Each resolved slot shrinks from double size to its normal scale. The delay
					// is staggered by its position in the list, for example 0.06 s for the fourth.
					tw.from = new Vector3(defaultScale.x * 2, defaultScale.y * 2, defaultScale.z);
					tw.to = defaultScale;
					tw.method = UITweener.Method.BounceIn;
					tw.delay = 0.02f * i;
					tw.duration = 0.3f;
					tw.Play(true);

					break;
				}
			}

			// The slot is locked even when no matching tile was found, so backspace will never
			// clear it.
			lockedCharsIndexes.Add(indexes[i]);
		}
	}

	public void OnSubmit(){
		
		string answer = string.Empty;
		
		for(int i = 0; i < selectedChars.Count; i++){
			answer += selectedChars[i].text;
		}
		
		answer = answer.ToLower().Trim();
		
		// An empty answer is ignored even before the input check, so the round continues
		// untouched.
		if(answer == string.Empty){
			return;
		}
		
		if(!inputAllowed) return;
		
		inputAllowed = false;
		timeBar.pause();
		
		ChallengeAnswer thisAnswer = new ChallengeAnswer();
		thisAnswer.QuestionID = currentQuestion.Id;
		// Read after pausing the bar, so the time is frozen at the moment of submitting.
		thisAnswer.ElapsedTime = timeBar.getCurrentTime();
		thisAnswer.SplitJokerUsed = splitJokerUsed;
		thisAnswer.TimeJokerUsed = timeJokerUsed;
		thisAnswer.givenAnswer = answer;
		
		if(answer == correctAnswer){
			NGUITools.SetActive(stars[challengeData.currentQuestion].gameObject, true);
			stars[challengeData.currentQuestion].color = correctColor;
			AnswerBackground.color = correctColor;
			
			thisAnswer.Score = getScore(thisAnswer.ElapsedTime);
			
		}else{
			NGUITools.SetActive(stars[challengeData.currentQuestion].gameObject, true);
			stars[challengeData.currentQuestion].color = wrongColor;
			AnswerBackground.color = wrongColor;
			
			thisAnswer.Score = 0;
		}
		
		if(IamPlayer1()){
			// Inserted at the question index. OnApplicationPause relies on this to tell whether
			// the current question was answered.
			challengeData.Player1Answers.Insert(challengeData.currentQuestion, thisAnswer);
			
		}else{
			challengeData.Player2Answers.Insert(challengeData.currentQuestion, thisAnswer);
		}
		// Update waits nextQuestionPause, one second, before moving on, which keeps the green or
		// red feedback visible.
		readyForNextQuestion = true;
	}
    
	// Update is called once per frame
    void Update(){
		
		if(readyForNextQuestion){
			nextQuestionCurrentPause -= Time.deltaTime;
			if(nextQuestionCurrentPause < 0){
				nextQuestionCurrentPause = nextQuestionPause;
				readyForNextQuestion = false;
				showNextQuestion();
			}
		}else{
			// Fires once per audio question, because the veil is hidden right away. The pause is
			// then set to the clip length, so the timer starts after the clip ends.
			if(isAudioQuestion && AudioButtonVeil.active && !waitingForTutorialPopUp && audioClip != null
				&& audioClip.isReadyToPlay){
				NGUITools.SetActive(AudioButtonVeil, false);
				PlayAudio();
				waitingPause = audioClip.length;
			}
			waitingPause -= Time.deltaTime;
			// readyToStart is cleared after resuming, so the bar is resumed only once per
			// question.
			if(readyToStart && waitingPause <= 0 && !waitingForTutorialPopUp){
				timeBar.resume();
				readyToStart = false;
			}
		}
    }
	
	public void ImageDownloaded(){
		// While a tutorial is open, TutorialSeen triggers the image refresh later, and this
		// callback then arrives with the flag cleared.
		if(!waitingForTutorialPopUp){
			readyToStart = true;
		}
	}
	
	//called when the sound button is clicked
	public void PlayAudio(){
		// Sets readyToStart only when a new playback actually starts. A replay while the clip is
		// still playing changes nothing.
		if(!audioSource.isPlaying && audioClip.isReadyToPlay){
			
			audioSource.clip = audioClip;
			audioSource.Play();
			
			readyToStart = true;
		}
	}
	
	private bool IamPlayer1(){
		return challengeData.Player1.UserID == User.getID();
	}
	
	private int getScore(float elapsedTime){
		// The fractional part is dropped by the cast. For example, 10 s elapsed gives 1000 - 350 =
		// 650.
		int score = (int)(maxPossibleScore - (elapsedTime*35));
		return score;
	}

	void OnEnable() {
		// The handlers are removed in OnDisable, so a disabled menu gets no powerup server
		// callbacks.
		Server.putPowerupsSuccess += putPowerupsSuccess;
		Server.putPowerupsFailed += putPowerupsFailed;
	}

	void OnDisable() {
		Server.putPowerupsSuccess -= putPowerupsSuccess;
		Server.putPowerupsFailed -= putPowerupsFailed;
	}
	
	private void putPowerupsSuccess(string result) {
		Utils.setLoading(false);
		
		// Applies the joker that was paid for, as recorded by JokerTime or JokerSplit.
		if(afterSpendingPowerups == 1){
			UseTimeJoker();
		}else if(afterSpendingPowerups == 2){
			UseSplitJoker();
		}
		
		inputAllowed = true;
		afterSpendingPowerups = 0;
		
		// The local count is lowered only after the server accepts the spend.
		User.addPowerups(-JokersPrice);
		UpdatePowerupsCount();
		timeBar.resume();
	}

	/// <summary>
	/// No joker is applied and the count stays the same. Play simply continues.
	/// </summary>
	private void putPowerupsFailed(string errors) {
		Utils.setLoading(false);
		timeBar.resume();
		inputAllowed = true;
		
		Debug.LogError(errors);
		
		afterSpendingPowerups = 0;
	}
	
	public void JokerTime(){
		
		if(!inputAllowed) return;
		// Input stays blocked until a server callback arrives, which also prevents sending a
		// second joker request.
		inputAllowed = false;
		
		timeBar.pause();
		afterSpendingPowerups = 1;
		Server.PutPowerups(-JokersPrice);
	}
	
	public void JokerSplit(){
		
		if(!inputAllowed) return;
		inputAllowed = false;
		
		// Clears the slots before paying, so the letters the joker places do not land next to the
		// player's partial entry.
		ClearAnswerTab();
		timeBar.pause();
		afterSpendingPowerups = 2;
		Server.PutPowerups(-JokersPrice);
	}
	
	private void UseSplitJoker(){
		
		List<int> indexesToRemove = new List<int>();
		// Picks half the slots, rounded down, with no repeats. For example, a 7-letter answer gets
		// 3 slots resolved.
		while(indexesToRemove.Count < selectedChars.Count/2){
			int index = NGUITools.RandomRange(0, selectedChars.Count - 1);
			if(!indexesToRemove.Contains(index)){
				indexesToRemove.Add(index);
			}
		}
		
		ResolveSlots(indexesToRemove.ToArray());
		
		if(JokerSplitAudio != null
           && Utils.GetSoundVolume() > 0){
			PlayJokerSplitAudio();
		}
		
		JokerSplitButton.collider.enabled = false;
		JokerSplitButton.UpdateColor(false, true);
		JokerSplitLabel.alpha = 0.25f;

		splitJokerUsed = true;
		
		// Deleting the key restarts the counter that Start increments.
		PlayerPrefs.DeleteKey("GamesPlayedWithoutJokers");
	}
	
	void PlayJokerSplitAudio(){
		AudioSource.PlayClipAtPoint(JokerSplitAudio, Camera.main.transform.position);
	}
	
	private void UseTimeJoker(){
		
		if(JokerTimeAudio != null
           && Utils.GetSoundVolume() > 0){
			AudioSource.PlayClipAtPoint(JokerTimeAudio, Camera.main.transform.position);
		}
		
		// Slows the time bar and plays the freeze effect. The ice sprites are hidden again by the
		// next showNextQuestion.
		timeBar.slowDown();
		foreach(UITweener anim in freezeAnimations){
			anim.Reset();
			anim.Play(true);
		}
		foreach(UISprite ic in freezeIces){ic.enabled = true;}
		
		JokerTimeButton.collider.enabled = false;
		JokerTimeButton.UpdateColor(false, true);
		JokerTimeLabel.alpha = 0.25f;
		
		timeJokerUsed = true;
		
		PlayerPrefs.DeleteKey("GamesPlayedWithoutJokers");
	}
	
	public void Back(){
		Utils.setLoading(true);
		GameObject challengeDataObject = GameObject.Find("challengeData");
		if(challengeDataObject != null){
			// The shared challenge data is removed, so the home scene does not find it.
			DestroyImmediate(challengeDataObject);
		}
		StartCoroutine("LoadDelayed", "MenuHome");
	}

    private IEnumerator LoadDelayed(string NextLevel){
        // Wait time is scaled by Time.timeScale.
        yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
    }
	
	private IEnumerator LoadAudio(string audioURL){
		WWW loader = new WWW(audioURL);
		
		yield return loader;
		
		// A failure leaves audioClip null, so Update never removes the veil or autoplays.
		if(!string.IsNullOrEmpty(loader.error) || loader.audioClip == null){
			// If loading fails the timer still starts once no tutorial is open, so the question can
			// be answered without sound.
			readyToStart = true;
		}else{
			audioClip = loader.GetAudioClip(false, true);
		}
	}

	public void onYes(string token){
		// Leaves the round for the home screen.
		if(token.Equals("loadAudioFailed")){
			Back();
		}else if(token.Equals("AudioTutorial")){
			if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0) < 1){
				ShowTutorialJokerTime();
			}else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0) < 1){
				ShowTutorialJokerSplit();
			}else{
				waitingForTutorialPopUp = false;
			}
			// Marked as seen only after the choice is handled, so the audio tutorial is not shown
			// again.
			PlayerPrefs.SetInt("TutorialAudio", 1);
		}
	}
	
	public void TutorialSeen(string token){
		
		bool waitingPopUpsSeen = false;
		
		if(token == "TutorialJokerTime"){
			PlayerPrefs.SetInt("TutorialJokerTime", 1);
			// The tutorial shows the joker without paying: it is applied, then the used flag is
			// cleared so the answer record does not report it. The split tutorial follows one
			// second later.
			UseTimeJoker();
			timeJokerUsed = false;
			Invoke("ShowTutorialJokerSplit", 1f);
		}else if(token == "TutorialJokerSplit"){
			PlayerPrefs.SetInt("TutorialJokerSplit", 1);
			UseSplitJoker();
			splitJokerUsed = false;
			// Only the split tutorial, the last in the chain, releases input and starts the
			// question.
			waitingPopUpsSeen = true;
		}
		
		if(waitingPopUpsSeen){
			inputAllowed = true;
			waitingForTutorialPopUp = false;
			
			// Text and audio start the timer directly. An image is refreshed instead, and its
			// download callback then sets readyToStart.
			if(currentQuestion.MediaType == null || currentQuestion.MediaType.ToLower().StartsWith("text")){
				
				readyToStart = true;
				
			}else if(currentQuestion.MediaType.ToLower().StartsWith("image")){
				
				ImageDisplay.Refresh();
			}else{
				readyToStart = true;
			}
		}
	}
	
	private void ShowTutorialJokerTime(){
		waitingForTutorialPopUp = true;
		inputAllowed = false;
		NGUITools.SetActive(TutorialJokerTime.gameObject, true);
		TutorialJokerTime.Init(gameObject, "TutorialJokerTime");
	}
	
	private void ShowTutorialJokerSplit(){
		waitingForTutorialPopUp = true;
		inputAllowed = false;
		NGUITools.SetActive(TutorialJokerSplit.gameObject, true);
		TutorialJokerSplit.Init(gameObject, "TutorialJokerSplit");
	}

	void OnApplicationPause(bool paused){
		
		// On resume, the current question, unless already answered, is recorded as unanswered
		// with a zero score. The zero pause makes Update move to the next question on the next frame.
		if(!paused && (IamPlayer1() ? challengeData.Player1Answers : challengeData.Player2Answers).Count == challengeData.currentQuestion){// was unpaused
			inputAllowed = false;
			timeBar.pause();

			ChallengeAnswer thisAnswer = new ChallengeAnswer();
			thisAnswer.QuestionID = currentQuestion.Id;
			thisAnswer.ElapsedTime = 0f;
			thisAnswer.SplitJokerUsed = splitJokerUsed;
			thisAnswer.TimeJokerUsed = timeJokerUsed;
			
			thisAnswer.Score = 0;
			thisAnswer.givenAnswer = string.Empty;
			
			NGUITools.SetActive(stars[challengeData.currentQuestion].gameObject, true);
			stars[challengeData.currentQuestion].color = wrongColor;
			
			if(IamPlayer1()){
				challengeData.Player1Answers.Insert(challengeData.currentQuestion, thisAnswer);
				
			}else{
				challengeData.Player2Answers.Insert(challengeData.currentQuestion, thisAnswer);
			}
			
			readyForNextQuestion = true;
			// A zero pause makes Update move to the next question on the next frame.
			nextQuestionCurrentPause = 0f;
		}
	}

	public void timePortionEventLaunched(){

		// Each icon's tween is created once with a fixed target size and then replayed. The first
		// icon bounces from 1.5 times its size, 102 by 105, down to 68 by 70.
		GameObject iconObj = JokerTimeButton.transform.Find("icon").gameObject;
		TweenScale iconTween = iconObj.GetComponent<TweenScale>();
		if(iconTween == null){
			iconTween = iconObj.AddComponent<TweenScale>();
			iconTween.to = new Vector3(68, 70, 1);
			iconTween.from = iconTween.to *1.5f;
			iconTween.duration = 0.6f;
			iconTween.method = UITweener.Method.BounceIn;
		}
		iconTween.Reset();
		iconTween.Play(true);
		
		iconObj = JokerSplitButton.transform.Find("icon").gameObject;
		TweenScale iconTween2 = iconObj.GetComponent<TweenScale>();
		if(iconTween2 == null){
			iconTween2 = iconObj.AddComponent<TweenScale>();
			iconTween2.to = new Vector3(71, 70, 1);
			iconTween2.from = iconTween2.to * 1.5f;
			iconTween2.duration = 0.6f;
			iconTween2.method = UITweener.Method.BounceIn;
		}
		iconTween2.Reset();
		iconTween2.Play(true);
	}
}
