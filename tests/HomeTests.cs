/*
 * Drives the home screen end to end against a test server. Helpers register players, save
 * challenges through the same Server calls and events the result screen uses, load the MenuHome
 * scene and read each match row back as a short string such as "bob Poke 1-0". The constructor
 * shapes the prefabs and the home scene so the screens find the children, sprites and tweens they
 * use, and some tests register their own variants over it. Each test first builds matches with Id,
 * Post and Answer, then switches to the viewing player with As before loading home, because the
 * list shown is the signed-in player's.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using Xunit;

public class HomeTests : GameTest
{
	/// <summary>
	/// Each flip-button row gets a StatusBanner object holding its banner sprite and text, plus
	/// avatar layer sprites. The championship-end pop-up gets disabled scale tweens that report
	/// back to it by method name. The home scene starts with both tutorial overlays switched off so
	/// they don't cover the rows.
	/// </summary>
	public HomeTests()
	{
		Scene.Prefab<TournamentFlipButton>("TournamentFlipButton", b => {
			Transform banner = Scene.Child("StatusBanner", b.gameObject).transform;
			b.StatusBannerSprite.transform.parent = banner;
			b.StatusBannerText.transform.parent = banner;
			Layers(b.P1Avatar, b.P2Avatar);
		});
		Scene.Prefab<TournamentClassFlipButton>("TournamentClassFlipButton");
		Scene.Prefab<PopUpChampionshipEnd>("PopUpChampionshipEnd", p => {
			// Each tween is created disabled and, when it finishes, sends the named method to the
			// pop-up's GameObject; H2 waits for that chain before reading the power-up count.
			p.BubbleEnterAnims = new UITweener[] { Tween(p.powerupBubble, p, "BubbleAppeared") };
			p.BubbleLeaveAnims = new UITweener[] { Tween(p.powerupBubble, p, "BubbleDisappeared") };
			Tween(p.powerupCount, p, "PopValueFinished");
		});
		Scene.Prefab<PopUpBecomePremium>("PopUpBecomePremium", p => p.CloseCrossObjects = new[] { Scene.Child("Cross", p.gameObject) });
		Host.RegisterScene("MenuHome", () => Screen<MenuHome>(h => {
			h.TutorialHomeNewGame.gameObject.SetActive(false);
			h.TutorialHomeChampionships.gameObject.SetActive(false);
		}));
	}

	/// <summary>
	/// Adds one UISprite child per layer name under every given avatar icon.
	/// </summary>
	static void Layers(params AvatarIcon[] icons)
	{
		foreach (AvatarIcon a in icons)
			foreach (string layer in new[] { "1_shadow", "3_base", "4_detail", "6_mark" })
				Scene.Child(layer, a.gameObject).AddComponent<UISprite>();
	}

	/// <summary>
	/// Leaves the named player signed in, so the order of calls decides who is current: Id("bob")
	/// then Id("alice") ends with alice signed in.
	/// </summary>
	static string Id(string name)
	{
		SignIn(name);
		return User.getID();
	}

	static void As(string name, string password = "secret")
	{
		LogIn(name.Contains("@") ? name : name + "@mail.com", password);
	}

	/// <summary>
	/// The handlers are attached before the call so a fast reply is not missed, and detached
	/// afterwards so later saves don't write into these locals. The ChallengeData object is
	/// destroyed before the assert, so a failed save leaves no stray "challengeData" for a later
	/// GameObject.Find. The result is the "id" field of the JSON answer.
	/// </summary>
	static int Save(Action<ChallengeData> call, ChallengeData c)
	{
		string answer = null, error = null;
		Action<string> ok = r => answer = r, failed = e => error = e;
		Server.postChallengeSuccessEvent += ok; Server.postChallengeFailedEvent += failed;
		call(c);
		Until(() => answer != null || error != null, "challenge saved");
		Server.postChallengeSuccessEvent -= ok; Server.postChallengeFailedEvent -= failed;
		UnityEngine.Object.DestroyImmediate(c.gameObject);
		Assert.Null(error);
		return Convert.ToInt32(((IDictionary)Json.Deserialize(answer))["id"]);
	}

	// The signed-in player's first play of a challenge, saved as the result screen does.
	static int Post(string rivalId, int score, string taunt = "Beat that")
	{
		ChallengeData c = new GameObject("challengeData").AddComponent<ChallengeData>();
		c.Player1 = User.getAsUserData();
		c.Player2 = new UserData { UserID = rivalId };
		c.SkillID = ChallengeData.READING;
		c.ThemeID = 0;
		c.TauntQuote = taunt;
		// One question with one answer carrying the whole score, so the challenge total equals
		// score; H3 reads 50 back through GetTotalScore(1).
		c.Questions.Add(new ChallengeQuestion { Id = 1101 });
		c.Player1Answers.Add(new ChallengeAnswer { QuestionID = 1101, Score = score });
		return Save(Server.PostChallenge, c);
	}

	// The joined player's answer to a challenge, saved as the result screen does.
	static void Answer(int id, int score)
	{
		// Player2 is taken from the current user, so this must run while the answering rival is
		// signed in.
		ChallengeData c = new GameObject("challengeData").AddComponent<ChallengeData>();
		c.ID = id;
		c.Player2 = User.getAsUserData();
		c.Player2Answers.Add(new ChallengeAnswer { QuestionID = 1101, Score = score });
		Save(Server.PutChallenge, c);
	}

	static MenuHome Home(bool tutorialSeen = true)
	{
		// H11 passes false to keep the new-game tutorial unseen so it shows.
		if (tutorialSeen) PlayerPrefs.SetInt("TutorialHomeNewGame", 1);
		Host.LoadScene("MenuHome");
		return Loaded();
	}

	static MenuHome Loaded()
	{
		// The spinner being gone is what the tests take as the match list having arrived.
		Until(() => Application.loadedLevelName == "MenuHome" && UnityEngine.Object.FindObjectOfType<MenuHome>() != null
			&& UnityEngine.Object.FindObjectOfType<LoadingSpinner>() == null, "home loaded");
		return UnityEngine.Object.FindObjectOfType<MenuHome>();
	}

	static List<TournamentFlipButton> Rows(MenuHome home)
	{
		List<TournamentFlipButton> rows = new List<TournamentFlipButton>();
		// Grid children without a TournamentFlipButton are skipped, and so is a row that has been
		// deactivated, as after a delete.
		foreach (Transform t in home.buttonsGrid.transform) {
			TournamentFlipButton b = t.GetComponent<TournamentFlipButton>();
			if (b != null && t.gameObject.activeSelf) rows.Add(b);
		}
		return rows;
	}

	static string Show(TournamentFlipButton b)
	{
		// The waiting label, once shown after a poke, replaces the banner text, e.g. "bob waiting
		// 0-0".
		string state = b.WaitingLabel.activeSelf ? "waiting" : b.StatusBannerText.text;
		return b.RivalName.text + " " + state + " " + b.MineWon.text + "-" + b.RivalWon.text;
	}

	static List<string> View(MenuHome home)
	{
		return Rows(home).ConvertAll(Show);
	}

	[Fact]
	public void H1_Home()
	{
		// alice challenges bob, then carol challenges alice; alice's list shows carol's match to
		// answer first and her own match waiting on bob second.
		string bob = Id("bob"), alice = Id("alice");
		Post(bob, 50);
		Id("carol");
		Post(alice, 30);
		As("alice");
		MenuHome home = Home();
		Assert.Equal(new[] { "carol New 0-0", "bob Poke 0-0" }, View(home));
		Assert.Equal("7", home.homeTop.timeCount.text);
		Assert.Equal("days", home.homeTop.timeUnits.text);
		Assert.True(home.homeTop.premiumRoot.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void H2_ChampionshipEnd()
	{
		// alice wins 50-10, loses 20-40 and draws 30-30, which the pop-up shows as won 1, lost 1,
		// total 3.
		string bob = Id("bob"), alice = Id("alice");
		Play("alice", "bob", bob, 50, 10);
		Play("bob", "alice", alice, 40, 20);
		Play("alice", "bob", bob, 30, 30);
		server.EndChampionship();
		As("alice");
		int before = User.getPowerups();
		Home();
		PopUpChampionshipEnd popUp = UnityEngine.Object.FindObjectOfType<PopUpChampionshipEnd>();
		Assert.Equal("1 1 3", popUp.wonLabel.text + " " + popUp.lostLabel.text + " " + popUp.totalLabel.text);
		Assert.Equal("+1", popUp.powerupBubble.text);
		// Eight seconds lets the bubble and count tweens finish, after which the extra power-up is
		// both on the user and on the label.
		Host.RunFor(8f);
		Assert.Equal(before + 1, User.getPowerups());
		Assert.Equal("" + (before + 1), popUp.powerupCount.text);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(1, "bob", "MenuChallengeTaunt")]
	[InlineData(2, "bob", "MenuChallengeCountdown")]
	[InlineData(3, "alice", "MenuChallengeOnLastChallenge")]
	public void H3_ContinueMatch(int moves, string player, string scene)
	{
		// One move: alice's challenge is new for bob, so he sees her taunt. Two: bob has answered
		// and must play next, so a countdown. Three: bob has also posted a challenge, and alice
		// reaches the last-challenge screen.
		string bob = Id("bob"), alice = Id("alice");
		int first = Post(bob, 50, "Good luck");
		As("bob");
		if (moves > 1) Answer(first, 10);
		if (moves > 2) Post(alice, 40);
		As(player);
		Rows(Home())[0].OnContinue();
		Until(() => Application.loadedLevelName != "MenuHome", "next scene");
		Assert.Equal(scene, Application.loadedLevelName);
		ChallengeData c = GameObject.Find("challengeData").GetComponent<ChallengeData>();
		Assert.Equal(first, c.ID);
		// Whatever the move count, challengeData holds the first challenge, with alice as Player1,
		// her taunt and her 50 points.
		Assert.Equal("alice Good luck 50", c.Player1.Name + " " + c.TauntQuote + " " + c.GetTotalScore(1));
		Assert.Equal(moves > 2, GameObject.Find("nextChallengeData") != null);
		// The stored win count is the viewer's: bob lost 10-50 and has none, alice in the
		// three-move case has one.
		Assert.Equal(moves > 2 ? 1 : 0, PlayerPrefs.GetInt("MineWons"));
	}

	[Fact]
	public void H4_Poke()
	{
		string bob = Id("bob");
		Id("alice");
		Post(bob, 50);
		// alice, signed in last by Id, challenged bob, so her only row offers Poke.
		TournamentFlipButton row = Rows(Home())[0];
		Assert.True(row.PokeButton.activeSelf);
		row.OnPoke();
		Until(() => row.WaitingLabel.activeSelf, "waiting");
		Assert.False(row.PokeButton.activeSelf);
		// The waiting state survives a reload of the home screen.
		Assert.Equal(new[] { "bob waiting 0-0" }, View(Home()));
	}

	[Fact]
	public void H5_Delete()
	{
		string bob = Id("bob");
		Id("alice");
		Post(bob, 50);
		TournamentFlipButton row = Rows(Home())[0];
		// Delete asks for confirmation first; Yes confirms, the row is deactivated, and after a
		// reload the rival is counted among the hidden tournaments.
		row.Delete();
		Host.RunFrame();
		Assert.Equal(new[] { "Warning: Do you really want to remove the tournament with bob ?" }, Popups());
		Yes();
		Until(() => !row.gameObject.activeSelf, "row gone");
		Assert.Empty(View(Home()));
		Assert.True(Utils.isInHiddenTournament("Bob"));
	}

	[Theory]
	[InlineData("ShowInfo", "MenuUserProfile", "BackToScene")]
	[InlineData("ShowChat", "MenuChat", "ChatBackScene")]
	public void H6_RivalFromMatch(string tap, string scene, string back)
	{
		// bob challenges alice; alice taps the row's info or chat action by message name, which
		// must hand bob over in a userData holder and store MenuHome as the way back.
		Id("bob");
		string alice = Id("alice");
		As("bob");
		Post(alice, 50);
		As("alice");
		Rows(Home())[0].SendMessage(tap);
		Until(() => Application.loadedLevelName == scene, scene);
		UserDataList data = GameObject.Find("userData").GetComponent<UserDataList>();
		Assert.Equal("bob", data.elements[0].Name);
		Assert.Equal("MenuHome", PlayerPrefs.GetString(back));
	}

	[Fact]
	public void H7_ClassChallenge()
	{
		// sam's academy account gets class challenges as well as bob's match.
		Id("bob");
		As("sam@academy.test", "student");
		string sam = User.getID();
		As("bob");
		Post(sam, 50);
		As("sam@academy.test", "student");
		MenuHome home = Home();
		Transform grid = home.buttonsGrid.transform;
		// Three grid children: a class-challenge row at the top and bob's match row at index 2.
		Assert.Equal(3, grid.childCount);
		TournamentClassFlipButton row = grid.GetChild(0).GetComponent<TournamentClassFlipButton>();
		Assert.Equal("Reading homework Teacher Tess", row.TitleLabel.text + " " + row.TeacherName.text);
		Assert.NotNull(grid.GetChild(2).GetComponent<TournamentFlipButton>());
		row.OnContinue();
		Until(() => Application.loadedLevelName == "MenuChallengeCountdown", "countdown");
		ChallengeData c = GameObject.Find("challengeData").GetComponent<ChallengeData>();
		Assert.True(c.isAcademic);
		Assert.Equal(5, c.Questions.Count);
		foreach (ChallengeQuestion q in c.Questions) c.Player1Answers.Add(new ChallengeAnswer { QuestionID = q.Id, Score = 10 });
		// Marking the result tutorial as seen keeps it from blocking the save.
		PlayerPrefs.SetInt("TutorialChallengeResult", 1);
		// The result screen is built here with no answer rows and only the children it reaches
		// for.
		MenuChallengeResult result = Screen<MenuChallengeResult>(r => {
			r.challengeResultEntries = new ChallengeResultEntry[0];
			Scene.Child("0_VS", r.gameObject);
			Scene.Child("pts2", r.gameObject);
			Layers(r.P1AvatarIcon, r.P2AvatarIcon);
		});
		Host.RunFrame();
		Until(() => UnityEngine.Object.FindObjectOfType<LoadingSpinner>() == null, "saved");
		Assert.Empty(Popups());
		result.Continue();
		home = Loaded();
		// After the reading homework is saved, the grid drops to two children and the class row
		// now shows the spelling homework.
		Assert.Equal(2, home.buttonsGrid.transform.childCount);
		Assert.Equal("Spelling homework", home.buttonsGrid.transform.GetChild(0).GetComponent<TournamentClassFlipButton>().TitleLabel.text);
	}

	/// <summary>
	/// Registers rival0, rival1 and so on; the last one stays signed in, so callers sign in the
	/// real player afterwards.
	/// </summary>
	static List<string> Rivals(int count)
	{
		List<string> ids = new List<string>();
		for (int i = 0; i < count; i++) ids.Add(Id("rival" + i));
		return ids;
	}

	[Fact]
	public void H8_NewChallengeLimit()
	{
		// Ten running matches reach the limit for a player without premium, so NewChallenge warns
		// and stays on the home screen.
		List<string> rivals = Rivals(10);
		Id("alice");
		foreach (string rival in rivals) Post(rival, 10);
		Home().NewChallenge();
		Host.RunFor(0.5f);
		Assert.Equal(new[] { "Warning: You have reached the maximum number of active tournaments. Become premium to play more." }, Popups());
		Assert.Equal("MenuHome", Application.loadedLevelName);
	}

	[Fact]
	public void MatchesCountedOnceOverRefresh()
	{
		List<string> rivals = Rivals(5);
		Id("alice");
		foreach (string rival in rivals) Post(rival, 10);
		// The re-registered home scene puts a Header child into the grid that is not a match row.
		Host.RegisterScene("MenuHome", () => Screen<MenuHome>(h => {
			h.TutorialHomeNewGame.gameObject.SetActive(false);
			h.TutorialHomeChampionships.gameObject.SetActive(false);
			Scene.Child("Header", h.buttonsGrid.gameObject);
		}));
		MenuHome home = Home();
		home.RefreshTournamentsList();
		// After the refresh the same five matches must still count as five, under the limit of
		// ten; counting them twice would give ten and block NewChallenge with the warning H8
		// checks.
		Until(() => Rows(home).Count == 5 && UnityEngine.Object.FindObjectOfType<LoadingSpinner>() == null, "refreshed");
		home.NewChallenge();
		Until(() => Application.loadedLevelName == "MenuNewChallenge", "new challenge");
	}

	[Fact]
	public void MatchesLoadWhenClassChallengesFail()
	{
		Id("bob");
		As("sam@academy.test", "student");
		// The original BaseURL is kept so the failure handler can restore it.
		string sam = User.getID(), url = Server.BaseURL;
		As("bob");
		Post(sam, 50);
		As("sam@academy.test", "student");
		// Once championships arrive, cut points BaseURL at a local port so the class-challenge
		// request fails; mend restores the URL when that failure event fires, so the match list
		// can still load.
		Action<string> cut = r => Server.BaseURL = "http://127.0.0.1:1", mend = e => Server.BaseURL = url;
		Server.getChampionshipsSuccess += cut;
		Server.getAcademicChallengesFailedEvent += mend;
		try {
			MenuHome home = Home();
			Until(() => Rows(home).Count == 1, "matches");
			// The failure surfaces as one pop-up while the single match row still appears.
			Assert.Single(Popups());
		} finally {
			Server.getChampionshipsSuccess -= cut;
			Server.getAcademicChallengesFailedEvent -= mend;
		}
	}

	[Fact]
	public void ChampionshipWithNoGamesStillTallies()
	{
		// A bare scene with only a UIPanel is enough to host the pop-up.
		Host.Build(() => Scene.Child("Panel", null).AddComponent<UIPanel>());
		// Zero won, lost and total; three seconds on, the green circle must still be exactly
		// empty.
		Utils.showEndChampionshipPopUp(0, 0, 0);
		Host.RunFor(3f);
		Assert.Equal(0f, UnityEngine.Object.FindObjectOfType<PopUpChampionshipEnd>().greenCircle.fillAmount);
	}

	[Fact]
	public void H9_Promotion()
	{
		Scene.Prefab<PopUpProChampionshipEnd>("PopUpProChampionshipEnd");
		Id("alice");
		Home().homeTop.ShowPromotionInfo();
		PopUpProChampionshipEnd popUp = UnityEngine.Object.FindObjectOfType<PopUpProChampionshipEnd>();
		popUp.ShowWeb();
		// The promotion page is opened under the test server's URL and recorded by the host.
		Assert.Equal(new[] { server.Url + "/promotion" }, Host.OpenedURLs);
	}

	[Fact]
	public void H10_PremiumUpsell()
	{
		Id("alice");
		int seed = 0;
		// Tries seeds 1, 2, 3 and so on until RandomRange(0, 1) gives 0, then sets that seed
		// again, since the search itself consumed the draw; the home scene's first draw then gives
		// 0, the case in which the test expects the premium pop-up.
		do UnityEngine.Random.seed = ++seed; while (NGUITools.RandomRange(0, 1) != 0);
		UnityEngine.Random.seed = seed;
		PlayerPrefs.SetInt("ShowInterSitial", 1);
		PlayerPrefs.SetInt("TutorialHomeNewGame", 1);
		Host.LoadScene("MenuHome");
		Host.RunFor(0.2f);
		PopUpBecomePremium popUp = UnityEngine.Object.FindObjectOfType<PopUpBecomePremium>();
		// The pop-up counts down from 5 with its close cross hidden; after five seconds the cross
		// shows and the countdown label is gone.
		Assert.Equal("5", popUp.countdownLabel.text);
		Assert.False(popUp.CloseCrossObjects[0].activeSelf);
		Host.RunFor(5f);
		Assert.True(popUp.CloseCrossObjects[0].activeSelf);
		Assert.False(popUp.countdownLabel.gameObject.activeSelf);
		MenuHome home = Loaded();
		Assert.False(home.TutorialHomeChampionships.gameObject.activeSelf);
		// Closing the pop-up is what brings up the championships tutorial and records it as shown.
		popUp.Close();
		Assert.True(home.TutorialHomeChampionships.gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialHomeChampionships"));
		// A second interstitial opens the shop on tab 3 with MenuHome stored as the way back.
		Utils.showBecomePremiumInterstitial(home.gameObject);
		UnityEngine.Object.FindObjectOfType<PopUpBecomePremium>().ShowShop();
		Until(() => Application.loadedLevelName == "MenuShop", "shop");
		Assert.Equal(3, PlayerPrefs.GetInt("SelectedShopTab"));
		Assert.Equal("MenuHome", PlayerPrefs.GetString("BackToScene"));
	}

	/// <summary>
	/// Sits on the challenge object so H11 can see the jokers tutorial send TutorialJokersShown to
	/// it when dismissed.
	/// </summary>
	class JokersListener : MonoBehaviour
	{
		public bool told;
		void TutorialJokersShown() { told = true; }
	}

	[Fact]
	public void H11_Tutorials()
	{
		Id("alice");
		MenuHome home = Home(false);
		TutorialScreen tutorial = home.TutorialHomeNewGame;
		Assert.True(tutorial.gameObject.activeSelf);
		Assert.False(home.TutorialHomeChampionships.gameObject.activeSelf);
		tutorial.DismissMe();
		// Unity's overloaded == makes a destroyed component equal null, so this checks that
		// DismissMe destroyed the tutorial.
		Assert.True(tutorial == null);
		// Dismissing the new-game tutorial also moves on to MenuNewChallenge.
		Until(() => Application.loadedLevelName == "MenuNewChallenge", "new challenge");
		TutorialJokers jokers = Scene.Add<TutorialJokers>("TutorialJokers");
		jokers.ChallengeObject = new GameObject("MenuChallenge");
		JokersListener listener = jokers.ChallengeObject.AddComponent<JokersListener>();
		jokers.DismissMe();
		Assert.True(listener.told && jokers == null);
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialJokers"));
		TutorialsChallengeSelect select = Scene.Add<TutorialsChallengeSelect>("TutorialsChallengeSelect");
		select.DismissMe();
		Assert.True(select == null);
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialChallengeSelect"));
	}

	static List<string> ViewAs(string name)
	{
		As(name);
		return View(Home());
	}

	static void Both(string alice, string bob)
	{
		// Each tournament check runs right after that player's home screen has loaded.
		Assert.Equal(new[] { alice }, ViewAs("alice"));
		Assert.True(Utils.isInTournament("bob"));
		Assert.Equal(new[] { bob }, ViewAs("bob"));
		Assert.True(Utils.isInTournament("alice"));
	}

	// Sections for owner (alice) and joined player (bob) over the moves, wins shown as the viewer's, then hidden rivals.
	[Fact]
	public void HomeSectionsOverMoves()
	{
		// Trace of the match: alice posts 50 and bob answers 10 (alice 1-0); bob posts 40 and
		// alice answers 60 (alice 2-0); alice posts 30 and bob deletes. At each step the one who
		// must move sees Play or New and the other sees Poke.
		string bob = Id("bob"), alice = Id("alice");
		int first = Post(bob, 50);
		Both("bob Poke 0-0", "alice New 0-0");
		As("bob");
		Answer(first, 10);
		Both("bob Poke 1-0", "alice Play 0-1");
		int second = Post(alice, 40);
		Both("bob Play 1-0", "alice Poke 0-1");
		// bob is signed in here, as the last viewer in Both, so the poke and later the delete are
		// his.
		TournamentFlipButton row = Rows(Home())[0];
		row.OnPoke();
		Until(() => row.WaitingLabel.activeSelf, "poked");
		Assert.Equal(new[] { "alice waiting 0-1" }, ViewAs("bob"));
		As("alice");
		Answer(second, 60);
		Both("bob Play 2-0", "alice Poke 0-2");
		As("alice");
		Post(bob, 30);
		Both("bob Poke 2-0", "alice Play 0-2");
		Rows(Home())[0].Delete();
		Yes();
		Until(() => Rows(UnityEngine.Object.FindObjectOfType<MenuHome>()).Count == 0, "deleted");
		Assert.Empty(ViewAs("alice"));
		// After bob's delete, alice's side keeps bob as hidden and no longer running.
		Assert.True(Utils.isInHiddenTournament("bob") && !Utils.isInTournament("bob"));
		Assert.Empty(ViewAs("bob"));
		Assert.True(Utils.isInHiddenTournament("alice"));
	}

	// Premium, bought in the shop, raises the limit from 10 running matches to 50.
	[Fact]
	public void PremiumMatchLimit()
	{
		IAP.StandInPays = true;
		List<string> rivals = Rivals(50);
		Id("alice");
		MenuShop shop = ProfileShopTests.Shop();
		ProfileShopTests.Items(shop);
		shop.Tab3Clicked();
		ProfileShopTests.Items(shop);
		// Buys the shop item labelled "16" on tab 3 and waits until the user is premium.
		ProfileShopTests.Tap(shop, "16");
		Until(() => User.isPremium(), "premium bought");
		// With premium, ten matches no longer block a new challenge.
		for (int i = 0; i < 10; i++) Post(rivals[i], 10);
		Home().NewChallenge();
		Until(() => Application.loadedLevelName == "MenuNewChallenge", "new challenge");
		for (int i = 10; i < 50; i++) Post(rivals[i], 10);
		Home().NewChallenge();
		Host.RunFor(0.5f);
		// At fifty the limit warning comes back, without the premium hint.
		Assert.Equal(new[] { "Warning: You have reached the maximum number of active tournaments." }, Popups());
		Assert.Equal("MenuHome", Application.loadedLevelName);
	}

	// Minutes below an hour (at least 1), hours rounded up below a day, days rounded up; at zero it blanks and asks once.
	[Fact]
	public void HomeTopCountdown()
	{
		SignIn("alice");
		HomeTop top = null;
		Host.Build(() => top = Scene.Add<HomeTop>("HomeTop"));
		// Worked cases: 5400 s is 1.5 h, shown as 2 hours; 84600 s is 23.5 h, shown as 1 days;
		// 262800 s is 73 h, just over 3 days, shown as 4 days; 30 s still shows 1 minutes.
		foreach (var c in new[] { (30f, "1 minutes"), (3540f, "59 minutes"), (3600f, "1 hours"), (5400f, "2 hours"),
			(84600f, "1 days"), (262800f, "4 days") }) {
			top.SetRemainingSeconds(c.Item1);
			Host.RunFrame();
			Assert.Equal(c.Item2, top.timeCount.text + " " + top.timeUnits.text);
		}
		// Counts championship reloads after the countdown reaches zero; over two seconds there
		// must be exactly one, with blank labels and -1 remaining.
		int asked = 0;
		Action<string> count = r => asked++;
		Server.getChampionshipsSuccess += count;
		top.SetRemainingSeconds(0.05f);
		Host.RunFor(1f);
		Until(() => asked > 0, "championships");
		Host.RunFor(1f);
		Server.getChampionshipsSuccess -= count;
		Assert.Equal(1, asked);
		Assert.Equal(" ", top.timeCount.text + " " + top.timeUnits.text);
		Assert.Equal(-1, top.GetRemainingSeconds());
	}

	/// <summary>
	/// owner posts and rival answers, so rival is left signed in.
	/// </summary>
	static void Play(string owner, string rival, string rivalId, int ownerScore, int rivalScore)
	{
		As(owner);
		int id = Post(rivalId, ownerScore);
		As(rival);
		Answer(id, rivalScore);
	}

	/// <summary>
	/// A disabled TweenScale on the given object that calls the named method on receiver when it
	/// finishes.
	/// </summary>
	static UITweener Tween(Component on, Component receiver, string call)
	{
		TweenScale t = on.gameObject.AddComponent<TweenScale>();
		t.enabled = false;
		t.eventReceiver = receiver.gameObject;
		t.callWhenFinished = call;
		return t;
	}
}
