/*
 * Shows a title and description in two labels and, on click, opens the URL given to Init unless it
 * is empty.
 */
using UnityEngine;

public class UserProfileReportEntry : MonoBehaviour {

	public UILabel Title;
	public UILabel Description;

	private string url = string.Empty;

	public void Init(string title, string description, string url){
		Title.text = title;
		Description.text = description;
		this.url = url;
	}

	public void OnClick(){
		if(url != string.Empty){
			Application.OpenURL(url);
		}
	}
}
