using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using GameServer;
using MiniJSON;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
	static MenuLogin LoginScreen()
	{
		Scene.Prefab<PopUpLogin>("PopUpLogin", p => Scene.Child("Anchor", p.gameObject).AddComponent<UIAnchor>());
		Scene.Prefab<PopUpRegister>("PopUpRegister", p => {
			Scene.Child("Anchor", p.gameObject).AddComponent<UIAnchor>();
			foreach (UIInput i in new[] { p.nameInput, p.passInput, p.emailInput }) Scene.Add<UISprite>("Background", i);
		});
		Scene.Prefab<PopUp100coins>("PopUp100coins");
		MenuLogin login = Screen<MenuLogin>();
		Host.RunFrame();
		return login;
	}

	static T Find<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<T>();
	}

	static PopUpRegister Register(string name, string pass, string email)
	{
		PopUpRegister p = Find<PopUpRegister>("PopUpRegister");
		p.nameInput.text = name;
		p.passInput.text = pass;
		p.emailInput.text = email;
		p.OnSubmit();
		return p;
	}

	static string L(string key) { return Localization.instance.Get(key); }

	static UISprite Bg(UIInput input) { return input.transform.Find("Background").GetComponent<UISprite>(); }

	static float AnchorX(Component popUp) { return popUp.transform.Find("Anchor").localPosition.x; }

	[Fact]
	public void A1_CreateAccount()
	{
		LoginScreen().CreateAccount();
		Host.RunFrame();
		Register("bobby", "pw", "bobby@mail.com");
		Until(() => Popups().Count > 0, "register answer");
		Assert.Equal(new[] { "Done: " + L("PopUpRegistrationOK") }, Popups());
		Assert.Null(GameObject.Find("PopUpRegister"));
		Yes();
		Until(() => Application.loadedLevelName != "", "next scene");
		Assert.Equal("MenuAvatar", Application.loadedLevelName);
		Assert.Equal("MenuLevel", PlayerPrefs.GetString("AvatarNextScene"));
		Assert.Equal("bobby", User.getName());
		Assert.False(User.isNew());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void A1_RegisterFormRules()
	{
		LoginScreen().CreateAccount();
		Host.RunFrame();
		PopUpRegister p = Register("bob", "pw", "bob@mail.com");
		Assert.Equal(Color.red, Bg(p.nameInput).color);
		Assert.Equal(L("MenuLoginCreateAccountNameRule"), p.cueLabel.text);
		Register("bobby", "", "bobby@mail.com");
		Assert.Equal(Color.red, Bg(p.passInput).color);
		Assert.Equal(L("MenuLoginCreateAccountPasswordRule"), p.cueLabel.text);
		Register("", "pw", "bobby@mail.com");
		Assert.Equal(L("MenuLoginCreateAccountNameRule"), p.cueLabel.text);
		Register("bobby", "pw", "bobby@mail");
		Assert.Equal(Color.red, Bg(p.emailInput).color);
		Assert.Equal(L("MenuLoginCreateAccountEmailRule"), p.cueLabel.text);
		Assert.Equal(Color.red, p.cueLabel.color);
		Host.RunFor(0.5f);
		Assert.Empty(Popups());
		Assert.Equal("", User.getName());
	}

	[Fact]
	public void A1_NameAlreadyTaken()
	{
		SignIn("alice");
		User.clear();
		LoginScreen().CreateAccount();
		Host.RunFrame();
		PopUpRegister p = Register("Alice", "pw", "other@mail.com");
		Until(() => Popups().Count > 0, "register answer");
		Assert.Equal(new[] { "Warning: The name Alice is already taken" }, Popups());
		Assert.Equal("", User.getName());
		Assert.Equal(30000, AnchorX(p));
		Yes();
		Assert.Equal(0, AnchorX(p));
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void A2_SignIn()
	{
		SignIn("alice", "s");
		User.clear();
		LoginScreen().LoginAccount();
		Host.RunFrame();
		PopUpLogin popUp = Find<PopUpLogin>("PopUpLogin");
		popUp.nameInput.text = "alice@mail.com";
		popUp.passInput.text = "s";
		popUp.OnSubmit();
		Until(() => Application.loadedLevelName != "", "next scene");
		Assert.Equal("MenuAvatar", Application.loadedLevelName);
		Assert.Equal("alice", User.getName());
	}

	[Fact]
	public void A2_WrongPassword()
	{
		SignIn("alice");
		User.clear();
		LoginScreen().LoginAccount();
		Host.RunFrame();
		PopUpLogin popUp = Find<PopUpLogin>("PopUpLogin");
		popUp.nameInput.text = "alice";
		popUp.passInput.text = "wrong";
		popUp.OnSubmit();
		Until(() => Popups().Count > 0, "login answer");
		Assert.Equal(new[] { "Warning: Wrong email or password" }, Popups());
		Assert.Equal("", User.getName());
		Assert.Equal("", User.getAuthenticationToken());
		Assert.Equal(30000, AnchorX(popUp));
		Yes();
		Assert.Equal(0, AnchorX(popUp));
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void A3_ForgottenPassword()
	{
		SignIn("alice");
		User.clear();
		LoginScreen().LoginAccount();
		Host.RunFrame();
		PopUpLogin popUp = Find<PopUpLogin>("PopUpLogin");
		popUp.nameInput.text = "nobody@mail.com";
		popUp.OnForgotPassword();
		Until(() => Popups().Count > 0, "reset answer");
		Assert.Equal(new[] { "Warning: There is no player with the email nobody@mail.com" }, Popups());
		Yes();
		popUp.nameInput.text = " Alice@Mail.com ";
		popUp.OnForgotPassword();
		Until(() => Popups().Count > 0, "reset answer");
		Assert.Equal(new[] { "Warning: " + L("PopUpLoginForgotPassSuccess") }, Popups());
		Assert.NotNull(GameObject.Find("PopUpLogin"));
		Yes();
		Assert.Null(GameObject.Find("PopUpLogin"));
		Assert.Null(GameObject.Find("LoadingSpinner(Clone)"));
	}

	[Fact]
	public void A4_FacebookSignIn()
	{
		LoginScreen().LoginFacebook();
		Until(() => GameObject.Find("PopUp100coins") != null, "reward popup");
		Assert.Equal("", Application.loadedLevelName);
		Assert.Equal("Facebook Player", User.getName());
		Assert.Equal("fbtoken:100001:Facebook Player", User.getFbAccessToken());
		Assert.True(User.getCredit() >= 100);
		Find<PopUp100coins>("PopUp100coins").SendMessage("yes");
		Until(() => Application.loadedLevelName != "", "next scene");
		Assert.Equal("MenuAvatar", Application.loadedLevelName);
		Assert.Null(GameObject.Find("PopUp100coins"));
	}

	[Fact]
	public void A4_RewardPopupOnlyOnFirstFacebookSignIn()
	{
		LoginScreen().LoginFacebook();
		Until(() => GameObject.Find("PopUp100coins") != null, "reward popup");
		int credit = User.getCredit();
		Host.LoadScene("Splash");
		User.clear();
		FacebookCombo.logout();
		LoginScreen().LoginFacebook();
		Until(() => Application.loadedLevelName == "MenuAvatar", "next scene");
		Assert.Equal(credit, User.getCredit());
		Assert.Empty(Object.FindObjectsOfType<PopUp100coins>());
	}

	[Theory]
	[InlineData(false, "PopUpSessionFailed")]
	[InlineData(true, "PopUpFacebookSessionFailed")]
	public void A5_SessionRefusedWarnsOnce(bool facebook, string warning)
	{
		SignIn("alice");
		if (facebook) User.setFbAccessToken("fbtoken:100001:alice");
		User.setAuthenticationToken("expired");
		Host.RegisterScene("MenuLogin", () => Screen<MenuLogin>());
		Screen<MenuLevel>().Level1();
		Until(() => Application.loadedLevelName == "MenuLogin", "back to login");
		Host.RunFrame();
		Assert.Equal(new[] { "Warning: " + L(warning) }, Popups());
		Assert.Equal("", User.getName());
		Host.LoadScene("MenuLogin");
		Host.RunFrame();
		Assert.Empty(Popups());
	}

	static UISprite Sprite(string name, GameObject parent) { return Scene.Child(name, parent).AddComponent<UISprite>(); }

	static MenuAvatar AvatarScreen(out GameObject mark, out GameObject color)
	{
		GameObject m3 = null, c5 = null;
		MenuAvatar menu = Screen<MenuAvatar>(m => {
			foreach (string layer in new[] { "1_shadow_back", "2_shadow_floor", "3_base", "4_detail", "6_mark" }) Sprite(layer, m.avatar.gameObject);
			m3 = Scene.Child("mark3", m.marksGroup.gameObject);
			Sprite("icon", m3).spriteName = "avatar_icon_3";
			c5 = Scene.Child("color5", m.colorsGroup.gameObject);
			Sprite("icon", c5);
			c5.AddComponent<MenuAvatarColorButton>().colorSetIndex = 5;
		});
		mark = m3;
		color = c5;
		Host.RunFrame();
		return menu;
	}

	[Fact]
	public void A6_Avatar()
	{
		SignIn("alice");
		PlayerPrefs.SetString("AvatarNextScene", "MenuUserProfile");
		GameObject mark, color;
		MenuAvatar menu = AvatarScreen(out mark, out color);
		menu.changeMark(mark);
		menu.changeColor(color);
		Host.RunFrame();
		Assert.Equal("avatar_layer_4_3", menu.avatar.transform.Find("6_mark").GetComponent<UISprite>().spriteName);
		Assert.Equal(Utils.getAvatarColorSet(5).primaryColor, menu.avatar.transform.Find("3_base").GetComponent<UISprite>().color);
		menu.onSubmit();
		Until(() => Application.loadedLevelName != "", "next scene");
		Assert.Equal("MenuUserProfile", Application.loadedLevelName);
		SignIn("alice");
		Assert.Equal(3, User.getAvatarMark());
		Assert.Equal(5, User.getAvatarColorSet());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void A6_FirstAvatarSavedWithLevelThenSignInGoesHome()
	{
		SignIn("alice");
		PlayerPrefs.SetString("AvatarNextScene", "MenuLevel");
		GameObject mark, color;
		MenuLevel level = null;
		Host.RegisterScene("MenuLevel", () => level = Screen<MenuLevel>());
		AvatarScreen(out mark, out color).onSubmit();
		Until(() => level != null, "level scene");
		level.Level1();
		Until(() => Application.loadedLevelName == "MenuHome", "home");
		User.clear();
		Application.LoadLevel("Splash");
		Host.RunFrame();
		LoginScreen().LoginAccount();
		Host.RunFrame();
		PopUpLogin popUp = Find<PopUpLogin>("PopUpLogin");
		popUp.nameInput.text = "alice";
		popUp.passInput.text = "secret";
		popUp.OnSubmit();
		Until(() => Application.loadedLevelName == "MenuHome", "home");
		Assert.True(User.getAvatarColorSet() >= 0 && User.getAvatarMark() >= 0);
		Assert.Equal(UserData.LEVELS[1], User.getLevel());
	}

	[Fact]
	public void A7_Level()
	{
		SignIn("alice");
		Screen<MenuLevel>().Level2();
		Until(() => Application.loadedLevelName != "", "next scene");
		Assert.Equal("MenuHome", Application.loadedLevelName);
		SignIn("alice");
		Assert.Equal(UserData.LEVELS[2], User.getLevel());
	}

	static string TakeLevelTest(params int[] right)
	{
		SignIn("alice");
		Dictionary<string, IDictionary> questions = new Dictionary<string, IDictionary>();
		System.Action<string> got = r => { foreach (IDictionary q in (IList)Json.Deserialize(r)) questions[(string)q["question"]] = q; };
		Server.getLevelTestQuestionsSuccessEvent += got;
		MenuLevelTestResult result = null;
		Host.RegisterScene("MenuLevelTestResult", () => result = Screen<MenuLevelTestResult>());
		Transform options = null;
		MenuLevelTest test = Screen<MenuLevelTest>(t => {
			t.circles = Enumerable.Range(0, 15).Select(i => Sprite("circle" + i, t.gameObject)).ToArray();
			t.optionLabels = Enumerable.Range(0, 4).Select(i => Scene.Child("label" + i, t.optionsRoot).AddComponent<UILabel>()).ToArray();
			options = Scene.Child("OptionsBackgrounds", t.optionsRoot).transform;
			for (int i = 0; i < 4; i++) {
				UISprite opt = Sprite("opt" + i, options.gameObject);
				opt.gameObject.AddComponent<UIButtonColor>();
				opt.gameObject.AddComponent<BoxCollider>();
			}
		});
		int[] count = new int[3];
		for (int n = 0; n < 15; n++) {
			Until(() => questions.ContainsKey(test.TextQuestion.text), "question " + n);
			IDictionary q = questions[test.TextQuestion.text];
			int level = System.Convert.ToInt32(q["level"]);
			string answer = (string)((IList)q["options"])[0];
			bool good = count[level]++ < right[level];
			int pick = System.Array.FindIndex(test.optionLabels, l => (l.text == answer) == good && l.text != "");
			test.SendMessage("OnOptionClicked", options.GetChild(pick).gameObject);
			Host.RunFor(1.1f);
		}
		Server.getLevelTestQuestionsSuccessEvent -= got;
		Until(() => result != null, "result scene");
		Host.RunFrame();
		Assert.Equal(new[] { 7, 5, 3 }, count);
		Assert.Empty(Host.Exceptions);
		result.GoHome();
		Until(() => Application.loadedLevelName == "MenuHome", "home");
		return result.levelLabel.text;
	}

	[Fact]
	public void A8_LevelTest()
	{
		Assert.Equal(L("MenuLevel" + UserData.LEVELS[3]), TakeLevelTest(7, 5, 3));
		SignIn("alice");
		Assert.Equal(UserData.LEVELS[3], User.getLevel());
	}

	[Fact]
	public void A8_NoQuestionsSavesNoLevel()
	{
		SignIn("alice");
		((Catalogue)typeof(Store).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server.Store)).LevelTest = JsonDocument.Parse("[]").RootElement;
		Screen<MenuLevelTest>();
		Until(() => Popups().Count > 0, "warning");
		Host.RunFor(0.5f);
		Assert.Equal(new[] { "Warning: " + L("ChallengeQuestionsNotFound") }, Popups());
		Assert.Equal(-1, User.getLevel());
		Yes();
		Until(() => Application.loadedLevelName == "MenuLogin", "login");
	}

	[Theory]
	[InlineData(3, 5, 0)]
	[InlineData(4, 5, 1)]
	[InlineData(6, 4, 2)]
	public void A8_LevelTestThresholds(int level0Right, int level1Right, int levelIndex)
	{
		TakeLevelTest(level0Right, level1Right, 3);
		Assert.Equal(UserData.LEVELS[levelIndex], User.getLevel());
	}
}
