using UnityEngine;

/// <summary>
/// The rival's tab on MenuChallengeReady: name, level and skill shares (reading, writing,
/// listening), each a percentage of the challenge maximum as MenuUserProfile shows them.
/// </summary>
public class ChallengeReadyContactTab : MonoBehaviour {
	public UILabel NameLabel;
	public UILabel LevelLabel;
	// reading, writing, listening
	public UILabel[] ExperiencesLabels;
	public UISprite[] ExperiencesBars;

	private float[] fullBarWidths;

	public void init(UserData userData)
	{
		NameLabel.text = userData.Name;
		LevelLabel.text = Localization.instance.Get("MenuChallengeReadyLevel" + userData.Level);

		int[] experiences = new int[3];
		experiences[0] = userData.ReadingPercentage;
		experiences[1] = userData.WritingPercentage;
		experiences[2] = userData.ListeningPercentage;

		// The bars' widths in the prefab are their full widths.
		if (fullBarWidths == null && ExperiencesBars != null) {
			fullBarWidths = new float[ExperiencesBars.Length];
			for (int i = 0; i < ExperiencesBars.Length; i++)
				fullBarWidths[i] = (ExperiencesBars[i] != null) ? ExperiencesBars[i].transform.localScale.x : 0f;
		}

		for (int i = 0; i < experiences.Length; i++) {
			float factor = (float)experiences[i] / (float)Utils.challengeMaximumPoints();
			int percentage = (int)(100 * factor);

			if (ExperiencesLabels != null && i < ExperiencesLabels.Length && ExperiencesLabels[i] != null)
				ExperiencesLabels[i].text = percentage + "%";

			if (ExperiencesBars != null && i < ExperiencesBars.Length && ExperiencesBars[i] != null) {
				UISprite bar = ExperiencesBars[i];
				NGUITools.SetActive(bar.gameObject, percentage > 0);
				if (percentage > 0)
					bar.transform.localScale = new Vector3(fullBarWidths[i] * factor, bar.transform.localScale.y, bar.transform.localScale.z);
			}
		}
	}
}
