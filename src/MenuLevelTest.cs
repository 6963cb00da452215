/*
 * Runs a placement test. Start finds or creates a challengeData object and requests questions; the
 * reply fills its list and shows the first question. Each answer colours the chosen option, counts
 * correct answers per question level, and arms a one-second pause in Update before the next
 * question. After the last question the counts pick a level, which is saved to the profile before
 * the result scene loads. OnDisable destroys challengeData, so each visit starts from a fresh
 * object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MenuLevelTest : MonoBehaviour {
	
	public UILabel TextQuestion;
	public UISprite[] circles;	
	public GameObject optionsRoot;
	public UILabel[] optionLabels;
	
	ChallengeData challengeData;
	private ChallengeQuestion currentQuestion;
	/// <summary>
	/// The slot of the shuffled labels that holds the correct answer. It is compared with the digit
	/// at the end of the clicked option's name.
	/// </summary>
	private int correctAnswer;

	private bool readyForNextQuestion = false;
	private float nextQuestionPause = 1f;
	private float nextQuestionCurrentPause = 1f;

	private Color correctColor = new Color(0.56f, 0.93f, 0.08f);
	private Color wrongColor = new Color(1, 0.23f, 0.1f);

	private bool inputAllowed = true;

	/// <summary>
	/// Correct answers per question level, indexed by ChallengeQuestion.Level, so levels must be 0
	/// to 2. Only the first two counts decide the result.
	/// </summary>
	private int[] correctAnswersLevels = {0,0,0};

	void Awake () {
		Utils.setLoading(true);
	}

	void Start () {

		// An existing challengeData object found by name is reused; otherwise one is created.
		GameObject gobj = GameObject.Find("challengeData");

		if(gobj == null) {
			gobj = new GameObject("challengeData");
			gobj.AddComponent<ChallengeData>();
		}

		challengeData = gobj.GetComponent<ChallengeData>();
		Server.GetLevelTestQuestions();
	}

	void showNextQuestion () {

		// currentQuestion is pre-incremented from -1, so the first question shown is index 0.
		challengeData.currentQuestion++;

		if(challengeData.currentQuestion < challengeData.Questions.Count){

			inputAllowed = true;

			NGUITools.SetActive( optionsRoot, false );
			for(int i = 0; i < optionLabels.Length; i++) {
				optionLabels[i].text = "";
			}

			correctAnswer = 0;

			//Set first X circles alpha to 1 (to show them as answered)
			for(int i = 0; i < challengeData.currentQuestion; i++) {
				circles[i].alpha = 1;				
			}				

			currentQuestion = challengeData.Questions[challengeData.currentQuestion];

			NGUITools.SetActive( optionsRoot, true );
			//Set colors
			Transform optionBackrounds = optionsRoot.transform.Find("OptionsBackgrounds");
			for(int i = 0; i < optionBackrounds.childCount; i++) {

				// Each option is darker in red and green than the one before, with full blue.
				// Option 0 is (52/256, 164/256, 1), about (0.20, 0.64, 1); option 1 is (32/256,
				// 154/256, 1). Hover and pressed add 30/256 to green.
				Color backgroundColor = new Color((52-(i*20))/256f,(164-(i*10))/256f,1);
				Color pressedColor = new Color((52-(i*20))/256f,(164-(i*10)+30)/256f,1);

				GameObject opt = optionBackrounds.Find("opt"+i).gameObject;
				opt.GetComponent<UISprite>().color = backgroundColor;
				opt.GetComponent<UIButtonColor>().defaultColor = backgroundColor;
				opt.GetComponent<UIButtonColor>().hover = pressedColor;
				opt.GetComponent<UIButtonColor>().pressed = pressedColor;
				opt.collider.enabled = true;
			}
			
			Debug.Log(currentQuestion.Options.Count);
			
			// Empty options are removed from the back, so removals don't shift entries not yet
			// visited. The loop stops before index 0, so the correct answer used below is never
			// removed.
			for(int i = currentQuestion.Options.Count - 1; i > 0; i--) {
				Debug.Log(currentQuestion.Options[i]);
				if(currentQuestion.Options[i] == null || currentQuestion.Options[i] == "") {
					currentQuestion.Options.RemoveAt(i);
				}
			}
			
			// After shuffling, the slot whose text equals Options[0] becomes correctAnswer; if no
			// shown slot matches, it stays 0. If the correct text appears twice, the later slot
			// wins.
			string[] optionsArray = Utils.RandomizeStrings(currentQuestion.Options.ToArray());
			
			for(int i = 0; i < currentQuestion.Options.Count && i < optionLabels.Length; i++) {
				if(optionsArray[i] == currentQuestion.Options[0]) {
					correctAnswer = i;
				}
				optionLabels[i].text = optionsArray[i];				
			}

			TextQuestion.text = "";
			TextQuestion.text = currentQuestion.Question;				
		

		}else{

			// Past the last question, the counter returns to 0 and loading shows while the chosen
			// level is saved.
			challengeData.currentQuestion = 0;
			Utils.setLoading(true);
			
			Debug.Log(correctAnswersLevels[0] + "  " + correctAnswersLevels[1] + "  " + correctAnswersLevels[2]);

			// Level-0 correct answers below 4 give LEVELS[0], and below 6 give LEVELS[1]. From 6
			// up, level-1 correct answers below 5 give LEVELS[2], otherwise LEVELS[3]. Example: 7
			// and 4 give LEVELS[2]; 6 and 5 give LEVELS[3].
			if(correctAnswersLevels[0] < 4){
				sendLevel(UserData.LEVELS[0]);
			}else if(correctAnswersLevels[0] < 6){
				sendLevel(UserData.LEVELS[1]);
			}else if(correctAnswersLevels[1] < 5){
				sendLevel(UserData.LEVELS[2]);
			}else{
				sendLevel(UserData.LEVELS[3]);
			}
		}
	
	}

	void OnOptionClicked (GameObject source) {

		// Blocks further taps until showNextQuestion re-enables input, so each question is
		// answered once.
		if(!inputAllowed)
				return;

		inputAllowed = false;
		
		ChallengeAnswer answer = new ChallengeAnswer();
		answer.QuestionID = currentQuestion.Id;

		// The option index is the last character of the button's name, as in "opt0", so only
		// single-digit indexes parse correctly.
		int index = System.Convert.ToInt32(source.name.Substring(source.name.Length-1));

		if( index == correctAnswer ){
			
			source.GetComponent<UISprite>().color = correctColor;
			source.GetComponent<UIButtonColor>().defaultColor = correctColor;
			source.GetComponent<UIButtonColor>().hover = correctColor;
			source.GetComponent<UIButtonColor>().pressed = correctColor;

			correctAnswersLevels[currentQuestion.Level]++;

		}else{

			source.GetComponent<UISprite>().color = wrongColor;
			source.GetComponent<UIButtonColor>().defaultColor = wrongColor;
			source.GetComponent<UIButtonColor>().hover = wrongColor;
			source.GetComponent<UIButtonColor>().pressed = wrongColor;
			
		}

		circles[challengeData.currentQuestion].alpha = 1;

		readyForNextQuestion = true;
	}

	void Update () {
		if(readyForNextQuestion){
			// Counts down one second from the click, then resets the timer and shows the next
			// question.
			nextQuestionCurrentPause -= Time.deltaTime;
			if(nextQuestionCurrentPause < 0){
				nextQuestionCurrentPause = nextQuestionPause;
				readyForNextQuestion = false;
				showNextQuestion();
			}
		}
	}

	void OnEnable() {

		Server.getLevelTestQuestionsSuccessEvent += getQuestionsSuccess;
		Server.getLevelTestQuestionsFailedEvent += getQuestionsFailed;

		Server.putProfileSuccessEvent += onPutSuccess;
		Server.putProfileFailedEvent += onPutFailed;
	}
	
	void OnDisable () {

		Server.getLevelTestQuestionsSuccessEvent -= getQuestionsSuccess;
		Server.getLevelTestQuestionsFailedEvent -= getQuestionsFailed;

		Server.putProfileSuccessEvent -= onPutSuccess;
		Server.putProfileFailedEvent -= onPutFailed;

		GameObject gobj = GameObject.Find("challengeData");
		
		if(gobj != null) {
			DestroyImmediate(gobj);
		}

	}

	private void getQuestionsSuccess(string result) {
		IList challengeQuestionsList = (IList) Json.Deserialize(result);

		// An empty reply uses the failure token, so onYes sends the user back to login either way.
		// Loading is cleared in both branches.
		if(challengeQuestionsList.Count < 1){
			Utils.showPopUp(gameObject, "Panel", "getQuestionsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , Localization.instance.Get("ChallengeQuestionsNotFound"), false);
		}else{

			foreach (IDictionary cqItem in challengeQuestionsList){

				ChallengeQuestion cqObj = new ChallengeQuestion();
				
				cqObj.Id = Convert.ToInt32(cqItem["id"]);				
				cqObj.Level = Convert.ToInt32(cqItem["level"]);				
				cqObj.MediaType = (string)cqItem["media_type"];				
				cqObj.Title = (string)cqItem["title"];
				cqObj.Question = (string)cqItem["question"];				
				cqObj.Help = (string)cqItem["tip"];
				
				// Options
				IList options_list = (IList) cqItem["options"];
				
				// Options keep server order; the first one is treated as the correct answer when
				// the question is shown.
				foreach (string o in options_list){							
					cqObj.Options.Add(o);
				}
				
				challengeData.Questions.Add(cqObj);
			}

			showNextQuestion();
		}

		Utils.setLoading(false);

	}

	private void getQuestionsFailed(string errors) {
		Utils.setLoading(false);
		Utils.showPopUp(gameObject, "Panel", "getQuestionsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , errors, false);
	}

	private void sendLevel(int lvl) {

		Utils.setLoading(true);

		User.setLevel(lvl);
		Server.PutProfile();
		
	}	

	public void onPutSuccess(string result){
		
		StartCoroutine("LoadDelayed","MenuLevelTestResult");
		
	}

	/// <summary>
	/// A failed save resets the level to -1 and returns to login.
	/// </summary>
	public void onPutFailed(string errors){
		
		Utils.setLoading(false);
		Utils.showPopUp(this.gameObject, "Panel", "putFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , errors, false);
		
		User.setLevel(-1);
		Back();
		
	}

	public void onYes(string token) 
	{
		if (token.Equals("getQuestionsFailed")) 
		{
			Back();
		}			
	}
	
	public void Back () {
		Utils.setLoading(true);
		StartCoroutine("LoadDelayed","MenuLogin");
	}
	
	IEnumerator LoadDelayed(string NextLevel) {
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
	}
}
