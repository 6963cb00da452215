using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: Unity's part for the first screen, in a console. Builds MenuLogin and the prefabs its
/// popups load, runs the player loop, takes typed lines as the player's taps (`object method [argument]`)
/// and typing (`object = text`), and prints what the screen shows after each. No other screen is built.
/// </summary>
public static class Program
{
	static string level = "";

	public static void Main()
	{
		Console.WriteLine("Game server: " + Server.BaseURL);
		RegisterPrefabs();
		Host.RegisterScene("MenuLogin", BuildMenuLogin);
		Host.LoadScene("MenuLogin");
		Settle();
		Console.WriteLine("Type `object method [argument]` to tap, `object = text` to type, `help`, `quit`.");
		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			if (line == "help") { Help(); continue; }
			Do(line);
			Settle();
		}
	}

	// *** The first screen and the prefabs it loads, as the editor would have saved them ***

	static void BuildMenuLogin()
	{
		GameObject panel = new GameObject("Panel");
		panel.AddComponent<UIPanel>();
		GameObject menu = Child("MenuLogin", panel);
		menu.AddComponent<MenuLogin>().AccountFlipper = Child("AccountFlipper", menu).AddComponent<FlipOnY>();
	}

	static void RegisterPrefabs()
	{
		Host.RegisterPrefab("LoadingSpinner", () => {
			GameObject go = new GameObject("LoadingSpinner");
			go.AddComponent<LoadingSpinner>().spinner = Child("Spinner", go).AddComponent<UISprite>().transform;
			return go;
		});
		Host.RegisterPrefab("PopUpYesNo", () => {
			GameObject go = new GameObject("PopUpYesNo");
			PopUpYesNo p = go.AddComponent<PopUpYesNo>();
			p.iconSprite = Child("iconSprite", go).AddComponent<UISprite>();
			p.titleLabel = Child("titleLabel", go).AddComponent<UILabel>();
			p.messageLabel = Child("messageLabel", go).AddComponent<UILabel>();
			p.buttonNoGroup = Child("buttonNoGroup", go);
			return go;
		});
		Host.RegisterPrefab("PopUpLogin", () => {
			GameObject go = new GameObject("PopUpLogin");
			PopUpLogin p = go.AddComponent<PopUpLogin>();
			GameObject anchor = Anchor(go);
			p.nameInput = Input("nameInput", anchor, "E-mail", false);
			p.passInput = Input("passInput", anchor, "Password", true);
			return go;
		});
		Host.RegisterPrefab("PopUpRegister", () => {
			GameObject go = new GameObject("PopUpRegister");
			PopUpRegister p = go.AddComponent<PopUpRegister>();
			GameObject anchor = Anchor(go);
			p.nameInput = Input("nameInput", anchor, "Name", false);
			p.passInput = Input("passInput", anchor, "Password", true);
			p.emailInput = Input("emailInput", anchor, "E-mail", false);
			p.cueLabel = Child("cueLabel", anchor).AddComponent<UILabel>();
			p.cueLabel.gameObject.AddComponent<UILocalize>().key = "MenuLoginCreateAccountNameRule";
			return go;
		});
		Host.RegisterPrefab("PopUp100coins", () => {
			GameObject go = new GameObject("PopUp100coins");
			go.AddComponent<PopUp100coins>();
			return go;
		});
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Anchor(GameObject popUp)
	{
		GameObject anchor = Child("Anchor", popUp);
		anchor.AddComponent<UIAnchor>();
		return anchor;
	}

	/// <summary>A text field: its "Label" shows the placeholder until typed into; "Background" is its box.</summary>
	static UIInput Input(string name, GameObject parent, string placeholder, bool password)
	{
		GameObject go = Child(name, parent);
		Child("Label", go).AddComponent<UILabel>().text = placeholder;
		Child("Background", go).AddComponent<UISprite>();
		UIInput input = go.AddComponent<UIInput>();
		input.isPassword = password;
		return input;
	}

	// *** Taps and typing ***

	static void Do(string line)
	{
		int eq = line.IndexOf(" = ");
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		GameObject go = GameObject.Find(eq > 0 ? line.Substring(0, eq).Trim() : words[0]);
		if (go == null) { Console.WriteLine("  (no such object on screen; try help)"); return; }
		if (eq > 0) {
			UIInput input = go.GetComponent<UIInput>();
			if (input == null) Console.WriteLine("  (" + go.name + " is not a text field)");
			else input.text = line.Substring(eq + 3);
		} else if (words.Length < 2) Console.WriteLine("  (say which message to send: object method [argument])");
		else if (words.Length == 2) go.SendMessage(words[1]);
		else go.SendMessage(words[1], words[2]);
	}

	/// <summary>Frames until no spinner shows and nothing on screen has changed for half a second (at most 5 s).</summary>
	static void Settle()
	{
		string last = null;
		Stopwatch still = Stopwatch.StartNew();
		Host.RunUntil(() => {
			string now = Shown();
			if (now != last) { last = now; still.Restart(); }
			return UnityEngine.Object.FindObjectOfType<LoadingSpinner>() == null && still.ElapsedMilliseconds >= 500;
		}, 5f);
		Console.Write(last != "" || Application.loadedLevelName != level ? last : "  (no popup open)\n");
		if (UnityEngine.Object.FindObjectOfType<LoadingSpinner>() != null) Console.WriteLine("  (still loading)");
		if (Application.loadedLevelName != level) {
			level = Application.loadedLevelName;
			Console.WriteLine(level == "MenuLogin" ? "Screen: MenuLogin" : "Level loaded: " + level + " (not built here), signed in as " + User.getName());
		}
	}

	/// <summary>What the screen shows: the open popups, their titles and messages, the rule a form shows.</summary>
	static string Shown()
	{
		string s = "";
		foreach (MonoBehaviour p in Popups()) {
			Transform anchor = p.transform.Find("Anchor");
			s += "  Popup " + p.name + (anchor != null && anchor.localPosition.x != 0 ? " (hidden)" : "");
			if (p is PopUpYesNo) s += ": " + ((PopUpYesNo)p).titleLabel.text + ": " + ((PopUpYesNo)p).messageLabel.text;
			if (p is PopUpRegister) s += ", rule" + (((PopUpRegister)p).cueLabel.color == Color.red ? " (red)" : "") + ": " + ((PopUpRegister)p).cueLabel.text;
			s += "\n";
		}
		return s;
	}

	static IEnumerable<MonoBehaviour> Popups()
	{
		return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.name.StartsWith("PopUp") && b.GetType().Name.StartsWith("PopUp"));
	}

	/// <summary>The objects on screen with the messages their scripts take (public ones, and the buttons' "yes"/"no"), and the text fields.</summary>
	static void Help()
	{
		string[] engine = { "Awake", "Start", "Update", "LateUpdate", "OnEnable", "OnDisable", "OnDestroy" };
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) {
			if (b is UIInput) { Console.WriteLine("  " + PathOf(b.transform) + " = text"); continue; }
			if (b.GetType().Assembly.GetName().Name != "Game" || b is FlipOnY) continue;
			var names = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(m => m.ReturnType == typeof(void) && !m.IsSpecialName && !engine.Contains(m.Name) && m.GetParameters().Length < 2 && (m.IsPublic || m.Name == m.Name.ToLower()))
				.Select(m => m.Name + (m.GetParameters().Length > 0 ? " [" + m.GetParameters()[0].Name + "]" : ""));
			Console.WriteLine("  " + PathOf(b.transform) + ": " + string.Join(", ", names));
		}
	}

	static string PathOf(Transform t)
	{
		return t.parent == null || t.parent.name == "Panel" ? t.name : PathOf(t.parent) + "/" + t.name;
	}
}
