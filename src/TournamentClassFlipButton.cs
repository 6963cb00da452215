using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One row in the home list for a class challenge set by the player's teacher. Its dictionary
/// (from Server.GetAcademicChallenges) has id, title, skill, theme, exercise_type, message,
/// teacher (id, uid, name, level, mark, color, provider; also given as joined, the student being
/// owner) and data.questions (id, level, title, question, tip, media_type, options). Continuing it
/// plays the challenge alone, without jokers.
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
		int skill = IntOf(challenge, "skill", ChallengeData.READING);
		int theme = IntOf(challenge, "theme", -1);
		string title = challenge["title"] as string;
		if (string.IsNullOrEmpty(title))
			title = challenge["message"] as string;

		if (TitleLabel != null)
			TitleLabel.text = string.IsNullOrEmpty(title) ? teacher.Name : title;
		if (TeacherName != null)
			TeacherName.text = teacher.Name;
		if (SkillLabel != null)
			SkillLabel.text = Localization.instance.Get("ChallengeSkill" + skill);
		if (SkillSprite != null)
			SkillSprite.spriteName = Localization.instance.Get("ChallengeSkill" + skill + "Sprite");
		if (ThemeLabel != null)
			ThemeLabel.text = (theme >= 0) ? Localization.instance.Get("ChallengeTheme" + theme) : string.Empty;

		// prepare flip action
		if (onFlipButtonMessage != null) {
			onFlipButtonMessage.target = listener;
			if (string.IsNullOrEmpty(onFlipButtonMessage.functionName))
				onFlipButtonMessage.functionName = "OnFlip";
		}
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
		challengeData.ID = IntOf(challengeDictionary, "id", 0);
		challengeData.SkillID = IntOf(challengeDictionary, "skill", ChallengeData.READING);
		challengeData.ThemeID = IntOf(challengeDictionary, "theme", -1);
		challengeData.TypeID = IntOf(challengeDictionary, "exercise_type", 0);
		challengeData.TauntQuote = (challengeDictionary["message"] as string) ?? string.Empty;
		challengeData.Player1 = User.getAsUserData();
		challengeData.Player2 = GetTeacher();

		IDictionary allData = challengeDictionary["data"] as IDictionary;
		IList questionsData = (allData != null) ? allData["questions"] as IList : challengeDictionary["questions"] as IList;
		if (questionsData != null) {
			foreach (IDictionary letData in questionsData) {
				ChallengeQuestion let = new ChallengeQuestion();
				let.Id = IntOf(letData, "id", 0);
				let.Level = IntOf(letData, "level", 0);
				let.Title = (letData["title"] as string) ?? string.Empty;
				let.Question = (letData["question"] as string) ?? string.Empty;
				let.Help = (letData["tip"] as string) ?? string.Empty;
				let.MediaType = letData["media_type"] as string;
				IList options = letData["options"] as IList;
				if (options != null) {
					foreach (object option in options)
						let.Options.Add(option as string);
				}
				challengeData.Questions.Add(let);
			}
		}

		// Kept across the load; the countdown and the rounds find it by name.
		DontDestroyOnLoad(dataObject);

		StartCoroutine("LoadDelayed", "MenuChallengeCountdown");
	}

	private UserData GetTeacher()
	{
		UserData teacher = new UserData();
		IDictionary owner = (challengeDictionary["teacher"] as IDictionary) ?? (challengeDictionary["joined"] as IDictionary);
		if (owner != null) {
			teacher.UserID = "" + IntOf(owner, "id", 0);
			teacher.FacebookID = (owner["uid"] as string) ?? "0";
			teacher.Name = (owner["name"] as string) ?? string.Empty;
			teacher.Level = IntOf(owner, "level", UserData.LEVELS[0]);
			teacher.Mark = IntOf(owner, "mark", 0);
			teacher.ColorSet = IntOf(owner, "color", 0);
			teacher.Provider = (owner["provider"] as string) ?? string.Empty;
		} else {
			teacher.Name = User.getAcademy();
		}
		return teacher;
	}

	private static int IntOf(IDictionary data, string key, int fallback)
	{
		object value = (data != null) ? data[key] : null;
		return (value != null) ? Convert.ToInt32(value) : fallback;
	}

	IEnumerator LoadDelayed(string sceneName)
	{
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevel(sceneName);
	}
}
