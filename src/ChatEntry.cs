using UnityEngine;

/// <summary>
/// One message in MenuChat (prefab ChatEntryLeft for the rival, ChatEntryRight for the player):
/// when it was sent, the text, and the sender's avatar.
/// </summary>
public class ChatEntry : MonoBehaviour {
	public UILabel TimeLabel;
	public UILabel MessageLabel;
	public AvatarIcon Icon;

	public void Init(string time, string message, int color, int mark)
	{
		TimeLabel.text = time;
		MessageLabel.text = message;

		AvatarColorSet colorSet = Utils.getAvatarColorSet(color);
		Icon.primaryColor = colorSet.primaryColor;
		Icon.secondaryColor = colorSet.secondaryColor;
		Icon.markIndex = mark;
		Icon.RefreshNow();
	}
}
