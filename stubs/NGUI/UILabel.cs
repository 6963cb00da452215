// Stand-in for NGUI's UILabel (NGUI not to be had here): a text widget. relativeSize is estimated from the
// text (half a font unit per character, one per line) since no font is rendered.
using UnityEngine;

public class UILabel : UIWidget
{
	protected string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public override Vector2 relativeSize {
		get {
			if (string.IsNullOrEmpty(mText)) return Vector2.one;
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string l in lines) if (l.Length > longest) longest = l.Length;
			return new Vector2(Mathf.Max(1f, longest * 0.5f), Mathf.Max(1f, lines.Length));
		}
	}
}
