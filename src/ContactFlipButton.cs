using UnityEngine;

/// <summary>
/// One contact in MenuFriendsList: name, avatar and level on the front, a continue button on the
/// back. The flip and continue messages go to the list, which reads the contact back with
/// GetUserData.
/// </summary>
public class ContactFlipButton : MonoBehaviour {
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public AvatarIcon Icon;
	public WebImageDisplay Picture;
	public UIButtonMessage onFlipButtonMessage;
	public UIButtonMessage onContinueButtonMessage;

	private UserData userData;

	public void Init(UserData contact, GameObject listener)
	{
		userData = contact;

		NameLabel.text = contact.Name;
		LevelLabel.text = Localization.instance.Get("MenuChallengeReadyLevel" + contact.Level);

		AvatarColorSet colorSet = Utils.getAvatarColorSet(contact.ColorSet);
		Icon.primaryColor = colorSet.primaryColor;
		Icon.secondaryColor = colorSet.secondaryColor;
		Icon.markIndex = contact.Mark;
		Icon.RefreshNow();

		if (contact.IsFacebook()) {
			Picture.imageUrl = "http://graph.facebook.com/" + contact.FacebookID + "/picture?width=136&height=136";
			Picture.Refresh();
		}

		onFlipButtonMessage.target = listener;
		onContinueButtonMessage.target = listener;
	}

	public UserData GetUserData()
	{
		return userData;
	}
}
