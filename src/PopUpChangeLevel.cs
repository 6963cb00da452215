/*
 * Lets the player pick a level from UserData.LEVELS. The chosen level is applied locally and then
 * sent with Server.PutProfile. The server outcome arrives through events subscribed while the
 * popup is enabled. Success closes the popup and reports the level to the listener; failure shows
 * a warning whose confirmation restores the level saved in preRequestLevel before closing.
 */
using UnityEngine;

public class PopUpChangeLevel : MonoBehaviour {

	public GameObject[] LevelButtons;
	private Color currentLevelColor = new Color(133 / 256.0f, 204 / 256.0f, 33 / 256.0f);
	private Color currentLevelTextColor = Color.white;
	
	private GameObject listener;

	private int preRequestLevel = 0;
	
	// Use this for initialization
	void Start () {
		RefreshLevel();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Button i stands for UserData.LEVELS[i]. The matching button is recolored and its collider
	/// disabled so the current level cannot be picked again. If no entry matches, every button
	/// keeps its default look.
	/// </summary>
	private void RefreshLevel(){
		int currentLevel = User.getLevel();
		//loop through all buttons and set them
		for(int i = 0; i < LevelButtons.Length; i++) {
			UISprite background = LevelButtons[i].transform.Find("Background").GetComponent<UISprite>();
			UILabel label = LevelButtons[i].transform.Find("Label").GetComponent<UILabel>();
			if(UserData.LEVELS[i] == currentLevel) {
				//this is the current Level
				background.color = currentLevelColor;
				label.color = currentLevelTextColor;
				LevelButtons[i].collider.enabled = false;
				break;
			}
		}
	}

	public void setListener(GameObject listener) {
		this.listener = listener;
	}
	
	public void setLevel0(){
		// The old level is saved before the change so that a failed save can be undone in onYes.
		preRequestLevel = User.getLevel();
		User.setLevel(UserData.LEVELS[0]);
		Server.PutProfile();
	}

	public void setLevel1(){
		preRequestLevel = User.getLevel();
		User.setLevel(UserData.LEVELS[1]);
		Server.PutProfile();
	}

	public void setLevel2(){
		preRequestLevel = User.getLevel();
		User.setLevel(UserData.LEVELS[2]);
		Server.PutProfile();
	}

	public void setLevel3(){
		preRequestLevel = User.getLevel();
		User.setLevel(UserData.LEVELS[3]);
		Server.PutProfile();
	}

	/// <summary>
	/// Subscribing only while enabled keeps a destroyed popup off the server events.
	/// </summary>
	private void OnEnable() {
		Server.putProfileSuccessEvent += putProfileSuccess;
		Server.putProfileFailedEvent  += putProfileFailed;
	}
	
	private void OnDisable() {
		Server.putProfileSuccessEvent -= putProfileSuccess;
		Server.putProfileFailedEvent  -= putProfileFailed;
	}

	private void putProfileSuccess (string result)
	{
		levelChanged();
	}

	private void putProfileFailed(string errors)
	{
		Utils.showPopUp(gameObject, "Panel", "putFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
	}

	public void onYes(string token){
		// Only the token of the warning opened in putProfileFailed triggers the rollback.
		if (token.Equals("putFailed") ){
			User.setLevel(preRequestLevel);
			levelChanged();
		}
	}

	/// <summary>
	/// Every exit path goes through here, so the listener gets onLevelChanged with the current
	/// level even when nothing changed.
	/// </summary>
	private void levelChanged(){
		if (listener != null ){
			listener.SendMessage("onLevelChanged", User.getLevel(), SendMessageOptions.DontRequireReceiver);
		}
		DestroyImmediate(gameObject);
	}

	public void OnClose(){
		levelChanged();
	}
}
