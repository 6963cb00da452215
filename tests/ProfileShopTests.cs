/*
 * Tests for the profile, chat, ranking, shop and settings screens. Each test signs players in,
 * builds one screen through the GameTest helpers, drives it by calling its public handlers, and
 * waits with Until for server replies before asserting. The static helpers at the top recreate the
 * named child objects that the screens look up. The player a screen should show is handed over as
 * a "userData" object that survives scene loads. Dispose fails a test if the host recorded any
 * exceptions during it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileShopTests : GameTest, IDisposable
{
	void IDisposable.Dispose()
	{
		// The recorded exceptions are copied before the base Dispose runs, so the check sees what
		// the test produced. The assertion comes last, so cleanup has already finished when it
		// fails.
		List<Exception> thrown = Host.Exceptions.ToList();
		Dispose();
		Assert.Empty(thrown);
	}

	/// <summary>
	/// Creates a named child under parent and returns its new component, so a caller can create and
	/// configure it in one expression.
	/// </summary>
	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Scene.Child(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// Each name becomes a child holding a UISprite. For example, IconLayers adds four children:
	/// 1_shadow, 3_base, 4_detail and 6_mark.
	/// </summary>
	static void Layers(Component c, params string[] names)
	{
		foreach (string n in names) Add<UISprite>(c.gameObject, n);
	}

	static void IconLayers(Component c) { Layers(c, "1_shadow", "3_base", "4_detail", "6_mark"); }

	/// <summary>Tabs as the scenes hold them: bg (sprite, two button colours, collider), bgShadow, Label.</summary>
	static GameObject[] Tabs(GameObject parent, params string[] names)
	{
		// Tabs come back in the same order as names, so index N matches the screen's TabNClicked.
		// The first UIButtonColor tweens bg itself; the second keeps its default target.
		return names.Select(n => {
			GameObject tab = Scene.Child(n, parent), bg = Scene.Child("bg", tab);
			bg.AddComponent<UISprite>();
			bg.AddComponent<UIButtonColor>().tweenTarget = bg;
			bg.AddComponent<UIButtonColor>();
			bg.AddComponent<BoxCollider>();
			Add<UISprite>(tab, "bgShadow");
			Add<UILabel>(tab, "Label");
			return tab;
		}).ToArray();
	}

	static List<T> Kids<T>(Component root) where T : Component
	{
		// Returns component T from each direct child, in child order. A child without T gives a
		// null entry, so indexes still match child positions.
		return Enumerable.Range(0, root.transform.childCount).Select(i => root.transform.GetChild(i).GetComponent<T>()).ToList();
	}

	/// <summary>The player a screen shows, left by the previous scene as "userData".</summary>
	static void Pass(string id, string name = "")
	{
		// The list holds one UserData with the given id and name and an empty third field.
		// DontDestroyOnLoad keeps the object alive across scene loads, so the next screen can read
		// it.
		GameObject go = new GameObject("userData");
		go.AddComponent<UserDataList>().elements.Add(new UserData(id, name, ""));
		UnityEngine.Object.DontDestroyOnLoad(go);
	}

	static string Id(string name)
	{
		// Returns the signed-in player's ID. A later SignIn changes the current player, so
		// Id("bob") followed by SignIn("alice") keeps bob's ID while alice is signed in.
		SignIn(name);
		return User.getID();
	}

	static MenuUserProfile Profile(string id)
	{
		// Pass and the prefab registrations come before Screen, so the player and prefabs are
		// ready when the screen starts. The level popup gets four buttons, Level0 to Level3, each
		// with a background, a label and a collider.
		Pass(id);
		Scene.Prefab<TrophyEntry>("TrophyEntry");
		Scene.Prefab<UserProfileReportEntry>("UserProfileReportEntry");
		Scene.Prefab<PopUpChangeLevel>("PopUpChangeLevel", p => p.LevelButtons = Enumerable.Range(0, 4).Select(i => {
			GameObject b = Scene.Child("Level" + i, p.gameObject);
			Add<UISprite>(b, "Background");
			Add<UILabel>(b, "Label");
			b.AddComponent<BoxCollider>();
			return b;
		}).ToArray());
		// Recreates what the profile screen finds by name: three tabs, the trophy grid, avatar
		// layers, one level label, three experience labels and bars, the premium button parts, the
		// avatar button's collider and subtitle, and the friend button's add/remove icons and
		// title.
		return Screen<MenuUserProfile>(s => {
			s.tabs = Tabs(s.tabsPanel, "0_Info", "1_Stats", "2_Trophies");
			s.trophiesPanel.AddComponent<UIGrid>();
			Layers(s.avatar, "1_shadow_back", "2_shadow_floor", "3_base", "4_detail", "6_mark");
			s.LevelLabels = new[] { Add<UILabel>(s.infoPanel, "Level") };
			s.ExperiencesLabels = Enumerable.Range(0, 3).Select(i => Add<UILabel>(s.infoPanel, "Exp" + i)).ToArray();
			s.ExperiencesBars = Enumerable.Range(0, 3).Select(i => Add<UISprite>(s.infoPanel, "Bar" + i)).ToArray();
			Add<UISprite>(s.configPremiumButton, "badge");
			Add<UILabel>(s.configPremiumButton, "title");
			Add<UILabel>(s.configPremiumButton, "subtitle");
			s.configAvatarButton.AddComponent<BoxCollider>();
			Scene.Child("Subtitle", s.configAvatarButton);
			GameObject icon = Scene.Child("Icon", s.addFriendButton);
			Scene.Child("add", icon);
			Scene.Child("remove", icon);
			Add<UILabel>(s.addFriendButton, "Title");
		});
	}

	static bool Active(GameObject go, string path = null)
	{
		// path is resolved with transform.Find, so a missing child makes .gameObject throw.
		// activeSelf ignores whether parent objects are active.
		return (path == null ? go : go.transform.Find(path).gameObject).activeSelf;
	}

	[Fact]
	public void U1_OwnProfile()
	{
		string id = Id("alice");
		MenuUserProfile p = Profile(id);
		// A filled reports grid is used as the sign that the whole profile has loaded.
		Until(() => p.reportsGrid.transform.childCount > 0, "reports");
		Assert.Equal("My profile", p.title.text);
		Assert.Equal("alice", p.NameLabel.text);
		Assert.Equal("BEGINNER LEVEL", p.LevelLabels[0].text);
		Assert.Equal("Become premium", p.configPremiumButton.transform.Find("title").GetComponent<UILabel>().text);
		// On the player's own profile, the friend and chat buttons are hidden while the trophies
		// tab and info panel show.
		Assert.False(Active(p.addFriendButton) || Active(p.chatButton));
		Assert.True(Active(p.tabsPanel, "2_Trophies") && Active(p.infoPanel));
		Assert.Equal(8, p.trophiesPanel.transform.childCount);
		// Tab2Clicked swaps the info panel for the eight trophy entries already built in the grid.
		p.Tab2Clicked();
		Assert.True(Active(p.trophiesPanel) && !Active(p.infoPanel));
		Assert.Equal("First match", Kids<TrophyEntry>(p.trophiesPanel.transform)[0].Name.text);
		UserProfileReportEntry report = Kids<UserProfileReportEntry>(p.reportsGrid)[0];
		Assert.Equal("Weekly report", report.Description.text);
		report.OnClick();
		// Clicking the first report opens exactly one URL, built from the player's ID and the
		// report number 1.
		Assert.EndsWith("/reports/" + id + "/1", Host.OpenedURLs.Single());
	}

	static string FriendTitle(MenuUserProfile p)
	{
		return p.addFriendButton.transform.Find("Title").GetComponent<UILabel>().text;
	}

	[Fact]
	public void U2_OtherProfile()
	{
		string bob = Id("bob");
		// Bob's ID is taken first, then alice signs in, so the screen shows another player. Its
		// title is "Profile" rather than "My profile".
		SignIn("alice");
		MenuUserProfile p = Profile(bob);
		Until(() => p.title.text == "Profile", "profile");
		Assert.Equal("bob", p.NameLabel.text);
		// Another player's profile hides the trophies tab and the premium and level buttons, and
		// turns off the avatar button's collider.
		Assert.False(Active(p.tabsPanel, "2_Trophies") || Active(p.configPremiumButton) || Active(p.configLevelButton));
		Assert.False(p.configAvatarButton.collider.enabled);
		Assert.Equal("Add friend", FriendTitle(p));
		// Toggling waits for the server. Once confirmed, the title reads "Friend" and the icon
		// switches from add to remove.
		p.ToggleFriend();
		Until(() => FriendTitle(p) == "Friend", "friend added");
		Assert.True(Active(p.addFriendButton, "Icon/remove") && !Active(p.addFriendButton, "Icon/add"));
		p.ShowChat();
		Until(() => Application.loadedLevelName == "MenuChat", "chat");
		// Before loading the chat, the profile records itself as the scene to return to.
		Assert.Equal("MenuUserProfile", PlayerPrefs.GetString("ChatBackScene"));
	}

	[Fact]
	public void U3_ChangeLevel()
	{
		string id = Id("alice");
		MenuUserProfile p = Profile(id);
		Until(() => p.reportsGrid.transform.childCount > 0, "profile");
		// Opening the level popup hides the info panel until the level is saved and the popup is
		// destroyed.
		p.ShowLevelConfig();
		Assert.False(Active(p.infoPanel));
		GameObject.Find("PopUpChangeLevel").GetComponent<PopUpChangeLevel>().setLevel2();
		Until(() => GameObject.Find("PopUpChangeLevel") == null, "level saved");
		// setLevel2 shows the intermediate level with badge 1 and saves level 1. So the popup's
		// level numbers are one above the stored value: setLevel1 gives 0 and setLevel3 gives 2.
		Assert.Equal("INTERMEDIATE LEVEL", p.LevelLabels[0].text);
		Assert.Equal("level_badge_1_big", p.LevelBadge.spriteName);
		Assert.True(Active(p.infoPanel));
		// Signing in again reloads the player, so the check reads the saved level rather than the
		// screen's copy.
		SignIn("alice");
		Assert.Equal(1, User.getLevel());
	}

	[Fact]
	public void U4_PremiumButton()
	{
		MenuUserProfile p = Profile(Id("alice"));
		Until(() => p.reportsGrid.transform.childCount > 0, "profile");
		// The premium button opens the shop on tab 3, which is Premium in Shop's tab order, and
		// names this screen as the way back.
		p.PremiumButtonClicked();
		Until(() => Application.loadedLevelName == "MenuShop", "shop");
		Assert.Equal(3, PlayerPrefs.GetInt("SelectedShopTab"));
		Assert.Equal("MenuUserProfile", PlayerPrefs.GetString("BackToScene"));
	}

	[Fact]
	public void U5_ShareTrophy()
	{
		Scene.Prefab<PopUpTrophy>("PopUpTrophy");
		// A UIPanel object named Panel is built first; showTrophyPopUp then creates the popup from
		// the registered prefab.
		Host.Build(() => Scene.Child("Panel", null).AddComponent<UIPanel>());
		Utils.showTrophyPopUp("First win");
		PopUpTrophy popUp = GameObject.Find("PopUpTrophy").GetComponent<PopUpTrophy>();
		Assert.Equal("You have won the trophy\nFirst win", popUp.trophyLabel.text);
		// Publishing to Twitter closes the popup and logs the status text. Facebook is checked
		// only for closing the popup.
		popUp.PublishTwitter();
		Until(() => GameObject.Find("PopUpTrophy") == null, "tweet");
		Assert.Contains("Twitter status: New trophy won: I have won the trophy First win", Host.Logs);
		Utils.showTrophyPopUp("First win");
		GameObject.Find("PopUpTrophy").GetComponent<PopUpTrophy>().PublishFacebook();
		Until(() => GameObject.Find("PopUpTrophy") == null, "wall post");
	}

	static MenuChat Chat(string id, string name)
	{
		// The left and right entry prefabs are tagged Left and Right, so tests can tell the
		// rival's messages from the player's own. Both get icon layers.
		Pass(id, name);
		Scene.Prefab<ChatEntry>("ChatEntryLeft", e => { e.gameObject.tag = "Left"; IconLayers(e.Icon); });
		Scene.Prefab<ChatEntry>("ChatEntryRight", e => { e.gameObject.tag = "Right"; IconLayers(e.Icon); });
		return Screen<MenuChat>(s => s.scrollPanel.AddComponent<UIDraggablePanel>());
	}

	[Fact]
	public void C1_Chat()
	{
		string bob = Id("bob");
		SignIn("alice");
		MenuChat c = Chat(bob, "bob");
		Host.RunFrame();
		// After one frame, the spinner disappearing marks the chat history as loaded.
		Until(() => GameObject.FindObjectOfType<LoadingSpinner>() == null, "messages");
		Assert.Equal("bob", c.rivalName.text);
		// The sent text loses its "|": "Hi | bob" is shown as "Hi  bob". Own messages go on the
		// Right, with a time shown as hh:mm:ss (dd/mm/yyyy).
		c.chatInput.text = "Hi | bob";
		c.SendChatMessage();
		Until(() => c.chatTable.transform.childCount == 1, "message sent");
		ChatEntry e = Kids<ChatEntry>(c.chatTable)[0];
		Assert.Equal("Hi  bob", e.MessageLabel.text);
		Assert.Equal("Right", e.gameObject.tag);
		Assert.Matches(@"^\d\d:\d\d:\d\d \(\d\d/\d\d/\d{4}\)$", e.TimeLabel.text);
		Assert.Equal("", c.chatInput.text);
		// "Draft" is typed after sending but before the reply. It survives while the entry still
		// shows "Sent", so the input is cleared only when a message is sent.
		c.chatInput.text = "Sent";
		c.SendChatMessage();
		c.chatInput.text = "Draft";
		Until(() => c.chatTable.transform.childCount == 2, "second message sent");
		Assert.Equal("Sent", Kids<ChatEntry>(c.chatTable)[1].MessageLabel.text);
		Assert.Equal("Draft", c.chatInput.text);
	}

	[Fact]
	public void ChatWithoutRivalThenBackSceneUsedOnce()
	{
		// A userData object with an empty list means there is no rival, so the chat shows a
		// "Player not found" warning.
		new GameObject("userData").AddComponent<UserDataList>();
		Screen<MenuChat>();
		Host.RunFrame();
		Assert.Equal("Warning: \nPlayer not found.", Popups().Single());
		string bob = Id("bob");
		Host.LoadScene("MenuHome");
		// ChatBackScene is set once. The first Back returns to MenuUserProfile; the second, with
		// the preference already used, lands on MenuHome, the scene loaded before.
		PlayerPrefs.SetString("ChatBackScene", "MenuUserProfile");
		foreach (string back in new[] { "MenuUserProfile", "MenuHome" }) {
			MenuChat c = Chat(bob, "bob");
			Host.RunFrame();
			c.Back();
			Until(() => Application.loadedLevelName == back, back);
		}
	}

	static MenuRanking Ranking()
	{
		// Builds the ranking with four tabs in the order Users, Friends, Classmates, Classroom,
		// plus on/off pairs for the weekly and monthly sub-tabs. The background starts hidden so
		// tests can see when the screen shows it.
		Scene.Prefab<RankingEntry>("RankingEntry", e => IconLayers(e.Icon));
		return Screen<MenuRanking>(s => {
			s.tabs = Tabs(s.gameObject, "Users", "Friends", "Classmates", "Classroom");
			s.WeeklySubTab = new[] { Scene.Child("WeeklyOn", s.gameObject), Scene.Child("WeeklyOff", s.gameObject) };
			s.MonthlySubTab = new[] { Scene.Child("MonthlyOn", s.gameObject), Scene.Child("MonthlyOff", s.gameObject) };
			s.tabsBGWhenNotAcademic.SetActive(false);
		});
	}

	static List<string> Rows(MenuRanking r)
	{
		// Waits for entries, then renders each row as "position name".
		Until(() => r.entriesRoot.transform.childCount > 0, "ranking");
		return Kids<RankingEntry>(r.entriesRoot).Select(e => e.Position.text + " " + e.Name.text).ToList();
	}

	[Fact]
	public void R1_Ranking()
	{
		Id("bob");
		SignIn("alice");
		MenuRanking r = Ranking();
		List<string> rows = Rows(r);
		// Rows after the first four are bob at 5 and alice at 6. The signed-in player's row, index
		// 5, has a white name.
		Assert.Equal(new[] { "5 bob", "6 alice" }, rows.Skip(4));
		Assert.Equal(Color.white, Kids<RankingEntry>(r.entriesRoot)[5].Name.color);
		// For a player outside an academy, the last two tabs compare equal to null and the
		// non-academic background is shown.
		Assert.True(r.tabs[2] == null && r.tabs[3] == null && Active(r.tabsBGWhenNotAcademic));
		r.MonthlyClicked();
		Assert.True(Active(r.MonthlySubTab[0]) && !Active(r.WeeklySubTab[0]));
		// Switching to monthly moves the active sub-tab but returns the same rows. The Friends tab
		// lists only alice.
		Assert.Equal(rows, Rows(r));
		r.Tab1Clicked();
		Assert.Equal(new[] { "1 alice" }, Rows(r));
	}

	internal static MenuShop Shop()
	{
		// Button prefabs are registered for all four tabs. One frame is run so the screen has
		// started before tests read it.
		foreach (string n in new[] { "ShopButtonPowerUps", "ShopButtonCoins", "ShopButtonThemes", "ShopButtonPremium" }) Scene.Prefab<ShopButton>(n);
		MenuShop shop = Screen<MenuShop>(s => s.tabs = Tabs(s.gameObject, "PowerUps", "Coins", "Themes", "Premium"));
		Host.RunFrame();
		return shop;
	}

	internal static List<string> Items(MenuShop s)
	{
		// Waits until entries exist and no spinner remains, then renders each button as "name
		// title price", where the name is the item id.
		Until(() => s.entriesRoot.transform.childCount > 0 && GameObject.FindObjectOfType<LoadingSpinner>() == null, "shop items");
		return Kids<ShopButton>(s.entriesRoot).Select(b => b.name + " " + b.TitleLabel.text + " " + b.PriceLabel.text).ToList();
	}

	internal static void Tap(MenuShop s, string id)
	{
		// Sends OnClick to the entry named by id, the same message a click delivers. A missing id
		// makes .gameObject throw.
		s.entriesRoot.transform.Find(id).gameObject.SendMessage("OnClick");
	}

	[Fact]
	public void S1_Shop()
	{
		SignIn("alice");
		MenuShop s = Shop();
		// A new player starts with 20 coins and 5 powerups. Items 1 to 4 are the powerup packs,
		// priced in coins.
		Assert.Equal(new[] { "1 5 powerups 10", "2 15 powerups 25", "3 40 powerups 60", "4 100 powerups 140" }, Items(s));
		Assert.Equal("20", s.coinsCount.text);
		Assert.Equal("5", s.powerupsCount.text);
		s.Tab1Clicked();
		Assert.Equal("9 50 coins $0.99", Items(s)[0]);
		// Coins are items 9 to 12, and the fourth uses sprite shop_coins_4. The premium panel
		// shows only on tab 3, whose fourth item is 16.
		Assert.Equal("shop_coins_4", Kids<ShopButton>(s.entriesRoot)[3].Icon.spriteName);
		s.Tab2Clicked();
		Assert.Equal(4, Items(s).Count);
		Assert.False(Active(s.premiumPanel));
		s.Tab3Clicked();
		Assert.Equal("16 Lifetime $19.99", Items(s)[3]);
		Assert.True(Active(s.premiumPanel));
	}

	[Fact]
	public void S2_BuyWithCoins()
	{
		SignIn("alice");
		MenuShop s = Shop();
		Items(s);
		// Item 1 costs 10 coins and gives 5 powerups: 20 coins become 10 and 5 powerups become 10.
		// The list is then rebuilt with 4 items.
		Tap(s, "1");
		Until(() => User.getPowerups() == 10, "powerups bought");
		Assert.Equal(10, User.getCredit());
		Assert.Equal("10", s.coinsCount.text);
		Assert.Equal("10", s.powerupsCount.text);
		Assert.Equal(4, Items(s).Count);
	}

	[Fact]
	public void S3_BuyCoinsUnpaid()
	{
		SignIn("alice");
		MenuShop s = Shop();
		Items(s);
		s.Tab1Clicked();
		Items(s);
		// Without a paying store, tapping a paid item empties the list at once and then rebuilds
		// it. Half a second later no coins or premium have been granted and no popup has appeared.
		Tap(s, "9");
		Assert.Equal(0, s.entriesRoot.transform.childCount);
		Assert.Equal(4, Items(s).Count);
		Host.RunFor(0.5f);
		Assert.Equal(20, User.getCredit());
		Assert.Empty(Popups());
		s.Tab3Clicked();
		Items(s);
		Tap(s, "13");
		Assert.Equal(4, Items(s).Count);
		Host.RunFor(0.5f);
		Assert.False(User.isPremium());
	}

	[Fact]
	public void S4_CoinsForVideo()
	{
		SignIn("alice");
		MenuShop s = Shop();
		Items(s);
		s.Tab1Clicked();
		Items(s);
		// Item 12 offers free coins for a video. With no video available, a warning appears; after
		// Yes, the coin list returns with credit unchanged.
		Tap(s, "12");
		Until(() => Popups().Count == 1, "no ads popup");
		Assert.Equal("Warning: There are no videos available right now. Try again later.", Popups()[0]);
		Yes();
		Assert.Equal("9 50 coins $0.99", Items(s)[0]);
		Assert.Equal(20, User.getCredit());
	}

	static MenuConfig Config()
	{
		Scene.Prefab<PopUp100coins>("PopUp100coins");
		// A localized Title label keyed "MenuUserProfileTitle" is added so that language switches
		// can be seen on screen.
		MenuConfig c = Screen<MenuConfig>(s => Add<UILabel>(s.gameObject, "Title").gameObject.AddComponent<UILocalize>().key = "MenuUserProfileTitle");
		Host.RunFrame();
		return c;
	}

	[Fact]
	public void G1_Settings()
	{
		MenuConfig c = Config();
		UILabel title = GameObject.Find("Title").GetComponent<UILabel>();
		Assert.Equal("Profile", title.text);
		// The language button starts turned 180° about Y. After LanguageSpanish, the title, the
		// stored Language preference and the log-off popup all switch to Spanish.
		Assert.Equal(Quaternion.Euler(0, 180, 0), c.languageButton.localRotation);
		c.LanguageSpanish();
		Assert.Equal("Perfil", title.text);
		Assert.Equal("Spanish", PlayerPrefs.GetString("Language"));
		c.LogOff();
		Assert.Equal("Aviso: ¿Seguro que quieres cerrar la sesión?", Popups().Single());
		c.LanguageEnglish();
		Assert.Equal("Profile", title.text);
		// SoundOn and SoundOff store 1 and 0 under SoundVolume. Legal opens a single URL.
		c.SoundOn();
		Assert.Equal(1, PlayerPrefs.GetInt("SoundVolume"));
		c.SoundOff();
		Assert.Equal(0, PlayerPrefs.GetInt("SoundVolume"));
		c.Legal();
		Assert.Equal("http://127.0.0.1:5080/legal", Host.OpenedURLs.Single());
	}

	[Fact]
	public void G2_LogOff()
	{
		LogIn("teacher@academy.test", "teacher");
		FacebookCombo.login();
		// A teacher login with an open Facebook session checks that log-off clears the account
		// fields, the teacher flag and the session, then returns to Splash.
		Until(() => FacebookCombo.StandInSessionOpen, "facebook session");
		MenuConfig c = Config();
		c.LogOff();
		Assert.Equal("Warning: Do you really want to log off?", Popups().Single());
		Yes();
		Until(() => Application.loadedLevelName == "Splash", "splash");
		Assert.True(User.isNew());
		Assert.Equal("", User.getName() + User.getEmail() + User.getPassword() + User.getAuthenticationToken() + User.getClassroom());
		Assert.False(User.isTeacher());
		Assert.False(FacebookCombo.StandInSessionOpen);
	}

	[Fact]
	public void G3_LinkFacebook()
	{
		SignIn("alice");
		MenuConfig c = Config();
		Assert.True(Active(c.FacebookButton));
		// Linking Facebook hides its button, shows the reward popup and adds 100 coins to the
		// starting 20, giving 120.
		c.LinkWithFacebook();
		Until(() => GameObject.Find("PopUp100coins") != null, "reward popup");
		Assert.False(Active(c.FacebookButton));
		Assert.Equal(120, User.getCredit());
		Assert.Equal("facebook", User.getProvider());
		Assert.Equal("fbtoken:100001:Facebook Player", User.getFbAccessToken());
	}

	/// <summary>
	/// Base URL used to make server calls fail.
	/// </summary>
	const string Offline = "http://127.0.0.1:1";

	[Fact]
	public void FriendToggledOnlyWhenServerConfirms()
	{
		string bob = Id("bob");
		SignIn("alice");
		MenuUserProfile p = Profile(bob);
		Until(() => p.title.text == "Profile", "profile");
		string url = Server.BaseURL;
		// With the server unreachable, the toggle leaves "Add friend" and shows one failure popup.
		// Follow and unfollow then work once the URL is restored.
		Server.BaseURL = Offline;
		p.ToggleFriend();
		Until(() => Popups().Count == 1, "failure popup");
		Assert.Equal("Add friend", FriendTitle(p));
		Yes();
		Server.BaseURL = url;
		p.ToggleFriend();
		Until(() => FriendTitle(p) == "Friend", "followed");
		p.ToggleFriend();
		Until(() => FriendTitle(p) == "Add friend", "unfollowed");
		// The extra wait checks that no late reply flips the title back or opens a popup.
		Host.RunFor(0.3f);
		Assert.Equal("Add friend", FriendTitle(p));
		Assert.Empty(Popups());
	}

	[Fact]
	public void LevelChangeRolledBackOnFailure()
	{
		MenuUserProfile p = Profile(Id("alice"));
		Until(() => p.reportsGrid.transform.childCount > 0, "profile");
		p.ShowLevelConfig();
		GameObject.Find("PopUpChangeLevel").GetComponent<PopUpChangeLevel>().setLevel1();
		Until(() => p.LevelLabels[0].text == "ELEMENTARY LEVEL", "level saved");
		p.ShowLevelConfig();
		Server.BaseURL = Offline;
		// setLevel3 stores level 2 before the server answers. When the call fails and the popup is
		// dismissed, the earlier stored 0 comes back, the popup is gone and the info panel is
		// visible again.
		GameObject.Find("PopUpChangeLevel").GetComponent<PopUpChangeLevel>().setLevel3();
		Assert.Equal(2, User.getLevel());
		Until(() => Popups().Count == 1, "failure popup");
		Yes();
		Assert.Null(GameObject.Find("PopUpChangeLevel"));
		Assert.Equal(0, User.getLevel());
		Assert.Equal("ELEMENTARY LEVEL", p.LevelLabels[0].text);
		Assert.True(Active(p.infoPanel));
	}

	static string Shown(string stamp)
	{
		// Reads fixed positions in the stamp: year at 0–3, month at 5–6, day at 8–9 and time at
		// 11–18. It rearranges them into the chat's "time (day/month/year)" format.
		return stamp.Substring(11, 8) + " (" + stamp.Substring(8, 2) + "/" + stamp.Substring(5, 2) + "/" + stamp.Substring(0, 4) + ")";
	}

	/// <summary>Sends a message through the chat screen, leaves it; the server's time of the message.</summary>
	static string Say(string rivalId, string text)
	{
		string stamp = null;
		// The handler is subscribed before the screen starts, so it catches the reply, and removed
		// afterwards so later sends leave this stamp alone. It reads created_at from the reply's
		// JSON.
		Action<string> sent = r => stamp = (string)((IDictionary<string, object>)MiniJSON.Json.Deserialize(r))["created_at"];
		Server.postChatMessageSuccess += sent;
		MenuChat c = Chat(rivalId, "");
		Host.RunFrame();
		Until(() => GameObject.FindObjectOfType<LoadingSpinner>() == null, "chat");
		c.chatInput.text = text;
		c.SendChatMessage();
		Until(() => stamp != null, "sent");
		Server.postChatMessageSuccess -= sent;
		c.Back();
		// Waits until both the chat and its userData are gone, so the next screen starts with only
		// its own userData.
		Until(() => GameObject.Find("MenuChat") == null && GameObject.Find("userData") == null, "chat left");
		return stamp;
	}

	[Fact]
	public void ChatTimesAndSides()
	{
		string bob = Id("bob"), alice = Id("alice");
		string mine = Say(bob, "Hello bob");
		SignIn("bob");
		string his = Say(alice, "Hi alice");
		SignIn("alice");
		MenuChat c = Chat(bob, "bob");
		Until(() => c.chatTable.transform.childCount == 2, "history");
		// Alice sees her own message on the Right and bob's on the Left, oldest first. Each time
		// is built from the server stamp.
		Assert.Equal(new[] { "Right " + Shown(mine) + " Hello bob", "Left " + Shown(his) + " Hi alice" },
			Kids<ChatEntry>(c.chatTable).Select(e => e.tag + " " + e.TimeLabel.text + " " + e.MessageLabel.text));
	}


	[Theory]
	[InlineData("sam@academy.test", "student", true)]
	[InlineData("teacher@academy.test", "teacher", false)]
	public void RankingTabsForAcademyPlayers(string email, string password, bool student)
	{
		LogIn(email, password);
		MenuRanking r = Ranking();
		Rows(r);
		// Only the student gets the Classmates and Classroom tabs. The teacher sees the
		// non-academic background, and the test stops there.
		Assert.Equal(student, r.tabs[2] != null && r.tabs[3] != null);
		Assert.Equal(!student, Active(r.tabsBGWhenNotAcademic));
		if (!student) return;
		r.Tab2Clicked();
		Assert.Equal(new[] { "1 Teacher Tess", "2 Student Sam", "3 Student Sue" }, Rows(r));
		r.Tab3Clicked();
		Assert.Equal(new[] { "1 Class 1A", "2 Class 1B" }, Rows(r));
	}

	[Fact]
	public void ShopPricesFromStore()
	{
		// Store prices replace the defaults only for matching products: COINS1 is item 10 and
		// premium3 is item 16. The other items keep their built-in prices.
		IAP.StandInProducts.Add(new IAPProduct { productId = "COINS1", formattedPrice = "1,89 €" });
		IAP.StandInProducts.Add(new IAPProduct { productId = "premium3", formattedPrice = "17,99 €" });
		SignIn("alice");
		MenuShop s = Shop();
		Items(s);
		s.Tab1Clicked();
		Assert.Equal(new[] { "9 50 coins $0.99", "10 150 coins 1,89 €", "11 500 coins $4.99", "12 5 free coins Free" }, Items(s));
		s.Tab3Clicked();
		Assert.Equal("16 Lifetime 17,99 €", Items(s)[3]);
	}

	[Fact]
	public void PremiumPlayerSentToThePlansSeesPowerups()
	{
		SignIn("alice");
		User.setPremium(true);
		// A premium player sent to tab 3 is warned. After Yes, the shop shows the powerups tab.
		PlayerPrefs.SetInt("SelectedShopTab", 3);
		MenuShop s = Shop();
		Until(() => Popups().Count == 1, "premium warning");
		Yes();
		Assert.Equal("1 5 powerups 10", Items(s)[0]);
		Assert.Empty(Popups());
	}

	[Fact]
	public void TooFewCoinsRefused()
	{
		SignIn("alice");
		MenuShop s = Shop();
		Items(s);
		s.Tab2Clicked();
		Items(s);
		// Theme item 5 costs more than the 20 coins held. The purchase is refused with a popup,
		// the list stays, and credit is unchanged even after signing in again.
		Tap(s, "5");
		Until(() => Popups().Count == 1, "refusal");
		Assert.Equal("Warning: You don't have enough coins", Popups()[0]);
		Assert.Equal(4, Items(s).Count);
		Assert.Equal("20", s.coinsCount.text);
		SignIn("alice");
		Assert.Equal(20, User.getCredit());
	}

	[Fact]
	public void PaidPurchasesGranted()
	{
		// With a paying store, item 10 adds 150 coins, reaching 170. Theme 5 then costs 30,
		// leaving 140, and adds Science as the fifth owned theme.
		IAP.StandInPays = true;
		SignIn("alice");
		MenuShop s = Shop();
		Items(s);
		s.Tab1Clicked();
		Items(s);
		Tap(s, "10");
		Until(() => User.getCredit() == 170, "coins granted");
		Assert.Equal("170", s.coinsCount.text);
		s.Tab2Clicked();
		Items(s);
		Tap(s, "5");
		Until(() => User.getCredit() == 140, "theme bought");
		Assert.Equal("Science", User.GetOwnedThemes()[4]);
		s.Tab3Clicked();
		Items(s);
		// After buying premium, the shop shows powerups. Opening the Premium tab again only gives
		// the already-premium warning.
		Tap(s, "16");
		Until(() => User.isPremium(), "premium granted");
		Assert.Equal("1 5 powerups 10", Items(s)[0]);
		s.Tab3Clicked();
		Assert.Equal("Warning: You are already a premium player.", Popups().Single());
	}

	[Fact]
	public void LanguageSwitchChangesScreenTexts()
	{
		string id = Id("alice");
		// The language is set from the settings screen. The profile is then loaded through the
		// host as a real scene load, so its texts are chosen at startup.
		Config().LanguageSpanish();
		MenuUserProfile p = null;
		Host.RegisterScene("MenuUserProfile", () => p = Profile(id));
		Host.LoadScene("MenuUserProfile");
		Until(() => p.reportsGrid.transform.childCount > 0, "profile");
		Assert.Equal("Mi perfil", p.title.text);
		Assert.Equal("NIVEL PRINCIPIANTE", p.LevelLabels[0].text);
		UserProfileReportEntry report = Kids<UserProfileReportEntry>(p.reportsGrid)[0];
		Assert.Equal("Informe semanal", report.Description.text);
		// The report title is a day number, "de" and a lowercase Spanish month name.
		Assert.Matches(@"^\d{1,2} de [a-z]+$", report.Title.text);
	}
}
