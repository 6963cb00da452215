// Stand-in for NGUI's Localization (NGUI not to be had here): the current language's texts, read from the
// text asset named after the language (Resources/<Language>.txt, `key = value` a line). Made on first use as
// a kept object; starts with the language saved in PlayerPrefs ("Language"), English at first start.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;

	public string startingLanguage = "English";

	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance {
		get {
			if (mInst == null) {
				mInst = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInst == null) {
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInst = go.AddComponent<Localization>();
				}
			}
			return mInst;
		}
	}

	void Awake() {
		if (mInst == null) { mInst = this; DontDestroyOnLoad(gameObject); }
		else if (mInst != this) Destroy(gameObject);
	}

	void OnDestroy() { if (mInst == this) mInst = null; }

	void EnsureLoaded() {
		if (mLanguage == null) currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
	}

	/// <summary>The language in use; setting it loads that language's file, saves the choice and
	/// re-localizes every UILocalize. A language with no file leaves no texts (Get gives the keys).</summary>
	public string currentLanguage {
		get { EnsureLoaded(); return mLanguage; }
		set {
			if (mLanguage == value) return;
			TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load(value) as TextAsset;
			if (asset != null) { Load(value, asset.text); return; }
			mLanguage = value ?? "";
			mDictionary.Clear();
			PlayerPrefs.DeleteKey("Language");
		}
	}

	void Load(string language, string text) {
		mLanguage = language;
		startingLanguage = language;
		PlayerPrefs.SetString("Language", language);
		mDictionary = new Dictionary<string, string>();
		foreach (string raw in text.Split('\n')) {
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		foreach (Object o in Object.FindObjectsOfType(typeof(UILocalize))) {
			UILocalize loc = o as UILocalize;
			if (loc != null) loc.OnLocalize(this);
		}
	}

	/// <summary>The text for key in the current language, or the key itself where there is none.</summary>
	public string Get(string key) {
		EnsureLoaded();
		string val;
		return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
