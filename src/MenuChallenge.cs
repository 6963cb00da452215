/*
 * Runs one player's turn of a multiple-choice quiz round stored in a shared ChallengeData object.
 * Start clears this player's answers and calls showNextQuestion, which advances currentQuestion,
 * resets the screen and shows a text, image or audio question with shuffled options. Update
 * resumes the timer only once the content is ready and no tutorial is open. After an answer,
 * Update waits before the next question, and past the last question the result scene loads. An
 * accepted option click stores a ChallengeAnswer at the question index. Helpers first request a
 * powerup change from Server, and its success event applies the helper noted in
 * afterSpendingPowerups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class MenuChallenge : MonoBehaviour
{
	public GameObject ImageRoot, TextRoot, AudioRoot;
	private AudioClip audioClip;
	public WebImageDisplay ImageDisplay;
	public UILabel ImageQuestion, TextTitle, TextQuestion, AudioQuestion;
	public AudioSource audioSource;
	public GameObject AudioButtonVeil;
	/// <summary>
	/// waitingPause counts down in Update and is refilled from preQuestionPause for each question.
	/// For audio questions it becomes the clip length, so the timer resumes only after the clip has
	/// played through.
	/// </summary>
	private float preQuestionPause = 0.5f, waitingPause = 0.5f;
	private bool isAudioQuestion = false;
	/// <summary>
	/// While set, this blocks both the timer start in Update and the image-ready signal in
	/// ImageDownloaded.
	/// </summary>
	private bool waitingForTutorialPopUp = false;
	public UISprite[] stars;
	public GameObject optionsRoot;
	public UILabel[] optionLabels;
	public GameObject[] optionSplitPunches;
	public UITweener[] freezeAnimations;
	public UISprite[] freezeIces;
	public TimeBar timeBar;
	public UILabel PowerupCount;
	public UIButton JokerTimeButton, JokerSplitButton;
	public UILabel JokerTimeLabel, JokerSplitLabel;
	public TutorialScreen TutorialJokerSplit, TutorialJokerTime;
	public AudioClip JokerSplitAudio, JokerTimeAudio;
	public AudioClip okAudio, koAudio;
    /// <summary>
    /// nextQuestionCurrentPause counts down from nextQuestionPause (1 s) after an answer and is
    /// refilled when the next question is shown. maxPossibleScore is the score for an answer given
    /// at zero elapsed time.
    /// </summary>
    private float maxPossibleScore = 1000f, nextQuestionPause = 1, nextQuestionCurrentPause = 1;
    private ChallengeData challengeData;
	private ChallengeQuestion currentQuestion;
	/// <summary>
	/// Index into randomizedOptions and optionLabels of the option whose text equals Options[0],
	/// which this code treats as the correct answer.
	/// </summary>
	private int correctAnswer;
    private Color correctColor = new Color(0.56f, 0.93f, 0.08f), wrongColor = new Color(1f, 0.23f, 0.1f);
	/// <summary>
	/// Label i and the background named "opt"+i both stand for randomizedOptions[i].
	/// </summary>
	private string[] randomizedOptions;
    /// <summary>
    /// readyToStart is set once the question content is ready and is cleared by Update when it
    /// resumes the timer. readyForNextQuestion is set after an answer.
    /// </summary>
    private bool readyToStart;
	private bool readyForNextQuestion = false;
	/// <summary>
	/// Each helper costs this many powerups: the amount is sent negated to Server and subtracted
	/// locally only on success.
	/// </summary>
	private int JokersPrice = 1;
	/// <summary>
	/// Helper waiting on the server reply: 0 for none, 1 for the time helper, 2 for the split
	/// helper.
	/// </summary>
	private int afterSpendingPowerups;
	/// <summary>
	/// inputAllowed gates option clicks and helper buttons. It is cleared while an answer, server
	/// call or tutorial is pending.
	/// </summary>
	private bool inputAllowed = true, splitJokerUsed, timeJokerUsed;
	
	
	// Use this for initialization
	void Start () 
	{
		//já jogou sem usar Jokers
		int GamesPlayedWithoutJokers = PlayerPrefs.GetInt("GamesPlayedWithoutJokers",0);
		// Incremented on each start of this screen. Using either helper deletes the key, so it
		// counts rounds started since a helper was last used.
		GamesPlayedWithoutJokers++;
		PlayerPrefs.SetInt("GamesPlayedWithoutJokers", GamesPlayedWithoutJokers);
		
		// Without a challengeData object in the scene, nothing is set up and no question is shown.
		GameObject dataHolder=GameObject.Find("challengeData");
		if(dataHolder!=null)
        {
        	challengeData= dataHolder.GetComponent<ChallengeData>();
			// Only this player's list is cleared, so the other player's answers stay in the shared
			// data.
			if(IamPlayer1())
				challengeData.Player1Answers.Clear();
			else
				challengeData.Player2Answers.Clear();
			
				// Academic rounds hide both helper buttons and the powerup counter, and they get
				// no time-portion events.
				if(challengeData.isAcademic)
				{
				NGUITools.SetActive(JokerSplitButton.gameObject, false);
				NGUITools.SetActive(JokerTimeButton.gameObject, false);
					NGUITools.SetActive(PowerupCount.transform.parent.gameObject, false);
				}
				else				
					timeBar.setOnTimePortionListener(gameObject, 0.5f); //a cada metade do tempo acaba de chamar a funcao timePortionEventLaunched no método Update 
        		// showNextQuestion increments currentQuestion before reading it, so the first
        		// question shown is the one after the index held on entry.
        		showNextQuestion();
		}
	}
	
	/// <summary>
	/// If the incremented index is in range, this resets per-question state and UI, lays out the
	/// options and takes the media path. Otherwise it resets the index to 0 and loads the result
	/// scene.
	/// </summary>
	private void showNextQuestion()
	{
		challengeData.currentQuestion++;
		if(challengeData.currentQuestion<challengeData.Questions.Count)
		{
			inputAllowed = true;
			audioClip = null;
			isAudioQuestion = false;
			waitingForTutorialPopUp = false;
				UpdatePowerupsCount();
			timeBar.Reset();
			NGUITools.SetActive(TextRoot, false);
			NGUITools.SetActive(ImageRoot, false);
			NGUITools.SetActive(AudioRoot, false);
			NGUITools.SetActive(optionsRoot, false);
			
			splitJokerUsed = false;
			timeJokerUsed = false;

			if(!challengeData.isAcademic)
			{
				// The helpers are clickable only while the user holds at least one powerup.
				bool powerupsAvailable = (User.getPowerups()>0);
				JokerSplitButton.UpdateColor(powerupsAvailable, true);
				JokerSplitButton.collider.enabled = powerupsAvailable;
				JokerSplitLabel.alpha = 1f;
				JokerTimeButton.UpdateColor(powerupsAvailable, true);
				JokerTimeButton.collider.enabled = powerupsAvailable;
				JokerTimeLabel.alpha = 1f;
			}
			
			readyToStart = false;
			waitingPause = preQuestionPause;
			correctAnswer = 0;
       
            // Stars for all earlier questions are shown here. The current question's star is shown
            // in its result colour by OnOptionClicked or OnApplicationPause.
            for (int i = 0; i < challengeData.currentQuestion; i++)
            {
				NGUITools.SetActive(stars[i].gameObject, true);
            }

			currentQuestion = challengeData.Questions[challengeData.currentQuestion];

			NGUITools.SetActive(optionsRoot, true);
			// This hides the freeze effect and ice sprites that a time helper may have left from
			// the previous question.
			freezeAnimations[0].GetComponent<UISprite>().alpha=0;
			foreach(UISprite icon in freezeIces)
				icon.enabled = false;
			
			foreach(GameObject go in optionSplitPunches)
				NGUITools.SetActive(go, false);
				
			Transform optionBackgrounds=optionsRoot.transform.Find("OptionsBackgrounds");
			for (int i = 0; i<optionBackgrounds.childCount ; i++) 
			{
				// Each background gets a shade by index, with a greener variant for hover and
				// press. Example: i=1 gives a default of (32,154,255)/256 and a select colour of
				// (32,184,255)/256.
				Color defaultColor = new Color((52-i*20)/256f, (164-i*10)/256f, 255/256f);
				Color selectColor = new Color((52-i*20)/256f, (164-i*10+30)/256f, 255/256f);
				GameObject optionBackground=optionBackgrounds.Find("opt"+i).gameObject;
				optionBackground.GetComponent<UISprite>().color = defaultColor;
				optionBackground.GetComponent<UIButtonColor>().defaultColor = defaultColor;
				optionBackground.GetComponent<UIButtonColor>().hover = selectColor;
				optionBackground.GetComponent<UIButtonColor>().pressed = selectColor;
				optionBackground.collider.enabled = true;
			}
			
			//remover opções vazias
			for(int i = currentQuestion.Options.Count-1; i>0; i--)
				if(currentQuestion.Options[i] == null || currentQuestion.Options[i]==string.Empty)
					currentQuestion.Options.RemoveAt(i);
			
			// Empty options are removed before shuffling, from the end down to index 1, so
			// Options[0] is always kept.
			randomizedOptions = Utils.RandomizeStrings(currentQuestion.Options.ToArray());
			
			// Only min(options, labels) entries are shown. Example: options [A,B,C] shuffled to
			// [C,A,B] give correctAnswer 1.
			for(int i = 0; i<currentQuestion.Options.Count && i<optionLabels.Length; i++)
			{
				if(randomizedOptions[i] == currentQuestion.Options[0])
					correctAnswer = i;
				
				NGUITools.SetActive(optionLabels[i].transform.parent.gameObject, true);
				optionLabels[i].text = randomizedOptions[i];
			}
			// Labels past the question's options are hidden and not clickable, as the split helper
			// leaves the options it removes.
			for(int i = currentQuestion.Options.Count; i<optionLabels.Length; i++)
			{
				UIAnchor optionAnchor = optionLabels[i].transform.parent.GetComponent<UIAnchor>();
				optionAnchor.widgetContainer.collider.enabled = false;
				NGUITools.SetActive(optionAnchor.gameObject, false);
			}
			
			// The split helper removes half the options shown and needs at least one wrong answer
			// left, so it is greyed out when there are fewer than three options or labels.
			if(currentQuestion.Options.Count < 3 || optionLabels.Length < 3)
			{
				JokerSplitButton.collider.enabled = false;
				JokerSplitButton.UpdateColor(false, true);
				JokerSplitLabel.alpha = 0.25f;
			}
			
			//prepara a pergunta
			if(currentQuestion.MediaType == null ||  currentQuestion.MediaType.ToLower().StartsWith("text")) //texto
			{
				NGUITools.SetActive(TextRoot, true);
				TextTitle.text = string.Empty;
				TextQuestion.text = string.Empty;
				// With an empty title, the question text goes in the title label alone.
				if(currentQuestion.Title == string.Empty)
					TextTitle.text = currentQuestion.Question;
				else
				{
					TextTitle.text = currentQuestion.Title;
					TextQuestion.text = currentQuestion.Question;
				}
				
				// The time-helper tutorial comes first until it is seen, and the split tutorial
				// only with more than two options. On the tutorial path, readyToStart is set later
				// by TutorialSeen.
				if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0)<1)
					ShowTutorialJokerTime();
				else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0)<1 && currentQuestion.Options.Count>2)
					ShowTutorialJokerSplit();
				else
					readyToStart = true;
			}
			else if(currentQuestion.MediaType.ToLower().StartsWith("image")) //imagem
			{
				NGUITools.SetActive(ImageRoot, true);
				ImageDisplay.imageUrl = currentQuestion.Title;
				// readyToStart for image questions comes through the public ImageDownloaded
				// method.
				ImageDisplay.setListener(gameObject);
				ImageQuestion.text = currentQuestion.Question;
				
				if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0)<1)
					ShowTutorialJokerTime();
				else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0)<1 && currentQuestion.Options.Count>2)
					ShowTutorialJokerSplit();
				else
					ImageDisplay.Refresh();
			}
			else //áudio
			{
				isAudioQuestion = true;
				NGUITools.SetActive(AudioRoot, true);
				AudioQuestion.text = currentQuestion.Question;
				// The veil covers the audio button until Update finds the clip loaded, plays it
				// and removes the veil.
				NGUITools.SetActive(AudioButtonVeil, true);
				
				StartCoroutine(LoadAudio(currentQuestion.Title));
				
				// The audio tutorial is shown once; its onYes then goes on to any unseen helper
				// tutorial.
				if(PlayerPrefs.GetInt("TutorialAudio", 0)<1)
				{
					waitingForTutorialPopUp = true;
                    Utils.showPopUp(gameObject, "Panel", "AudioTutorial", "icon_listening", Localization.instance.Get("TutorialAudioTitle"), Localization.instance.Get("TutorialAudioDescription"), false);
				}
				else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0)<1 )
					ShowTutorialJokerTime();
				else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0)<1 && currentQuestion.Options.Count>2)
					ShowTutorialJokerSplit();
			}
		}
		else
		{
			// The index is reset to 0 before the result scene loads.
			challengeData.currentQuestion = 0;
			Utils.setLoading(true);
			StartCoroutine("LoadDelayed", "MenuChallengeResult");
		}
	}
	
	private void UpdatePowerupsCount()
	{
		PowerupCount.text = string.Empty + User.getPowerups();
	}
	
	/// <summary>
	/// Receives the pressed option background. A click after the first one for a question is
	/// ignored until inputAllowed is set again.
	/// </summary>
	private void OnOptionClicked(GameObject source)
	{		
        if(!inputAllowed)
            return;

		inputAllowed = false;
		timeBar.pause();
		ChallengeAnswer answer = new ChallengeAnswer();
		answer.QuestionID = currentQuestion.Id;
		answer.ElapsedTime = timeBar.getCurrentTime();
		answer.SplitJokerUsed = splitJokerUsed;
		answer.TimeJokerUsed = timeJokerUsed;
		
		// The index is the last character of the object's name, so "opt2" gives 2. Only single
		// digits 0–9 can be told apart.
		int chosen = Convert.ToInt32(source.name.Substring(source.name.Length-1));
		answer.givenAnswer = randomizedOptions[chosen];
		
		if(chosen == correctAnswer) //escolheu a opção certa
	    {			
            NGUITools.SetActive(stars[challengeData.currentQuestion].gameObject, true);
            stars[challengeData.currentQuestion].color = correctColor; //verde
			
			source.GetComponent<UISprite>().color = correctColor;
			source.GetComponent<UIButtonColor>().defaultColor = correctColor;
			source.GetComponent<UIButtonColor>().hover = correctColor;
			source.GetComponent<UIButtonColor>().pressed = correctColor;
			
		    // Example: 4.0 s elapsed gives 1000 - 280 = 720 points.
		    answer.Score = getScore(answer.ElapsedTime);
			
			if(okAudio!=null && Utils.GetSoundVolume() > 0)
				AudioSource.PlayClipAtPoint(okAudio, Camera.main.transform.position);
		}
		else //escolheu a opção errada
		{	
			NGUITools.SetActive(stars[challengeData.currentQuestion].gameObject, true);
			stars[challengeData.currentQuestion].color = wrongColor; //vermelho
			
			source.GetComponent<UISprite>().color = wrongColor;
			source.GetComponent<UIButtonColor>().defaultColor = wrongColor;
			source.GetComponent<UIButtonColor>().hover = wrongColor;
			source.GetComponent<UIButtonColor>().pressed = wrongColor;
			
			answer.Score = 0;
			
			if(koAudio!=null && Utils.GetSoundVolume() > 0)
				AudioSource.PlayClipAtPoint(koAudio, Camera.main.transform.position);
		}
		
		// Inserting at the question index keeps the list in question order. OnApplicationPause
		// compares the list count with currentQuestion to tell whether the question is still
		// unanswered.
		if(IamPlayer1())
			challengeData.Player1Answers.Insert(challengeData.currentQuestion, answer);
		else
			challengeData.Player2Answers.Insert(challengeData.currentQuestion, answer);
	    
		readyForNextQuestion = true;
	}
	
	void Update()
	{
		//se passou o tempo para a proxima questao
		if(readyForNextQuestion)
		{
			// Counts down the 1 s pause between an answer and the next question.
			nextQuestionCurrentPause-=Time.deltaTime;
			if(nextQuestionCurrentPause<0)
			{
				nextQuestionCurrentPause = nextQuestionPause;
				readyForNextQuestion = false;
				showNextQuestion();
			}
		}
		else //senão verifica se esta tudo pronto para começar a contar o tempo para responder a pergunta
		{
			// Removing the veil makes this branch run once per question. It waits until no
			// tutorial is open and the clip is ready, then plays the clip and sets the wait to the
			// clip's length.
			if(isAudioQuestion && AudioButtonVeil.active && !waitingForTutorialPopUp && audioClip!=null && audioClip.isReadyToPlay)
			{
				NGUITools.SetActive(AudioButtonVeil, false);
				PlayAudio();
				waitingPause = audioClip.length;
			}
			
			// The timer starts after waitingPause elapses (0.5 s, or the clip length) and only
			// once readyToStart is set by a text, image, audio or tutorial path and no tutorial is
			// open.
			waitingPause-=Time.deltaTime;
			if(readyToStart && waitingPause<=0 && !waitingForTutorialPopUp)
			{
				timeBar.resume();
				readyToStart = false;
			}
		}
	}
	
	/// <summary>
	/// This is ignored while a tutorial is open. TutorialSeen later calls ImageDisplay.Refresh for
	/// image questions.
	/// </summary>
	public void ImageDownloaded()
	{
		if(!waitingForTutorialPopUp)
			readyToStart = true;
	}
	
	#region Audio and Image
		
    /// <summary>
    /// Plays only when nothing is already playing. Each start sets readyToStart, so a later replay
    /// leads to one more timeBar.resume in Update.
    /// </summary>
    public void PlayAudio()
	{
		if(!audioSource.isPlaying && audioClip.isReadyToPlay)
		{
			audioSource.clip = audioClip;
			audioSource.Play();
			readyToStart = true;
		}
	}
	
	#endregion
	
	#region calcs
	
	/// <summary>
	/// Any user whose ID is not Player1's is treated as player 2.
	/// </summary>
	private bool IamPlayer1()
	{
		return (challengeData.Player1.UserID == User.getID());
	}
		
	/// <summary>
	/// Takes 70 points per second off 1000, with truncation toward zero and no lower bound here.
	/// Example: 2.5 s gives 825, and 15 s gives -50.
	/// </summary>
	private int getScore(float elapsedTime)
    {
        int score = (int) (maxPossibleScore - elapsedTime * 70);
        return score;
    }
		
	#endregion
	
	/// <summary>
	/// These subscriptions are paired with OnDisable, so the static Server events reach this screen
	/// only while it is enabled.
	/// </summary>
	void OnEnable()
	{
		Server.putPowerupsSuccess += putPowerupsSuccess;
		Server.putPowerupsFailed += putPowerupsFailed;
	}
	
	void OnDisable()
	{
		Server.putPowerupsSuccess -= putPowerupsSuccess;
		Server.putPowerupsFailed -= putPowerupsFailed;
	}
	
	/// <summary>
	/// Applies the helper noted in afterSpendingPowerups, then subtracts the price locally,
	/// refreshes the counter and resumes the timer.
	/// </summary>
	private void putPowerupsSuccess(string result)
	{
        Utils.setLoading(false);
		
		if(afterSpendingPowerups == 1)
			UseTimeJoker();
		else if(afterSpendingPowerups == 2)
			UseSplitJoker();
		inputAllowed = true;
		
		afterSpendingPowerups = 0;
		User.addPowerups(-JokersPrice);
		UpdatePowerupsCount();
		timeBar.resume();
	}
	
	/// <summary>
	/// On failure no helper is applied and no powerups are subtracted; the timer and input are
	/// restored.
	/// </summary>
	private void putPowerupsFailed(string errors)
	{
        Utils.setLoading(false);
		timeBar.resume();
		inputAllowed = true;
		
        Debug.LogError(errors);
		afterSpendingPowerups = 0;
	}
	
	/// <summary>
	/// Pauses the timer and blocks input until one of the Server powerup events arrives.
	/// </summary>
	public void JokerTime()
	{
        if(!inputAllowed)
            return;
		
		inputAllowed = false;
		timeBar.pause();
		afterSpendingPowerups = 1;
		Server.PutPowerups(-JokersPrice);
	}
	
	public void JokerSplit()
	{
        if(!inputAllowed)
            return;
		
		inputAllowed = false;
		timeBar.pause();
				
		afterSpendingPowerups = 2;
		Server.PutPowerups(-JokersPrice);
	}
	
	private void UseSplitJoker()
	{
		// Indexes 0..n-1 of the shown options, where n is min(options, labels).
		int[] availableOptions = new int[Math.Min(currentQuestion.Options.Count, optionLabels.Length)];
		for(int i = 0; i<availableOptions.Length; i++)
			availableOptions[i] = i;
		
		// Finds half the options shown (two of four, one of three), all wrong, for the split.
		int[] toKill = new int[availableOptions.Length/2];
		for(int i = 0; i<toKill.Length; i++)
			toKill[i] = -1;
		
		for(int i = 0; i<toKill.Length; i++)
		{
			bool tryAgain = true;
			while(tryAgain)
			{
				// A candidate is redrawn while it is the correct option or equals toKill[0].
				// Checking only the first pick keeps picks distinct while at most two are made.
				int toConsider = NGUITools.RandomRange(0, availableOptions.Length-1);
				
				if(toConsider == correctAnswer ||(toKill.Length>0 && toKill[0]== toConsider))
				{
					tryAgain = true;
				}
				else
				{
					toKill[i] = toConsider;
					tryAgain = false;
				}
			}
		}
		
		//matar
		for(int i = 0; i<toKill.Length; i++)
		{
			// Each removed option is disabled and hidden. The punch at its index bounces from
			// double size down to its own scale, starting 0.2 s after the previous one, with its
			// sound delayed the same amount.
			UIAnchor optionAnchor = optionLabels[toKill[i]].transform.parent.GetComponent<UIAnchor>();
			optionAnchor.widgetContainer.collider.enabled = false;
			NGUITools.SetActive(optionAnchor.gameObject, false);
			
			GameObject punch = optionSplitPunches[toKill[i]];
			Vector3 originalScale = punch.transform.localScale;
			punch.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			NGUITools.SetActive(punch, true);
			
			// The old tween is removed so each use starts from fresh settings.
			TweenScale tween = punch.GetComponent<TweenScale>();
			if(tween != null)
				DestroyImmediate(tween);
			tween = punch.AddComponent<TweenScale>();
			
			tween.from = new Vector3(originalScale.x*2f,originalScale.y*2f, originalScale.z);
		  	tween.to = originalScale;
			tween.method = UITweener.Method.BounceIn;
			tween.delay = 0.2f*i;
			tween.duration = 0.3f;
			tween.Play(true);
			
			if(JokerSplitAudio != null && Utils.GetSoundVolume() > 0)
			{
				Invoke("PlayJokerSplitAudio", 0.2f*i);
			}
        }
		// The split button stays disabled for the rest of this question; showNextQuestion enables
		// it again.
		JokerSplitButton.collider.enabled = false;
		JokerSplitButton.UpdateColor(false, true);
		JokerSplitLabel.alpha = 0.25f;
		
		splitJokerUsed = true;
		// Using a helper resets the count of rounds started without helpers.
		PlayerPrefs.DeleteKey("GamesPlayedWithoutJokers");
	}
	
	private void PlayJokerSplitAudio()
	{
		AudioSource.PlayClipAtPoint(JokerSplitAudio, Camera.main.transform.position);
	}
	
	/// <summary>
	/// Slows the time bar, plays the freeze animations and shows the ice sprites. The button stays
	/// off until the next question.
	/// </summary>
	private void UseTimeJoker()
	{
		if(JokerTimeAudio != null && Utils.GetSoundVolume() > 0)
			AudioSource.PlayClipAtPoint(JokerTimeAudio, Camera.main.transform.position);
		
		timeBar.slowDown();
		foreach(UITweener icon in freezeAnimations)
		{
			icon.Reset();
			icon.Play(true);
		}
		foreach(UISprite icon in freezeIces)
			icon.enabled = true;
		
		JokerTimeButton.collider.enabled = false;
		JokerTimeButton.UpdateColor(false, true);
		JokerTimeLabel.alpha = 0.25f;
		
		timeJokerUsed = true;
		PlayerPrefs.DeleteKey("GamesPlayedWithoutJokers");
	}
	
    /// <summary>
    /// The shared challengeData object is destroyed before the home scene loads, so a later lookup
    /// by name no longer finds this round's data.
    /// </summary>
    public void Back()
    {
        Utils.setLoading(true);
		GameObject dataHolder=GameObject.Find("challengeData");
		if(dataHolder!=null)
			DestroyImmediate(dataHolder);

        StartCoroutine("LoadDelayed", "MenuHome");
    }
	
	/// <summary>
	/// A failed audio load leaves the round; closing the audio tutorial moves on to any helper
	/// tutorial still unseen, outside academic rounds.
	/// </summary>
	public void onYes(string token)
	{
		if(token.Equals("loadAudioFailed"))
		{
			Back();
		}
		else if(token.Equals("AudioTutorial") )
		{			
			if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerTime", 0)<1)
				ShowTutorialJokerTime();
			else if(!challengeData.isAcademic && PlayerPrefs.GetInt("TutorialJokerSplit", 0)<1)
				ShowTutorialJokerSplit();
			else
				waitingForTutorialPopUp = false;
			
			// The audio tutorial counts as seen only once its popup is confirmed.
			PlayerPrefs.SetInt("TutorialAudio", 1);
		}
	}
	
	/// <summary>
	/// The time tutorial applies the time helper for free, then clears timeJokerUsed so the
	/// recorded answer is not flagged. The split tutorial does the same with the split helper.
	/// </summary>
	public void TutorialSeen(string token)
	{
		bool showQuestion = false;
		if(token=="TutorialJokerTime")
		{
			PlayerPrefs.SetInt("TutorialJokerTime", 1);
			UseTimeJoker();
			timeJokerUsed = false;
			
			// The chained split tutorial opens 1 s later through Invoke. Input stays blocked until
			// it is seen.
			if(optionLabels.Length<3)
				showQuestion = true;
			else
				Invoke("ShowTutorialJokerSplit", 1);
		}
		else if(token=="TutorialJokerSplit")
		{
			PlayerPrefs.SetInt("TutorialJokerSplit", 1);
			UseSplitJoker();
			splitJokerUsed = false;
			showQuestion = true;
		}
		
		// After the last tutorial, input reopens. Text and audio questions set readyToStart, while
		// image questions refresh and wait for ImageDownloaded.
		if(showQuestion)
		{
			inputAllowed = true;
			waitingForTutorialPopUp = false;
			if(currentQuestion.MediaType == null ||  currentQuestion.MediaType.ToLower().StartsWith("text")) //texto
			{
				readyToStart = true;
			}
			else if(currentQuestion.MediaType.ToLower().StartsWith("image")) //imagem
			{
				ImageDisplay.Refresh();
			}
			else //áudio
			{
				readyToStart = true;
			}
		}
	}
	
	private void ShowTutorialJokerTime()
	{
		// Blocks the timer start and input. Init receives this object and the token that
		// TutorialSeen checks.
		waitingForTutorialPopUp = true;
		inputAllowed = false;
		NGUITools.SetActive(TutorialJokerTime.gameObject, true);
		TutorialJokerTime.Init(gameObject, "TutorialJokerTime");
	}
	
	private void ShowTutorialJokerSplit()
	{
		waitingForTutorialPopUp = true;
		inputAllowed = false;
		NGUITools.SetActive(TutorialJokerSplit.gameObject, true);
		TutorialJokerSplit.Init(gameObject, "TutorialJokerSplit");
	}
	
	/// <summary>
	/// On resume the current question, unless already answered, is recorded as a wrong answer
	/// with 0 points and the round moves on at once, so pausing the app cannot be used to stop the
	/// timer.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		// Example: on question index 2 with two answers stored, the count equals 2, so a zero
		// answer is inserted. Once the question is answered, the count is 3 and nothing happens.
		if(!paused && (IamPlayer1() ? challengeData.Player1Answers : challengeData.Player2Answers).Count == challengeData.currentQuestion)
		{
			inputAllowed = false;
			timeBar.pause();
			ChallengeAnswer answer = new ChallengeAnswer();
			answer.QuestionID = currentQuestion.Id;
			answer.ElapsedTime = 0;
			answer.SplitJokerUsed = splitJokerUsed;
			answer.TimeJokerUsed = timeJokerUsed;
		    answer.Score = 0;
			answer.givenAnswer = string.Empty;
	
			NGUITools.SetActive(stars[challengeData.currentQuestion].gameObject, true);
		    stars[challengeData.currentQuestion].color = wrongColor; //vermelho
			
			if(IamPlayer1())
				challengeData.Player1Answers.Insert(challengeData.currentQuestion, answer);
			else
				challengeData.Player2Answers.Insert(challengeData.currentQuestion, answer);
			readyForNextQuestion = true;
			nextQuestionCurrentPause = 0;
		}
	}
	
	/// <summary>
	/// Bounces both helper icons from 1.5 times their target scale. Each icon's tween is created
	/// once and reused, and Reset restarts it on every call.
	/// </summary>
	public void timePortionEventLaunched()
	{
		GameObject go = JokerTimeButton.transform.Find("icon").gameObject;
		TweenScale tween = go.GetComponent<TweenScale>();
		if(tween==null )
		{
			tween = go.AddComponent<TweenScale>();
			tween.to = new Vector3(68,70,1);
			tween.from = tween.to*1.5f;
			tween.duration = 0.6f;
			tween.method = UITweener.Method.BounceIn;
		}
		tween.Reset();
		tween.Play(true);
		
		go = JokerSplitButton.transform.Find("icon").gameObject;
		tween = go.GetComponent<TweenScale>();
		if(tween==null )
		{
			tween = go.AddComponent<TweenScale>();
			tween.to = new Vector3(71,70,1);
			tween.from = tween.to*1.5f;
			tween.duration = 0.6f;
			tween.method = UITweener.Method.BounceIn;
		}
		tween.Reset();
		tween.Play(true);
	}
	
	/// <summary>
	/// Loads the named scene after a 0.1 s wait; callers turn the loading indicator on first.
	/// </summary>
	IEnumerator LoadDelayed(string NextLevel)
	{
        yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
    }

	/// <summary>
	/// Downloads the clip from the question's Title URL. On success, audioClip is set as a 2D
	/// streamed clip, and Update plays it once ready.
	/// </summary>
	IEnumerator LoadAudio(string audioURL)
	{
		WWW loader = new WWW(audioURL);
		yield return loader; 
		
		if(!string.IsNullOrEmpty(loader.error) || loader.audioClip==null)
		{
			// On a failed load the timer is still allowed to start once no tutorial is open, so
			// the question stays answerable without audio.
			readyToStart = true;
		}
		else
		{
			audioClip = loader.GetAudioClip(false, true);
		}
	}

}
