/*
 * Plays whole challenges through the real screens against a test server. The constructor marks the
 * tutorials seen and registers each challenge scene with a camera and the children, labels and
 * tweens its script looks up. Helpers register players, start a challenge, answer each question by
 * tapping an option or typing letters, and wait for the result to be saved. One "challengeData"
 * object, found by name, carries the challenge from scene to scene, and the tests read it for
 * questions, answers and scores. The facts cover select, countdown, both round screens, result,
 * win/lose, streak, taunt and last challenge, then scoring, jokers, pausing and outcome counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests : GameTest
{
	public PlayTests()
	{
		// Every tutorial starts as seen so no overlay blocks the flow; a test that wants one
		// resets its key, as the failed-clip test does for TutorialAudio.
		foreach (string t in "TutorialChallengeSelect TutorialJokerTime TutorialJokerSplit TutorialAudio TutorialChallengeResult TutorialHomeNewGame TutorialHomeChampionships".Split(' '))
			PlayerPrefs.SetInt(t, 1);
		Host.RegisterScene("MenuHome", () => View<MenuHome>());
		Host.RegisterScene("MenuChallengeSelect", () => View<MenuChallengeSelect>(Select));
		Host.RegisterScene("MenuChallengeCountdown", () => View<MenuChallengeCountdown>(s => { Icon(s.P1AvatarIcon); Icon(s.P2AvatarIcon); }));
		// The same MenuChallenge script serves four-option and true/false rounds, built with 4 and
		// 2 options.
		Host.RegisterScene("MenuChallenge", () => View<MenuChallenge>(s => Choice(s, 4)));
		Host.RegisterScene("MenuChallengeTrueFalse", () => View<MenuChallenge>(s => Choice(s, 2)));
		Host.RegisterScene("MenuChallengeWriting", () => View<MenuChallengeWriting>(Writing));
		Host.RegisterScene("MenuChallengeResult", () => View<MenuChallengeResult>(s => {
			Icon(s.P1AvatarIcon); Icon(s.P2AvatarIcon);
			s.challengeResultEntries = Enumerable.Range(0, 5).Select(i => Scene.Add<ChallengeResultEntry>("Row" + i, s)).ToArray();
		}));
		Host.RegisterScene("MenuChallengeWinLose", () => View<MenuChallengeWinLose>(WinLose));
		Host.RegisterScene("MenuChallengeShowStreak", () => View<MenuChallengeShowStreak>());
		Host.RegisterScene("MenuChallengeTaunt", () => View<MenuChallengeTaunt>(s => Icon(s.avatar)));
		Host.RegisterScene("MenuChallengeOnLastChallenge", () => View<MenuChallengeOnLastChallenge>());
		Scene.Prefab<TournamentFlipButton>("TournamentFlipButton", p => {
			Icon(p.P1Avatar); Icon(p.P2Avatar);
			p.StatusBannerSprite.transform.parent = Scene.Child("StatusBanner", p.gameObject).transform;
		});
		Scene.Prefab<PopUpAnswerDetail>("PopUpAnswerDetail", p => p.questionLabels = new[] { Scene.Add<UILabel>("Question", p) });
		Scene.Prefab<PopUpBecomePremium>("PopUpBecomePremium", p => p.CloseCrossObjects = new GameObject[0]);
		// Scene.Add returns the label, so going up through transform.parent hands back the
		// ChallengeCharacterEntry object that holds it.
		Host.RegisterPrefab("ChallengeCharacterEntry", () => Scene.Add<UILabel>("Label", Scene.Child("ChallengeCharacterEntry", null).transform).transform.parent.gameObject);
	}

	// ---- the scenes' objects ----

	static T View<T>(Action<T> build = null) where T : Component
	{
		// Every screen gets a main camera with a Camera and two AudioSources.
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>(); cam.AddComponent<AudioSource>(); cam.AddComponent<AudioSource>();
		return Screen<T>(build);
	}

	static void Icon(Component c)
	{
		foreach (string n in "1_shadow 1_shadow_back 2_shadow_floor 3_base 4_detail 6_mark".Split(' ')) Scene.Add<UISprite>(n, c);
	}

	static void Select(MenuChallengeSelect s)
	{
		// Both theme boxes share the screen as radio root and report to Theme1Selected or
		// Theme2Selected; unchecking the second leaves theme 1 as the default choice.
		foreach (UICheckbox box in new[] { s.Theme1CheckBox, s.Theme2CheckBox }) {
			Scene.Add<UILabel>("Label", box);
			box.radioButtonRoot = s.transform;
			box.eventReceiver = s.gameObject;
			box.functionName = box == s.Theme1CheckBox ? "Theme1Selected" : "Theme2Selected";
		}
		s.Theme2CheckBox.isChecked = false;
	}

	static UITweener Tween(GameObject go, Component receiver = null, string call = null)
	{
		TweenScale t = go.AddComponent<TweenScale>();
		t.enabled = false;
		t.duration = 0.3f;
		if (receiver != null) { t.eventReceiver = receiver.gameObject; t.callWhenFinished = call; }
		return t;
	}

	/// <summary>What both round screens hold under the same names: stars, freeze effect, joker buttons; the
	/// image display beside the screen (under it, the display would hear its own ImageDownloaded broadcast).</summary>
	static void Round(MonoBehaviour s)
	{
		// The fields are read by name through reflection, so one helper serves both MenuChallenge
		// and MenuChallengeWriting.
		Type t = s.GetType();
		((Component)t.GetField("ImageDisplay").GetValue(s)).transform.parent = s.transform.parent;
		t.GetField("stars").SetValue(s, Enumerable.Range(0, 5).Select(i => Scene.Add<UISprite>("Star" + i, s)).ToArray());
		GameObject ice = Scene.Child("Freeze", s.gameObject);
		t.GetField("freezeIces").SetValue(s, new[] { ice.AddComponent<UISprite>() });
		t.GetField("freezeAnimations").SetValue(s, new[] { Tween(ice) });
		foreach (string b in new[] { "JokerTimeButton", "JokerSplitButton" }) {
			GameObject go = ((Component)t.GetField(b).GetValue(s)).gameObject;
			go.AddComponent<BoxCollider>();
			Scene.Child("icon", go);
		}
	}

	/// <summary>
	/// Each option gets a background "optN" under OptionsBackgrounds with a collider, a label
	/// anchored to that background's sprite and a punch object; Tap finds backgrounds by the same
	/// "opt" + index path.
	/// </summary>
	static void Choice(MenuChallenge s, int n)
	{
		GameObject backs = Scene.Child("OptionsBackgrounds", s.optionsRoot);
		s.optionLabels = new UILabel[n];
		s.optionSplitPunches = new GameObject[n];
		for (int i = 0; i < n; i++) {
			GameObject back = Scene.Child("opt" + i, backs), option = Scene.Child("Option" + i, s.optionsRoot);
			back.AddComponent<UIButtonColor>(); back.AddComponent<BoxCollider>();
			option.AddComponent<UIAnchor>().widgetContainer = back.AddComponent<UISprite>();
			s.optionLabels[i] = Scene.Add<UILabel>("Label" + i, option.transform);
			s.optionSplitPunches[i] = Scene.Child("Punch" + i, s.optionsRoot);
		}
		Round(s);
	}

	/// <summary>
	/// Eighteen letter buttons named "00_opt" to "17_opt" with matching "NN_letter" labels; Letter
	/// relies on the shared two-digit number.
	/// </summary>
	static void Writing(MenuChallengeWriting s)
	{
		GameObject backs = Scene.Child("OptionsBackgrounds", s.OptionsRoot);
		s.Options = new UILabel[18];
		for (int i = 0; i < 18; i++) {
			Scene.Child(i.ToString("00") + "_opt", backs).AddComponent<BoxCollider>();
			s.Options[i] = Scene.Add<UILabel>(i.ToString("00") + "_letter", s.OptionsRoot.transform);
		}
		s.AnswerCharactersRoot.AddComponent<UIGrid>();
		Round(s);
	}

	static void WinLose(MenuChallengeWinLose s)
	{
		s.MainColorSprites = s.SecondaryColorSprites = new UISprite[0];
		s.skillIcons = new[] { Scene.Child("Listening", s.gameObject), Scene.Child("Reading", s.gameObject), Scene.Child("Writing", s.gameObject) };
		s.ExpBubbleEnterAnims = new[] { Tween(s.ExpBubble) };
		s.ExpBubbleLeaveAnims = new[] { Tween(s.ExpBubble, s, "CountXPFinished") };
		s.CoinsBubbleEnterAnims = new[] { Tween(s.CoinsBubble) };
		s.CoinsBubbleLeaveAnims = new[] { Tween(s.CoinsBubble, s, "CountCoinsFinished") };
		s.XPValue.AddComponent<UILabel>(); Tween(s.XPValue, s, "PopXPFinished");
		s.CoinsValue.AddComponent<UILabel>(); Tween(s.CoinsValue, s, "PopCoinsFinished");
		Scene.Add<UILabel>("Label", s.LoseBadge.transform).gameObject.AddComponent<UILocalize>();
		// The continue button starts hidden; Counted takes its appearing as the sign that XP and
		// coins have finished counting.
		s.continueButton.SetActive(false);
	}

	// ---- the player's steps ----

	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>The screen once its scene is up and started.</summary>
	static T Wait<T>() where T : Component
	{
		T t = null;
		// The assignment inside the condition keeps the instance that ended the wait.
		Until(() => (t = Find<T>()) != null, typeof(T).Name);
		Host.RunFrame();
		return t;
	}

	static ChallengeData Data() { return GameObject.Find("challengeData").GetComponent<ChallengeData>(); }

	static void Loaded(string scene) { Until(() => Application.loadedLevelName == scene, scene); }

	/// <summary>Registers or signs in the player at that level (as MenuLevel stores it); gives the player's id.</summary>
	static string Player(string name, int level)
	{
		SignIn(name);
		User.setLevel(level);
		bool done = false;
		Action<string> ok = r => done = true;
		Server.putProfileSuccessEvent += ok;
		Server.PutProfile();
		Until(() => done, "profile");
		Server.putProfileSuccessEvent -= ok;
		return User.getID();
	}

	/// <summary>The signed-in player starts a challenge from the ready screen against that rival.</summary>
	static void Challenge(string rival, string name, int level, string provider = "email")
	{
		// The userData holder survives the scene load so the ready screen can read the rival from
		// it.
		GameObject holder = new GameObject("userData");
		holder.AddComponent<UserDataList>().elements.Add(new UserData(rival, name, "200002", level, 2, 3, 0, 0, 0, provider));
		Object.DontDestroyOnLoad(holder);
		View<MenuChallengeReady>(r => Icon(r.avatarIcon));
		Wait<MenuChallengeReady>().StartChallenge("Beat this!");
	}

	/// <summary>
	/// Whichever round screen is loaded; null between rounds.
	/// </summary>
	static MonoBehaviour Round() { return (MonoBehaviour)Find<MenuChallenge>() ?? Find<MenuChallengeWriting>(); }

	/// <summary>A challenge the signed-in player (alice) starts against bob as if picked on the select screen; then the countdown.</summary>
	static ChallengeData Prepare(int skill, int theme, int level1 = 0, int level2 = 0)
	{
		// bob is registered first so alice stays signed in; challengeData survives the load and
		// the countdown is entered directly, skipping the select screen.
		string bob = Player("bob", level2);
		Player("alice", level1);
		ChallengeData d = new GameObject("challengeData").AddComponent<ChallengeData>();
		Object.DontDestroyOnLoad(d.gameObject);
		d.Player1 = User.getAsUserData();
		d.Player2 = new UserData(bob, "bob", "0", level2, 2, 3, 0, 0, 0, "email");
		d.SkillID = skill;
		d.ThemeID = theme;
		Host.LoadScene("MenuChallengeCountdown");
		return d;
	}

	static void WaitTimer()
	{
		// A running timer above zero means a question is shown and answerable.
		Until(() => { TimeBar b = Find<TimeBar>(); return b != null && b.getCurrentTime() > 0; }, "the timer");
	}

	/// <summary>One question: its timer runs for seconds, then the right (or a wrong) answer is tapped.</summary>
	static void Turn(float seconds, bool right = true, Action during = null)
	{
		WaitTimer();
		ChallengeData d = Data();
		// The index is kept before tapping because currentQuestion moves on after the answer.
		// Options[0] is taken as the right answer, which P3 relies on when it finds "goes" given
		// for the first question.
		int q = d.currentQuestion;
		if (during != null) during();
		Host.RunFor(seconds);
		Tap(d.Questions[q].Options[0], right);
		Until(() => d.currentQuestion != q, "the next question");
	}

	/// <summary>The rest of the round; right by question (one value stands for every question).</summary>
	static void Play(float seconds, params bool[] right)
	{
		WaitTimer();
		// Starts from the current question, so a round begun with Turn can be finished. The index
		// is clamped to the last value: Play(1f, true) answers all right, while five values set
		// each question in turn.
		for (int q = Data().currentQuestion; q < 5; q++) Turn(seconds, right.Length == 0 || right[Math.Min(q, right.Length - 1)]);
	}

	static void Tap(string want, bool right)
	{
		MenuChallenge mc = Find<MenuChallenge>();
		if (mc != null) {
			// Picks the first visible label whose text equals want when right, or differs from it
			// when wrong, and clicks the background with the same index.
			int i = Array.FindIndex(mc.optionLabels, l => l.gameObject.activeInHierarchy && (l.text == want) == right);
			mc.SendMessage("OnOptionClicked", mc.optionsRoot.transform.Find("OptionsBackgrounds/opt" + i).gameObject);
			return;
		}
		MenuChallengeWriting w = Find<MenuChallengeWriting>();
		want = want.ToLower().Trim();
		// A wrong written answer moves the first letter to the end: "blue" is typed as "lueb", the
		// answer P4 reads back.
		foreach (char c in right ? want : want.Substring(1) + want[0]) Letter(w, c);
		w.OnSubmit();
	}

	static void Letter(MenuChallengeWriting w, char c)
	{
		// A space is shown on the buttons as "[_]"; the background clicked carries the same
		// two-digit number as the label.
		string s = c == ' ' ? "[_]" : c.ToString();
		int j = Enumerable.Range(0, 18).First(k => k != 5 && w.Options[k].enabled && w.Options[k].text == s);
		w.SendMessage("OnOptionClicked", w.OptionsRoot.transform.Find("OptionsBackgrounds/" + j.ToString("00") + "_opt").gameObject);
	}

	/// <summary>The answer slots as shown, "_" for an empty one.</summary>
	static string Slots(MenuChallengeWriting w)
	{
		return string.Concat(w.AnswerCharactersRoot.GetComponentsInChildren<UILabel>().Select(l => l.text == "" ? "_" : l.text));
	}

	static void Joker(Action use)
	{
		int p = User.getPowerups();
		use();
		// Waits until the power-up count has dropped by exactly one, proof that the joker was
		// paid.
		Until(() => User.getPowerups() == p - 1, "the joker paid");
	}

	static MenuChallengeResult Result()
	{
		Loaded("MenuChallengeResult");
		MenuChallengeResult r = Wait<MenuChallengeResult>();
		// The spinner going away marks the save as finished, and a pop-up left at that point would
		// mean the save failed.
		Until(() => Find<LoadingSpinner>() == null, "the result saved");
		Assert.Empty(Popups());
		return r;
	}

	/// <summary>
	/// Asks the server directly for the question ids of that level, theme and skill, for comparison
	/// with what the countdown loaded.
	/// </summary>
	static List<int> Questions(int level, int theme, int skill)
	{
		string answer = null;
		Action<string> ok = r => answer = r;
		Server.getQuestionsSuccessEvent += ok;
		Server.GetQuestions(level, theme, skill);
		Until(() => answer != null, "questions");
		Server.getQuestionsSuccessEvent -= ok;
		return ((List<object>)Json.Deserialize(answer)).Select(q => Convert.ToInt32(((Dictionary<string, object>)q)["id"])).ToList();
	}

	/// <summary>alice (level 0) challenges bob (level 1), plays the round answering right or not, and her result is saved.</summary>
	static MenuChallengeResult AlicePosts(bool right)
	{
		string bob = Player("bob", 1);
		Player("alice", 0);
		Challenge(bob, "bob", 1);
		Wait<MenuChallengeSelect>().Submit();
		Play(1.5f, right);
		return Result();
	}

	/// <summary>The player signs in and continues the match from the home screen.</summary>
	static void FromHome(string name)
	{
		SignIn(name);
		Host.LoadScene("MenuHome");
		TournamentFlipButton row = null;
		// Waits until a row exists with its continue button shown before continuing.
		Until(() => (row = Find<TournamentFlipButton>()) != null && row.ContinueButton.activeInHierarchy, "a match to continue");
		row.OnContinue();
		Until(() => Application.loadedLevelName != "MenuHome", "the match");
	}

	/// <summary>bob continues alice's challenge from home, past her taunt, plays it and saves.</summary>
	static MenuChallengeResult BobPlays(float seconds, params bool[] right)
	{
		FromHome("bob");
		Wait<MenuChallengeTaunt>().Continue();
		Play(seconds, right);
		return Result();
	}

	/// <summary>The win/lose screen once it has counted XP and coins.</summary>
	static MenuChallengeWinLose Counted()
	{
		MenuChallengeWinLose w = Wait<MenuChallengeWinLose>();
		Until(() => w.continueButton.activeSelf, "the XP and coins counted");
		return w;
	}

	/// <summary>
	/// Skill 0 reads listening XP, 1 reading, any other writing.
	/// </summary>
	static int Xp(int skill) { return skill == 0 ? User.getListening() : skill == 1 ? User.getReading() : User.getWriting(); }

	// ---- the jobs ----

	[Fact]
	public void P1_Select()
	{
		string bob = Player("bob", 1);
		Player("alice", 0);
		Challenge(bob, "bob", 1);
		MenuChallengeSelect select = Wait<MenuChallengeSelect>();
		ChallengeData d = Data();
		UILabel theme1 = select.Theme1CheckBox.transform.Find("Label").GetComponent<UILabel>(), theme2 = select.Theme2CheckBox.transform.Find("Label").GetComponent<UILabel>();
		// The player starts with five power-ups; each reroll costs one, so 5 becomes 4 after the
		// themes and 3 after the skill.
		Assert.Equal((User.GetOwnedThemes()[d.ThemeID], "5"), (theme1.text, select.PowerupsCount.text));
		string before = theme1.text;
		int skill = d.SkillID;
		select.DoChangeThemes();
		Until(() => select.PowerupsCount.text == "4", "themes rerolled");
		Assert.NotEqual(before, theme1.text);
		select.DoChangeSkill();
		Until(() => select.PowerupsCount.text == "3", "skill rerolled");
		Assert.NotEqual(skill, d.SkillID);
		Assert.Equal(Localization.instance.Get("ChallengeSkill" + d.SkillID), select.SkillLabel.text);
		select.Theme2CheckBox.SendMessage("OnClick");
		Assert.Equal(User.GetOwnedThemes()[d.ThemeID], theme2.text);
		select.Submit();
		Loaded("MenuChallengeCountdown");
		Until(() => Round() != null, "the round");
		// Signing in again reloads the user, showing the server also holds 3.
		SignIn("alice");
		Assert.Equal(3, User.getPowerups());
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(2, 0, 1, 2, "MenuChallengeWriting", 1, 0)]
	[InlineData(1, 1, 2, 1, "MenuChallengeTrueFalse", 1, 1)]
	[InlineData(0, 0, 0, 1, "MenuChallenge", 0, 0)]
	[InlineData(1, 0, 1, 99, "MenuChallengeTrueFalse", 99, 15)]
	public void P2_Countdown_PicksScreenAtLowerLevel(int skill, int theme, int level1, int level2, string screen, int level, int asked)
	{
		ChallengeData d = Prepare(skill, theme, level1, level2);
		MenuChallengeCountdown c = Wait<MenuChallengeCountdown>();
		Host.RunFor(2f);
		// Two seconds into the countdown the label reads 4.
		Assert.Equal("4", c.countDownLabel.text);
		Loaded(screen);
		// asked is the theme the countdown ends with; the last row expects level 99 and theme 15
		// instead of the lower level and the given theme.
		Assert.Equal(asked, d.ThemeID);
		Assert.Equal(Questions(level, asked, skill), d.Questions.Select(q => q.Id));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P3_MultipleChoice()
	{
		ChallengeData d = Prepare(1, 0);
		MenuChallenge mc = Wait<MenuChallenge>();
		Assert.Equal(new[] { 1201, 1202, 1203, 1204, 1205 }, d.Questions.Select(q => q.Id));
		// Blanking one option of the second question must leave three visible.
		d.Questions[1].Options[3] = "";
		Turn(2f, true, () => {
			Assert.Equal(("Choose the right word", "She ___ to school every day."), (mc.TextTitle.text, mc.TextQuestion.text));
			Joker(mc.JokerTime);
		});
		Turn(1f, true, () => Assert.Equal(3, mc.optionLabels.Count(l => l.gameObject.activeInHierarchy)));
		Turn(1f, false, () => Assert.True(mc.ImageRoot.activeSelf && !mc.TextRoot.activeSelf));
		Assert.Equal("4", mc.PowerupCount.text);
		Turn(1f);
		Turn(1f);
		Result();
		ChallengeAnswer[] a = d.Player1Answers.ToArray();
		Assert.True(a[0].TimeJokerUsed && !a[1].TimeJokerUsed);
		Assert.InRange(a[0].ElapsedTime, 0.9f, 1.2f);
		// With the time joker, two seconds of play record about one second; 1.0 s gives 1000 - 70
		// = 930 points.
		Assert.Equal((int)(1000 - a[0].ElapsedTime * 70), a[0].Score);
		Assert.Equal(("goes", "a house"), (a[0].givenAnswer, d.Questions[2].Options[0]));
		Assert.NotEqual("a house", a[2].givenAnswer);
		Assert.Equal(0, a[2].Score);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P4_Writing()
	{
		ChallengeData d = Prepare(2, 0);
		MenuChallengeWriting w = Wait<MenuChallengeWriting>();
		WaitTimer();
		// The seven letters of "library" fill seven buttons and seven empty slots; backspace
		// removes only the last letter typed.
		Assert.Equal(("Write the word", "_______", 7), (w.TextTitle.text, Slots(w), w.Options.Count(o => o.text != "")));
		Letter(w, 'l'); Letter(w, 'i');
		Assert.Equal("li_____", Slots(w));
		w.OnBackSpaceClicked();
		Assert.Equal("l______", Slots(w));
		foreach (char c in "ibrary") Letter(w, c);
		Assert.Equal("library", Slots(w));
		w.OnSubmit();
		Until(() => d.currentQuestion == 1, "the next question");
		Assert.Equal(("library", true), (d.Player1Answers[0].givenAnswer, d.Player1Answers[0].Score > 0));
		Turn(1f, false);
		WaitTimer();
		// The third question is level 1 and fills 17 of the 18 buttons.
		Assert.Equal((1, 17), (d.Questions[2].Level, w.Options.Count(o => o.text != "")));
		Play(1f, true);
		Result();
		Assert.Equal(new[] { true, false, true, true, true }, d.Player1Answers.Select(a => a.Score > 0));
		Assert.Equal("lueb", d.Player1Answers[1].givenAnswer);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P4_Writing_FailedClipTimedAfterTheAudioTutorial()
	{
		ChallengeData d = Prepare(2, 0);
		Wait<MenuChallengeWriting>();
		WaitTimer();
		PlayerPrefs.SetInt("TutorialAudio", 0);
		d.Questions[1].MediaType = "audio";
		// The second question turns into an audio question whose file cannot be read, which brings
		// up the audio tutorial first.
		d.Questions[1].Title = "file:///no/such/clip.wav";
		Turn(1f);
		Until(() => Popups().Count > 0, "the audio tutorial");
		System.Threading.Thread.Sleep(300); // the failed read lands under the tutorial
		Host.RunFor(0.2f);
		Yes();
		Turn(1f);
		// The elapsed time of about one second shows the timer only counted after the tutorial was
		// closed.
		Assert.InRange(d.Player1Answers[1].ElapsedTime, 1f, 1.2f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P5_Result()
	{
		MenuChallengeResult r = AlicePosts(true);
		ChallengeData d = Data();
		// bob has not played yet, so his score reads 0 and his answer marks are hidden.
		Assert.Equal(("alice", "bob", "" + d.GetTotalScore(1), "0"), (r.P1Name.text, r.P2Name.text, r.P1Score.text, r.P2Score.text));
		Assert.Equal("" + d.Player1Answers[1].Score, r.challengeResultEntries[1].P1Score.text);
		Assert.False(r.challengeResultEntries[1].P2Mark.gameObject.activeSelf);
		r.ShowQuestionInfo(r.challengeResultEntries[1].P1Mark.gameObject);
		PopUpAnswerDetail p = Find<PopUpAnswerDetail>();
		// The detail pop-up shows the right answer in upper case, which matches the given one.
		Assert.Equal(("Question 2", d.Questions[1].Options[0].ToUpper()), (p.titleLabel.text, p.correctAnswerLabel.text));
		Assert.Equal(p.correctAnswerLabel.text, p.givenAnswerLabel.text);
		p.Close();
		r.Continue();
		Loaded("MenuHome");
		TournamentFlipButton row = null;
		Until(() => (row = Find<TournamentFlipButton>()) != null, "the match at home");
		// Back home, alice waits on bob and her row offers Poke.
		Assert.Equal(("bob", true), (row.RivalName.text, row.PokeButton.activeSelf));
		Assert.Empty(Popups());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P5_SecondPlayerViewsResultBeforePlaying()
	{
		AlicePosts(true);
		SignIn("bob");
		Host.LoadScene("MenuChallengeResult");
		MenuChallengeResult r = Wait<MenuChallengeResult>();
		// For the player who has not played yet, asking for the question detail opens no pop-up.
		r.ShowQuestionInfo(r.challengeResultEntries[1].P1Mark.gameObject);
		r.TutorialSeen("TutorialChallengeResult");
		Assert.Null(Find<PopUpAnswerDetail>());
		r.Continue();
		Loaded("MenuChallengeCountdown");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P5_FacebookRivalGetsWallPost()
	{
		Player("alice", 0);
		string answer = null;
		Action<string> ok = r => answer = r;
		Server.postFacebookUserSuccess += ok;
		Server.PostFacebookUserIfNotExists("200002", "Carol", 1, 2);
		Until(() => answer != null, "the Facebook rival");
		Server.postFacebookUserSuccess -= ok;
		// The Facebook rival is challenged by the id the server returned, with level -1 and the
		// facebook provider; after the result the invitation is reported in a pop-up.
		Challenge("" + Convert.ToInt32(((Dictionary<string, object>)Json.Deserialize(answer))["id"]), "Carol", -1, "facebook");
		Wait<MenuChallengeSelect>().Submit();
		Play(1f);
		Result().Continue();
		Until(() => Popups().Count > 0, "the wall post");
		Assert.Equal(new[] { "Warning: Your invitation was sent." }, Popups());
		Yes();
		Loaded("MenuHome");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P6_WinLose()
	{
		AlicePosts(true);
		// bob answers the first and third questions right and loses; he gets the lose background,
		// a bubble of his own score as XP and one coin.
		MenuChallengeResult r = BobPlays(3f, true, false, true, false, false);
		ChallengeData d = Data();
		int score = d.GetTotalScore(2), credit = User.getCredit(), xp = Xp(d.SkillID);
		Assert.Equal(("" + d.GetTotalScore(1), "" + score), (r.P1Score.text, r.P2Score.text));
		r.Continue();
		MenuChallengeWinLose w = Wait<MenuChallengeWinLose>();
		Assert.Equal((true, false, "+" + score, "+1"), (w.LoseBackground.activeSelf, w.WinBackground.activeSelf, w.ExpBubbleLabel.text, w.CoinsBubbleLabel.text));
		Counted();
		Assert.Equal(("" + (credit + 1), credit + 1, xp + score), (w.CoinsValue.GetComponent<UILabel>().text, User.getCredit(), Xp(d.SkillID)));
		w.Continue();
		Loaded("MenuChallengeShowStreak");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P7_Streak_MatchGoesOnToTheNextChallenge()
	{
		AlicePosts(true);
		BobPlays(2f, false).Continue();
		Counted().Continue();
		MenuChallengeShowStreak s = Wait<MenuChallengeShowStreak>();
		// bob lost, so the streak reads 0-1 and his button starts a new challenge.
		Assert.Equal(("bob", "alice", "0", "1", "New challenge"), (s.MyName.text, s.RivalName.text, s.MineWon.text, s.RivalWon.text, s.continueButtonText.text));
		Host.RunFor(2.5f);
		Assert.Equal(0f, s.MineCircle.fillAmount);
		s.Continue();
		Wait<MenuChallengeSelect>();
		// The next challenge has bob as Player1 and no questions until the select screen is
		// submitted.
		Assert.Equal(("bob", "alice", 0), (Data().Player1.Name, Data().Player2.Name, Data().Questions.Count));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P8_Taunt()
	{
		AlicePosts(true);
		List<int> asked = Data().Questions.Select(q => q.Id).ToList();
		FromHome("bob");
		MenuChallengeTaunt t = Wait<MenuChallengeTaunt>();
		Assert.Equal(("Beat this!", "alice"), (t.tauntQuote.text, t.contactTab.NameLabel.text));
		t.Continue();
		Until(() => Round() != null, "the round");
		// bob plays alice's questions, with her five answers already stored.
		Assert.Equal(asked, Data().Questions.Select(q => q.Id));
		Assert.Equal(5, Data().Player1Answers.Count);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void P9_LastChallenge()
	{
		AlicePosts(true);
		BobPlays(2f, false).Continue();
		Counted().Continue();
		Wait<MenuChallengeShowStreak>().Continue();
		Wait<MenuChallengeSelect>().Submit();
		Play(1f);
		Result();
		FromHome("alice");
		// After bob's new challenge, alice continues from home to the last-challenge screen with
		// her earlier win stored.
		Assert.Equal(("MenuChallengeOnLastChallenge", 1, 0), (Application.loadedLevelName, PlayerPrefs.GetInt("MineWons"), PlayerPrefs.GetInt("RivalWons")));
		Wait<MenuChallengeOnLastChallenge>().Continue();
		MenuChallengeResult r = Result();
		Assert.Equal(("alice", "bob", "0"), (r.P1Name.text, r.P2Name.text, r.P2Score.text));
		r.Continue();
		Counted().Continue();
		MenuChallengeShowStreak s = Wait<MenuChallengeShowStreak>();
		// Continuing leads straight into bob's next challenge, with alice answering his five
		// answered questions.
		Assert.Equal(("1", "0", "Your turn"), (s.MineWon.text, s.RivalWon.text, s.continueButtonText.text));
		s.Continue();
		Until(() => Round() != null, "the next challenge");
		Assert.Equal(("bob", "alice", 5), (Data().Player1.Name, Data().Player2.Name, Data().Player1Answers.Count));
		Assert.Empty(Host.Exceptions);
	}

	// ---- the rules ----

	[Theory]
	[InlineData(2, 35)]
	public void Scores_FromTime(int skill, int lostPerSecond)
	{
		ChallengeData d = Prepare(skill, 0);
		Turn(3f);
		Turn(1f, false);
		ChallengeAnswer a = d.Player1Answers[0], b = d.Player1Answers[1];
		Assert.InRange(a.ElapsedTime, 3f, 3.2f);
		// Writing loses 35 points a second: 3.1 s gives (int)(1000 - 108.5) = 891.
		Assert.Equal((int)(1000 - a.ElapsedTime * lostPerSecond), a.Score);
		Assert.Equal(0, b.Score);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void SplitJoker_KeepsRightOptionAndRevealsLetters(int skill)
	{
		ChallengeData d = Prepare(skill, 0);
		WaitTimer();
		// With the fifth question's last option blanked, the split must still show two options.
		if (skill == 1) d.Questions[4].Options[3] = "";
		for (int q = 0; q < 5; q++) {
			WaitTimer();
			string want = d.Questions[q].Options[0];
			Joker(() => Round().SendMessage("JokerSplit"));
			MenuChallenge mc = Find<MenuChallenge>();
			if (mc != null) {
				List<string> shown = mc.optionLabels.Where(l => l.gameObject.activeInHierarchy).Select(l => l.text).ToList();
				Assert.Equal((2, d.Questions[q].Options.Count / 2), (shown.Count, mc.optionSplitPunches.Count(p => p.activeSelf)));
				Assert.Contains(want, shown);
				Tap(want, true);
			} else {
				MenuChallengeWriting w = Find<MenuChallengeWriting>();
				string slots = Slots(w);
				// A written answer gets half its letters revealed (3 of "library"'s 7), all in
				// place, and backspace does not remove them.
				Assert.Equal(want.Length / 2, slots.Count(c => c != '_'));
				Assert.All(Enumerable.Range(0, want.Length), i => Assert.True(slots[i] == '_' || slots[i] == want[i]));
				w.OnBackSpaceClicked();
				Assert.Equal(slots, Slots(w));
				for (int i = 0; i < want.Length; i++) if (slots[i] == '_') Letter(w, want[i]);
				w.OnSubmit();
			}
			Until(() => d.currentQuestion != q, "the next question");
		}
		Result();
		Assert.All(d.Player1Answers, a => Assert.True(a.SplitJokerUsed && a.Score > 0));
		SignIn("alice");
		// Five questions, five jokers: the starting five power-ups are spent down to 0.
		Assert.Equal(0, User.getPowerups());
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void Resume_RecordsTheQuestionAsWrong(int skill)
	{
		ChallengeData d = Prepare(skill, 0);
		WaitTimer();
		// Pausing and resuming during a question records it as wrong with an empty answer and
		// moves on; pausing right after a tap or on the result screen changes nothing.
		Host.SendApplicationPause(true);
		Host.SendApplicationPause(false);
		Until(() => d.currentQuestion == 1, "the next question");
		WaitTimer();
		Tap(d.Questions[1].Options[0], true);
		Host.SendApplicationPause(true);
		Host.SendApplicationPause(false);
		Until(() => d.currentQuestion == 2, "the question after");
		Play(1f);
		Host.SendApplicationPause(true);
		Host.SendApplicationPause(false);
		Result();
		Assert.Equal(d.Questions.Select(q => q.Id), d.Player1Answers.Select(a => a.QuestionID));
		Assert.Equal(new[] { 0, 1, 1, 1, 1 }, d.Player1Answers.Select(a => Math.Sign(a.Score)));
		Assert.Equal("", d.Player1Answers[0].givenAnswer);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(false, true, 1, 1, 0)]
	[InlineData(false, false, -1, 0, 1)]
	public void Outcome_CountsWinnerStreakXpAndCoinsOnce(bool aliceRight, bool bobRight, int won, int mine, int rival)
	{
		AlicePosts(aliceRight);
		BobPlays(1.5f, bobRight).Continue();
		ChallengeData d = Data();
		// A win is expected to add three coins and any other outcome one; XP grows by bob's total
		// score.
		int skill = d.SkillID, credit = User.getCredit() + (won == 1 ? 3 : 1), xp = Xp(skill) + d.GetTotalScore(2);
		MenuChallengeWinLose w = Counted();
		Assert.Equal((won, mine, rival), (PlayerPrefs.GetInt("ChallengeWon"), PlayerPrefs.GetInt("MineWons"), PlayerPrefs.GetInt("RivalWons")));
		// The first row is bob's win; in the second both miss every answer, which ChallengeWon
		// records as -1 and the badge shows as Draw.
		Assert.Equal((won == 1, won < 0 ? "Draw" : ""), (w.WinBackground.activeSelf, w.LoseBadge.transform.Find("Label").GetComponent<UILabel>().text));
		Host.RunFor(2f);
		Assert.Equal((credit, xp), (User.getCredit(), Xp(skill)));
		w.Continue();
		MenuChallengeShowStreak s = Wait<MenuChallengeShowStreak>();
		Assert.Equal(("" + mine, "" + rival), (s.MineWon.text, s.RivalWon.text));
		Assert.Empty(Host.Exceptions);
	}
}
