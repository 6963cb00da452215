using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test: a clean engine, a fresh game server stand-in on a free loopback port that Server talks
/// to, and the prefabs every screen reaches (the spinner and the yes/no popup).
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly GameServerApp server;

	protected GameTest()
	{
		Host.Reset();
		FacebookCombo.logout();
		FacebookCombo.StandInUid = "100001";
		FacebookCombo.StandInName = "Facebook Player";
		IAP.StandInPays = false;
		TwitterCombo.StandInLoggedIn = false;
		Utils.ClearTournamentUsersCache();
		Utils.setLoading(false);
		User.ClearOwnedThemes();
		IAP.StandInProducts.Clear();
		server = GameServerApp.Start();
		Server.BaseURL = server.Url;
		Scene.Prefab<LoadingSpinner>("LoadingSpinner");
		Scene.Prefab<PopUpYesNo>("PopUpYesNo");
	}

	public void Dispose()
	{
		Host.Reset();
		server.Dispose();
	}

	/// <summary>Runs frames until the condition holds; fails the test when it never does.</summary>
	protected static void Until(Func<bool> condition, string what = "condition")
	{
		Assert.True(Host.RunUntil(condition), "timed out waiting for " + what);
	}

	/// <summary>A screen: the "Panel" the popups open under, holding the screen's script.</summary>
	protected static T Screen<T>(Action<T> build = null) where T : Component
	{
		T script = null;
		Host.Build(() => {
			GameObject panel = Scene.Child("Panel", null);
			panel.AddComponent<UIPanel>();
			script = Scene.Add<T>(typeof(T).Name, panel.transform);
			if (build != null) build(script);
		});
		return script;
	}

	/// <summary>The open yes/no popups' titles and messages, as "title: message".</summary>
	protected static List<string> Popups()
	{
		return UnityEngine.Object.FindObjectsOfType<PopUpYesNo>().Select(p => p.titleLabel.text + ": " + p.messageLabel.text).ToList();
	}

	/// <summary>Taps yes on the open popup.</summary>
	protected static void Yes()
	{
		PopUpYesNo popUp = UnityEngine.Object.FindObjectOfType<PopUpYesNo>();
		Assert.NotNull(popUp);
		popUp.SendMessage("yes");
		Host.RunFrame();
	}

	/// <summary>Registers (unless taken) and signs in a player through Server and User, as the login screens do.</summary>
	protected static void SignIn(string name, string password = "secret")
	{
		string error = null, answer = null;
		User.clear();
		User.setName(name);
		User.setEmail(name + "@mail.com");
		User.setPassword(password);
		Action<string> ok = r => answer = r, failed = e => error = e;
		Server.registerSuccessEvent += ok; Server.registerFailedEvent += failed;
		Server.Register();
		Until(() => answer != null || error != null, "register");
		Server.registerSuccessEvent -= ok; Server.registerFailedEvent -= failed;
		LogIn(name + "@mail.com", password);
	}

	/// <summary>Signs in an existing player through Server and User, as the login popup does.</summary>
	protected static void LogIn(string email, string password = "secret")
	{
		string answer = null;
		Action<string> ok = r => answer = r;
		User.clear();
		User.setEmail(email);
		User.setPassword(password);
		Server.loginSuccessEvent += ok;
		Server.Login();
		Until(() => answer != null, "login");
		Server.loginSuccessEvent -= ok;
		User.update(answer);
	}
}
