/*
 * Shows one trophy row. Init sets the texts and, for an achieved trophy, a green background with
 * white text. Otherwise Update tints the background by the row's index among its siblings, once a
 * parent exists. Start moves TextsRoot so the centre of its texts lands where its origin was.
 */
using UnityEngine;

public class TrophyEntry : MonoBehaviour {

	public UISprite Icon;
	public UILabel  Name;
	public UILabel  Description;
	public UISprite Background;
	public Transform TextsRoot;
	/// <summary>
	/// Set once a colour has been applied, either by Init or by the index tint, so ColorizeMe stops
	/// recolouring.
	/// </summary>
	bool colorized;
	
	Color achievedBGColor = new Color(0x85 / 255.0f, 0xCC / 255.0f, 0x21 / 255.0f, 1.0f);
	
	// Use this for initialization
	void Start () {
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(TextsRoot);
		Vector3 localPos = TextsRoot.localPosition;
		localPos.y -= b.center.y;
		TextsRoot.localPosition = localPos;
	}
	
	// leave this here (we are in child).
	public void Init(string name, string description, bool achieved) {
		if(achieved) {
			Background.color = achievedBGColor;
			Name.color = Color.white;
			Icon.spriteName = "user_profile_trophies_icon";
			Icon.MakePixelPerfect();
			Description.color = new Color(1, 1, 1, 0.75f);
			colorized = true;
		}
		Name.text = name;
		Description.text = description;
	}
	
	// Update is called once per frame
	void Update () {
		ColorizeMe();
	}

	void ColorizeMe() {
	
		if(!colorized && transform.parent != null) {
			// Looks up this row's own sibling index: the third child gets
			// Utils.GetColorForIndex(2).
			for(int idx = 0; idx < transform.parent.GetChildCount(); idx++)
				if(transform.parent.GetChild(idx) == transform) {
					Background.color = Utils.GetColorForIndex(idx);
					colorized = true;
					break;
				}
		}
	}
}
