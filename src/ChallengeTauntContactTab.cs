/// <summary>
/// The challenger's tab on MenuChallengeTaunt; shows the same as the ready screen's tab.
/// </summary>
public class ChallengeTauntContactTab : ChallengeReadyContactTab {
}
