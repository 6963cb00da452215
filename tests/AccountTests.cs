using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
	[Fact]
	public void A2_SignIn()
	{
		SignIn("alice");
		User.clear();
		Scene.Prefab<PopUpLogin>("PopUpLogin", p => Scene.Child("Anchor", p.gameObject).AddComponent<UIAnchor>());
		MenuLogin login = Screen<MenuLogin>();
		Host.RunFrame();
		login.LoginAccount();
		Host.RunFrame();
		PopUpLogin popUp = GameObject.Find("PopUpLogin").GetComponent<PopUpLogin>();
		popUp.nameInput.text = "alice@mail.com";
		popUp.passInput.text = "secret";
		popUp.OnSubmit();
		Until(() => Application.loadedLevelName != "", "next scene");
		Assert.Equal("MenuAvatar", Application.loadedLevelName);
		Assert.Equal("alice", User.getName());
	}
}
