/*
 * Covers choosing a rival on the new-challenge screen: by name search, best opponent, friends or
 * classmates with paging, and Facebook friends, each ending on the ready screen. The scene
 * builders store the menu, friends and ready screens in fields as each scene loads, so tests read
 * them only after Loaded. The tournament users cache is cleared in the constructor and again at
 * the end of SearchMistakes, so matches from one test don't make a rival count as already
 * challenged in another.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NewChallengeTests : GameTest
{
	MenuChallengeReady ready;
	MenuNewChallenge menu;
	MenuFriendsList friends;

	public NewChallengeTests()
	{
		Utils.ClearTournamentUsersCache();
		Scene.Prefab<PopUpSearchUser>("PopUpSearchUser", p => Scene.Child("Anchor", p.gameObject).AddComponent<UIAnchor>());
		Scene.Prefab<PopUpStartChallenge>("PopUpStartChallenge", p => Scene.Child("Anchor", p.gameObject).AddComponent<UIAnchor>());
		// menu is set each time the scene is built, so it always points at the screen currently
		// loaded.
		Host.RegisterScene("MenuNewChallenge", () => menu = Screen<MenuNewChallenge>(m => m.academicElements = new GameObject[0]));
		Scene.Prefab<ContactFlipButton>("ContactFlipButton", c => {
			Icon(c.Icon);
			c.Picture.gameObject.SetActive(false);
			c.onFlipButtonMessage.functionName = "OnFlip";
			c.onContinueButtonMessage.functionName = "OnContinue";
		});
		// Two friends per page inside a 400x300 soft-clipped scroll panel lets N3 drag the list to
		// load the next page.
		Host.RegisterScene("MenuFriendsList", () => friends = Screen<MenuFriendsList>(f => {
			f.friendsPerPage = 2;
			GameObject scroll = Scene.Child("Scroll", f.gameObject);
			UIPanel clip = scroll.AddComponent<UIPanel>();
			clip.clipping = UIDrawCall.Clipping.SoftClip;
			clip.clipRange = new Vector4(0, 0, 400, 300);
			scroll.AddComponent<UIDraggablePanel>();
			f.buttonsGrid.transform.parent = scroll.transform;
		}));
		Host.RegisterScene("MenuChallengeReady", () => ready = Screen<MenuChallengeReady>(r => Icon(r.avatarIcon)));
	}

	static string L(string key) { return Localization.instance.Get(key); }

	static void Icon(AvatarIcon icon)
	{
		foreach (string layer in new[] { "1_shadow", "3_base", "4_detail", "6_mark" }) Scene.Child(layer, icon.gameObject).AddComponent<UISprite>();
	}

	/// <summary>
	/// Runs one more frame after the scene switch before the test reads the new screen.
	/// </summary>
	static void Loaded(string scene)
	{
		Until(() => Application.loadedLevelName == scene, scene);
		Host.RunFrame();
	}

	/// <summary>
	/// Users opens the search pop-up, which is only found after a frame; the typed name is then
	/// submitted as it stands.
	/// </summary>
	void Search(string name)
	{
		menu.Users();
		Host.RunFrame();
		PopUpSearchUser popUp = GameObject.Find("PopUpSearchUser").GetComponent<PopUpSearchUser>();
		popUp.nameInput.text = name;
		popUp.OnSubmit();
	}


	string[] Contacts()
	{
		return friends.buttonsGrid.GetComponentsInChildren<ContactFlipButton>().Select(c => c.NameLabel.text).ToArray();
	}

	void Continue(string name)
	{
		ContactFlipButton contact = friends.buttonsGrid.GetComponentsInChildren<ContactFlipButton>().First(c => c.NameLabel.text == name);
		// Clicks the contact's continue button by sending OnClick to its message component.
		contact.onContinueButtonMessage.SendMessage("OnClick");
	}

	[Fact]
	public void N1_ByName()
	{
		SignIn("alice");
		Host.LoadScene("MenuNewChallenge");
		// Lower-case search text still finds Student Sue, and no userData holder is left behind
		// after the move to the ready screen.
		Search("student sue");
		Loaded("MenuChallengeReady");
		Assert.Equal("Student Sue", ready.contactInfo.NameLabel.text);
		Assert.Equal(L("MenuChallengeReadyLevel1"), ready.contactInfo.LevelLabel.text);
		Assert.Null(GameObject.Find("userData"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void N2_BestOpponent()
	{
		SignIn("alice");
		Host.LoadScene("MenuNewChallenge");
		menu.Best();
		Loaded("MenuChallengeReady");
		Assert.StartsWith("Student", ready.contactInfo.NameLabel.text);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(1, "MenuChallengeSelect")]
	[InlineData(99, "MenuChallengeCountDown")]
	public void N5_Start(int level, string next)
	{
		SignIn("alice");
		// A level-1 player goes on to pick themes, leaving ThemeID at -1; at level 99 the select
		// screen is skipped and the theme and skill are already chosen.
		User.setLevel(level);
		Host.LoadScene("MenuNewChallenge");
		Search("Student Sue");
		Loaded("MenuChallengeReady");
		ready.ShowChallengePopUp();
		Host.RunFrame();
		PopUpStartChallenge popUp = GameObject.Find("PopUpStartChallenge").GetComponent<PopUpStartChallenge>();
		// Spaces around the taunt are trimmed before it is stored.
		popUp.messageLabel.text = " Good luck! ";
		popUp.OnSubmit();
		Until(() => Application.loadedLevelName == next, next);
		ChallengeData data = GameObject.Find("challengeData").GetComponent<ChallengeData>();
		Assert.Equal("alice", data.Player1.Name);
		Assert.Equal("Student Sue", data.Player2.Name);
		Assert.Equal("Good luck!", data.TauntQuote);
		if (level == 99) {
			Assert.Contains(data.ThemeID, User.GetOwnedThemesIds());
			Assert.Contains(data.SkillID, new[] { ChallengeData.READING, ChallengeData.LISTENING });
		} else Assert.Equal(-1, data.ThemeID);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void N3_FriendsAndClassmates(bool classmates)
	{
		if (classmates) LogIn("teacher@academy.test", "teacher");
		else {
			SignIn("alice");
			int followed = 0;
			System.Action<string> ok = r => followed++;
			Server.postFriendSuccess += ok;
			// Follows users 2, 3 and 4 one at a time, waiting for each success so the count
			// matches: after id 2, followed is 1.
			for (int id = 2; id <= 4; id++) {
				Server.PostFriend(id);
				Until(() => followed == id - 1, "friend");
			}
			Server.postFriendSuccess -= ok;
		}
		Host.LoadScene("MenuNewChallenge");
		if (classmates) menu.Class(); else menu.Friends();
		Loaded("MenuFriendsList");
		Until(() => Contacts().Length == 2, "first page");
		// The friends subtitle is expected for classmates too.
		Assert.Equal(L("MenuFriendsListSubtitleFriends"), friends.subtitle.text);
		Assert.Equal(new[] { "Student Sam", "Student Sue" }, Contacts());
		// After the first page of two, a drag upwards loads the third contact.
		Host.RunFor(1.1f);
		UIDraggablePanel drag = friends.GetComponentInChildren<UIDraggablePanel>();
		drag.Press(true);
		drag.Drag(new Vector2(0, 1000));
		drag.Press(false);
		Assert.Equal(new[] { "Student Sam", "Student Sue", "Student Bob" }, Contacts());
		Continue("Student Bob");
		Loaded("MenuChallengeReady");
		Assert.Equal("Student Bob", ready.contactInfo.NameLabel.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void N4_FacebookFriends()
	{
		SignIn("alice");
		Host.LoadScene("MenuNewChallenge");
		menu.Facebook();
		// Without a Facebook account the first tap only warns; after login and storing the token
		// the friends list opens.
		Assert.Equal(new[] { L("PopUpTitleWarning") + ": " + L("noFacebookAccount") }, Popups());
		Yes();
		FacebookCombo.login();
		Host.RunFrame();
		User.setFbAccessToken(FacebookCombo.getAccessToken());
		menu.Facebook();
		Loaded("MenuFriendsList");
		Until(() => Contacts().Length == 2, "Facebook friends");
		Assert.Equal(L("MenuFriendsListSubtitleFacebook"), friends.subtitle.text);
		Assert.Equal(new[] { "Ann Friend", "Bob Friend" }, Contacts());
		Continue("Ann Friend");
		Loaded("MenuChallengeReady");
		Assert.Equal("Ann Friend", ready.contactInfo.NameLabel.text);
		Assert.Equal(L("MenuChallengeReadyLevel-1"), ready.contactInfo.LevelLabel.text);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Takes a rival through search and the ready screen, posts the challenge directly and returns
	/// the rival's id, which SearchMistakes uses to delete one tournament.
	/// </summary>
	int Challenge(string rival)
	{
		string answer = null;
		System.Action<string> ok = r => answer = r;
		Host.LoadScene("MenuNewChallenge");
		Search(rival);
		Loaded("MenuChallengeReady");
		ready.StartChallenge("hi");
		Until(() => Application.loadedLevelName == "MenuChallengeSelect", "select");
		ChallengeData data = GameObject.Find("challengeData").GetComponent<ChallengeData>();
		Server.postChallengeSuccessEvent += ok;
		Server.PostChallenge(data);
		Until(() => answer != null, "posted");
		Server.postChallengeSuccessEvent -= ok;
		Object.DestroyImmediate(data.gameObject);
		return int.Parse(data.Player2.UserID);
	}

	void Warned(string name, string key)
	{
		// The expected message puts the searched name, as typed, inside NGUI markup before the
		// localized reason.
		Assert.Equal(new[] { L("PopUpTitleWarning") + ": [f3230c]" + name + "[-]\n" + L(key) }, Popups());
		Yes();
	}

	[Fact]
	public void SearchMistakes()
	{
		SignIn("alice");
		Challenge("Student Sue");
		int deleted = 0;
		System.Action<string> ok = r => deleted++;
		Server.deleteTournamentSuccess += ok;
		// Sue stays challenged; Sam's tournament is deleted, so he should count as hidden.
		Server.DeleteTournament(Challenge("Student Sam"));
		Until(() => deleted == 1, "deleted");
		Server.deleteTournamentSuccess -= ok;
		Scene.Prefab<TournamentFlipButton>("TournamentFlipButton", b => { Icon(b.P1Avatar); Icon(b.P2Avatar); });
		Host.RegisterScene("MenuHome", () => Screen<MenuHome>());
		Host.LoadScene("MenuHome");
		// Loading the home screen is waited on until both lookups report these states.
		Until(() => Utils.isInTournament("Student Sue") && Utils.isInHiddenTournament("Student Sam"), "home");
		Host.LoadScene("MenuNewChallenge");
		// A trailing space and lower case still match Sue, and upper-case ALICE still matches the
		// player herself.
		Search("student sue ");
		Warned("student sue", "UserAlreadyChallenged");
		Search("Student Sam");
		Warned("Student Sam", "HiddenUserAlreadyChallenged");
		Search("ALICE");
		Warned("ALICE", "ChallengedUserIsMe");
		Search("Nobody Here");
		// The not-found warning only comes after the server answers, so it is waited for.
		Until(() => Popups().Count == 1, "not found");
		Warned("Nobody Here", "SearchUserNotFound");
		Assert.Equal("MenuNewChallenge", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
		Utils.ClearTournamentUsersCache();
	}
}
