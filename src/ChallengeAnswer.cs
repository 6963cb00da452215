/// <summary>
/// One player's answer to one question: the time it took, the jokers used and the points it got
/// (0 when wrong).
/// </summary>
public class ChallengeAnswer {
	public int QuestionID;
	public float ElapsedTime;
	public bool SplitJokerUsed;
	public bool TimeJokerUsed;
	public int Score;
	public string givenAnswer = string.Empty;
}
