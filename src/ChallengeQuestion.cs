using System.Collections.Generic;

/// <summary>
/// One question of a challenge or of the level test. Options[0] is the right answer; for image
/// and audio questions Title holds the media's URL.
/// </summary>
public class ChallengeQuestion {
	public int Id;
	public int Level;
	// null counts as a text question.
	public string MediaType;
	public string Title = string.Empty;
	public string Question = string.Empty;
	public string Help = string.Empty;
	public List<string> Options = new List<string>();
}
