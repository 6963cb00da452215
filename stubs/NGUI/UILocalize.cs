// Stand-in for NGUI's UILocalize (NGUI not to be had here): puts the text of its key (or, with no key, of its
// object's name) on the UILabel beside it (as placeholder when that label is a UIInput's) or names the
// UISprite's sprite; on start, when enabled again, and on OnLocalize when the language changes.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	string mLanguage;
	bool mStarted = false;

	void OnEnable() { if (mStarted) OnLocalize(Localization.instance); }

	void Start() { mStarted = true; OnLocalize(Localization.instance); }

	public void OnLocalize(Localization loc) {
		if (loc == null || mLanguage == loc.currentLanguage) return;
		mLanguage = loc.currentLanguage;
		string val = loc.Get(string.IsNullOrEmpty(key) ? name : key);
		UILabel lbl = GetComponent<UILabel>();
		if (lbl != null) {
			UIInput input = NGUITools.FindInParents<UIInput>(gameObject);
			if (input != null && input.label == lbl) input.defaultText = val;
			else lbl.text = val;
			return;
		}
		UISprite sp = GetComponent<UISprite>();
		if (sp != null) { sp.spriteName = val; sp.MakePixelPerfect(); }
	}
}
