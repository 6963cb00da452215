using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One row in the home list for a class challenge set by the player's teacher. Its dictionary
/// (from Server.GetAcademicChallenges) has id, title, skill, theme, exercise_type, message,
/// teacher (id, uid, name, level, mark, color, provider) and data.questions (id, level, title,
/// question, tip, media_type, options). Continuing it plays the challenge alone, without jokers.
/// </summary>
public class TournamentClassFlipButton : MonoBehaviour {
	public UILabel TitleLabel;
	public UILabel TeacherName;
	public UILabel SkillLabel;
	public UISprite SkillSprite;
	public UILabel ThemeLabel;
	public UIButtonMessage onFlipButtonMessage;

	private IDictionary challengeDictionary;

	public void Init(IDictionary challenge, GameObject listener)
	{
		challengeDictionary = challenge;

		UserData teacher = GetTeacher();
		int skill = Convert.ToInt32(challenge["skill"]);
		int theme = Convert.ToInt32(challenge["theme"]);

		TitleLabel.text = (string)challenge["title"];
		TeacherName.text = teacher.Name;
		SkillLabel.text = Localization.instance.Get("ChallengeSkill" + skill);
		SkillSprite.spriteName = Localization.instance.Get("ChallengeSkill" + skill + "Sprite");
		ThemeLabel.text = Localization.instance.Get("ChallengeTheme" + theme);

		// prepare flip action
		onFlipButtonMessage.target = listener;
	}

	/// <summary>
	/// Builds the "challengeData" the challenge scenes read (the local player as Player1, the teacher
	/// as Player2) and goes to the countdown, which fetches questions only when none came.
	/// </summary>
	public void OnContinue()
	{
		Utils.ClearCacheObjects();
		Utils.setLoading(true);

		GameObject dataObject = new GameObject("challengeData");
		ChallengeData challengeData = dataObject.AddComponent<ChallengeData>();
		challengeData.isAcademic = true;
		challengeData.ID = Convert.ToInt32(challengeDictionary["id"]);
		challengeData.SkillID = Convert.ToInt32(challengeDictionary["skill"]);
		challengeData.ThemeID = Convert.ToInt32(challengeDictionary["theme"]);
		challengeData.TypeID = Convert.ToInt32(challengeDictionary["exercise_type"]);
		challengeData.TauntQuote = (string)challengeDictionary["message"];
		challengeData.Player1 = User.getAsUserData();
		challengeData.Player2 = GetTeacher();

		IDictionary allData = (IDictionary)challengeDictionary["data"];
		IList questionsData = (IList)allData["questions"];
		foreach (IDictionary letData in questionsData) {
			ChallengeQuestion let = new ChallengeQuestion();
			let.Id = Convert.ToInt32(letData["id"]);
			let.Level = Convert.ToInt32(letData["level"]);
			let.Title = (string)letData["title"];
			let.Question = (string)letData["question"];
			let.Help = (string)letData["tip"];
			let.MediaType = (string)letData["media_type"];
			IList options = (IList)letData["options"];
			foreach (string option in options)
				let.Options.Add(option);
			challengeData.Questions.Add(let);
		}

		// Kept across the load; the countdown and the rounds find it by name.
		DontDestroyOnLoad(dataObject);

		StartCoroutine("LoadDelayed", "MenuChallengeCountdown");
	}

	private UserData GetTeacher()
	{
		IDictionary owner = (IDictionary)challengeDictionary["teacher"];
		UserData teacher = new UserData();
		teacher.UserID = "" + Convert.ToInt32(owner["id"]);
		teacher.FacebookID = (string)owner["uid"];
		teacher.Name = (string)owner["name"];
		teacher.Level = Convert.ToInt32(owner["level"]);
		teacher.Mark = Convert.ToInt32(owner["mark"]);
		teacher.ColorSet = Convert.ToInt32(owner["color"]);
		teacher.Provider = (string)owner["provider"];
		return teacher;
	}

	IEnumerator LoadDelayed(string sceneName)
	{
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(sceneName);
	}
}
