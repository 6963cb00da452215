using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One challenge being played: both players, the questions and each player's answers. It lives on
/// a GameObject named "challengeData" (or "nextChallengeData" for the one after it) kept across
/// scene loads, which every challenge scene looks up by name.
/// </summary>
public class ChallengeData : MonoBehaviour {

	// Skill ids, as the server and MenuChallengeWinLose number them.
	public const int LISTENING = 0;
	public const int READING = 1;
	public const int WRITING = 2;

	public int ID;
	public int TypeID;
	// Below 0 means not chosen yet: MenuChallengeSelect rolls a skill and themes then.
	public int SkillID = -1;
	public int ThemeID = -1;
	public int ThemeIDtmp = -1;

	public UserData Player1;
	public UserData Player2;
	public string TauntQuote = string.Empty;
	public bool isAcademic;

	public List<ChallengeQuestion> Questions = new List<ChallengeQuestion>();
	public List<ChallengeAnswer> Player1Answers = new List<ChallengeAnswer>();
	public List<ChallengeAnswer> Player2Answers = new List<ChallengeAnswer>();

	/// <summary>
	/// The rounds raise it before showing a question and store each answer at it, so it starts one
	/// below the first question.
	/// </summary>
	public int currentQuestion = -1;

	/// <summary>
	/// Sum of the scores of player 1's answers (player 1) or player 2's (any other number).
	/// </summary>
	public int GetTotalScore(int player) {
		List<ChallengeAnswer> answers = (player == 1) ? Player1Answers : Player2Answers;
		int total = 0;
		foreach (ChallengeAnswer answer in answers) {
			if (answer != null)
				total += answer.Score;
		}
		return total;
	}
}
