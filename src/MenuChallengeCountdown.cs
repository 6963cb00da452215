/*
 * Shows both players' avatars and a five-second countdown while the round's questions arrive, then
 * opens the quiz screen that fits the first question. Start reads the shared challengeData object
 * and requests questions from Server only if none are stored yet. onGetQuestionsSuccess parses the
 * JSON list into ChallengeQuestion objects and sets questionsReceived. Update runs the countdown
 * after a one-second pause and leaves once the count has ended and questions are in. An empty or
 * failed fetch shows a popup whose confirm returns to home or to challenge selection.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;

public class MenuChallengeCountdown : MonoBehaviour
{
	public AvatarIcon P1AvatarIcon, P2AvatarIcon;
	public UILabel countDownText, countDownLabel;
	public UISprite countDownCircle;
	/// <summary>
	/// currentSecond counts down from 5 once initialPause (1 s) has passed; it is shown rounded to
	/// whole seconds.
	/// </summary>
	float currentSecond = 5f;
    float initialPause = 1;
	
	public AudioClip ambientSound, countSound, countEndSound;
	private AudioSource ambientAudioSource, normalAudioSource;
	private bool ambientIsPlaying;
	
	private ChallengeData challengeData;	
	private bool countDown, questionsReceived;
	/// <summary>
	/// When set, a failed fetch returns to challenge selection instead of home.
	/// </summary>
	private bool backIsSelect;
	// Use this for initialization
	void Start () 
	{
		// Expects at least two AudioSources on the main camera: the first for the ambient sound
		// and the second for the count sounds.
		AudioSource[] ars = Camera.mainCamera.GetComponents<AudioSource>();
		ambientAudioSource = ars[0];
		normalAudioSource = ars[1];

		countDownText.text = Localization.instance.Get("MenuChallengeCountdownStartingIn");
		//veio de uma challenge multiplayer
		backIsSelect = PlayerPrefs.GetInt("BackIsSelect", 0)>0;
		// The key is deleted right after reading, so it applies to this visit only.
		PlayerPrefs.DeleteKey("BackIsSelect");
		
        GameObject dataHolder=GameObject.Find("challengeData");
        if(dataHolder!=null)
        {
        	challengeData= dataHolder.GetComponent<ChallengeData>();
			setAvatarIcons();
			countDown = true;
			
			if(challengeData.Questions.Count<1)
			{
				//pega as questionsChallenge
				int level = UserData.LEVELS[0];
				// The lower of the two levels is used unless either player is at LEVELS[0].
				// Example: levels 3 and 5 request level 3.
				if(challengeData.Player1.Level!= UserData.LEVELS[0] && challengeData.Player2.Level!= UserData.LEVELS[0])
					level = ( (challengeData.Player1.Level <= challengeData.Player2.Level)?challengeData.Player1.Level:challengeData.Player2.Level);
				else
					challengeData.ThemeID = UserData.NEWBIE_THEME; //caso seja newbie, mudar o THEME pra newbie, pq na hora em que criou esse challenge pode ter sido por theme.
				
				Server.GetQuestions(level, challengeData.ThemeID, challengeData.SkillID);
			}
			else
				questionsReceived = true;
        }
	}
	
	private void setAvatarIcons()
	{
        //p1
        AvatarColorSet colorSetP1 = Utils.getAvatarColorSet(challengeData.Player1.ColorSet);
		P1AvatarIcon.primaryColor = colorSetP1.primaryColor;
		P1AvatarIcon.secondaryColor = colorSetP1.secondaryColor;
		P1AvatarIcon.markIndex = challengeData.Player1.Mark;
		P1AvatarIcon.RefreshNow();
		
		//p2
		AvatarColorSet colorSetP2 = Utils.getAvatarColorSet(challengeData.Player2.ColorSet);		
		P2AvatarIcon.primaryColor = colorSetP2.primaryColor;
		P2AvatarIcon.secondaryColor = colorSetP2.secondaryColor;
		P2AvatarIcon.markIndex = challengeData.Player2.Mark;
		P2AvatarIcon.RefreshNow();
	}
	
	void Update()
	{
		if(countDown)
		{
			initialPause-=Time.deltaTime;
            if (initialPause < 0)
            {
                if(Utils.GetSoundVolume() > 0 && !ambientIsPlaying)
                {
					ambientAudioSource.PlayOneShot(ambientSound);
					ambientIsPlaying = true;
				}
				// A sound plays when the rounded second changes. Example: 4.51 to 4.49 changes 5
				// to 4 and plays the count sound; reaching rounded 0 plays the end sound instead.
				int previousSecond = Mathf.RoundToInt(currentSecond);
				currentSecond-=Time.deltaTime;
				if(currentSecond>=0)
				{				
					int roundedCurrentSecond = Mathf.RoundToInt(currentSecond);
					countDownLabel.text = string.Empty + roundedCurrentSecond;
					
					if(previousSecond != roundedCurrentSecond)
					{
						if(roundedCurrentSecond>0)
						{
							if(Utils.GetSoundVolume() > 0)
		                        normalAudioSource.PlayOneShot(countSound);
						}
						else
						{
							if(Utils.GetSoundVolume() > 0)
		                        normalAudioSource.PlayOneShot(countEndSound);
						}
					}
				}
				else
					countDown = false;
			}
		}
        /* SE JÁ PRONTOU A CONTAGEM E CHEGOU UMA RESPOSTA */
        if(questionsReceived && currentSecond<=0)
        {
        	// Clearing the flag starts the load once. Writing skill, or fewer than two non-empty
        	// options, opens writing. A missing third option opens true/false; otherwise the
        	// multiple-choice screen opens.
        	questionsReceived = false;
        	Utils.setLoading(true);
			//se view for writing
			if(challengeData.SkillID == ChallengeData.WRITING || challengeData.Questions[0].Options.Count<2 || challengeData.Questions[0].Options[1]==null || challengeData.Questions[0].Options[1]==string.Empty)
				StartCoroutine("LoadDelayed", "MenuChallengeWriting");
			else if(challengeData.Questions[0].Options.Count<3 || challengeData.Questions[0].Options[2]==null || challengeData.Questions[0].Options[2]==string.Empty)
				StartCoroutine("LoadDelayed", "MenuChallengeTrueFalse");
			else
				StartCoroutine("LoadDelayed", "MenuChallenge");
        }
	}
	/// <summary>
	/// Removes the plugin's listener and ad, and pairs the question event subscriptions with
	/// OnDisable.
	/// </summary>
	void OnEnable()
	{
		FlurryPlugin.removeListener(gameObject);
		FlurryPlugin.removeAd();
		Server.getQuestionsSuccessEvent += onGetQuestionsSuccess;
		Server.getQuestionsFailedEvent += onGetQuestionsFailed;
	}
	
	void OnDisable()
	{
		FlurryPlugin.removeListener(gameObject);
		FlurryPlugin.removeAd();
		Server.getQuestionsSuccessEvent -= onGetQuestionsSuccess;
		Server.getQuestionsFailedEvent -= onGetQuestionsFailed;
	}
	
	private void onGetQuestionsSuccess(string result)
    {
		//se não tem questions pelo nivel.tema.skill
		var N = (IList) Json.Deserialize(result);
        // A null or empty list takes the same popup token as a failed request.
        if(N == null || N.Count<1)
        {
				Utils.showPopUp(gameObject, "Panel", "getQuestionsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("ChallengeQuestionsNotFound"), false);
        }
        else
        {
            // Every question in the list must carry id, level, media_type, title, question, tip
            // and options, or the casts fail.
            foreach (IDictionary postDict in N)
            {
                ChallengeQuestion question = new ChallengeQuestion();
                // MiniJSON gives numbers as long or double, so id and level are converted with
                // Convert.ToInt32.
                question.Id = Convert.ToInt32(postDict["id"]);
                question.Level = Convert.ToInt32(postDict["level"]);
                question.MediaType = (string) postDict["media_type"];
                question.Title = (string) postDict["title"];
                question.Question = (string) postDict["question"];
                question.Help = (string) postDict["tip"];
                IList options = (IList) postDict["options"];
                // Option order is kept as received; MenuChallenge treats the first option as the
                // correct one.
                foreach(string option in options)
                {
                    question.Options.Add(option);
                }
                challengeData.Questions.Add(question);
            }
            // Questions are appended to the shared list, and the flag lets Update leave once the
            // count has ended.
            questionsReceived = true;
		}
	}
	
	private void onGetQuestionsFailed(string errors)
	{
		Utils.showPopUp(gameObject, "Panel", "getQuestionsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
	}
	
	#region popups
	
	/// <summary>
	/// When coming from challenge selection, ForceRandomizeThemes is set before returning there.
	/// </summary>
	public void onYes(string token)
	{
		if(token.Equals("getQuestionsFailed"))
		{
			Utils.setLoading(true);
			if(!backIsSelect)
				StartCoroutine("LoadDelayed", "MenuHome");
			else
			{
				PlayerPrefs.SetInt("ForceRandomizeThemes", 1);
				StartCoroutine("LoadDelayed", "MenuChallengeSelect");
			}
		}
	}
	
	#endregion 
	
	IEnumerator LoadDelayed(string NextLevel)
	{
        yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(NextLevel);
    }
}
