using UnityEngine;

/// <summary>
/// One question's row on MenuChallengeResult: the skill's icon and, for each player, a mark
/// coloured right (score above 0) or wrong with the answer's score. A player with no answer for
/// the question (null) shows nothing.
/// </summary>
public class ChallengeResultEntry : MonoBehaviour {
	public UISprite SkillIcon;
	public UISprite P1Mark;
	public UILabel P1Score;
	public UISprite P2Mark;
	public UILabel P2Score;

	private Color correctColor = new Color(0.56f, 0.93f, 0.08f);
	private Color wrongColor = new Color(1f, 0.23f, 0.1f);

	public void Init(int skillID, ChallengeAnswer answer1, ChallengeAnswer answer2)
	{
		if (SkillIcon != null)
			SkillIcon.spriteName = Localization.instance.Get("ChallengeSkill" + skillID + "Sprite");

		ShowAnswer(P1Mark, P1Score, answer1);
		ShowAnswer(P2Mark, P2Score, answer2);
	}

	private void ShowAnswer(UISprite mark, UILabel score, ChallengeAnswer answer)
	{
		bool answered = answer != null;
		if (mark != null) {
			NGUITools.SetActive(mark.gameObject, answered);
			if (answered)
				mark.color = (answer.Score > 0) ? correctColor : wrongColor;
		}
		if (score != null) {
			NGUITools.SetActive(score.gameObject, answered);
			score.text = answered ? "" + answer.Score : string.Empty;
		}
	}
}
