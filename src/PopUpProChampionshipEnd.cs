/*
 * Shows a championship offer. Init loads the banner from a URL and fills the description and price
 * labels. ShowWeb opens the stored web address with Application.OpenURL when one was given.
 */
using UnityEngine;

public class PopUpProChampionshipEnd : MonoBehaviour {
	public WebImageDisplay	bannerImage;
	public UILabel			descriptionLabel;
	public UILabel			priceLabel;
	
	private string webURL = string.Empty;
	
	public void Init(string description, string price, string bannerURL, string webURL) {
		bannerImage.imageUrl = bannerURL;
		bannerImage.Refresh();
		descriptionLabel.text	= description;
		priceLabel.text			= price;
		this.webURL = webURL;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void ShowWeb(){
		// webURL stays empty until Init sets it, so before Init nothing opens.
		if (webURL != string.Empty) {
			Application.OpenURL(webURL);
		}
	}
	
	public void Close(){
		DestroyImmediate(gameObject);
	}
}
