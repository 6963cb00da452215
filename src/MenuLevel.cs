/*
 * Lets the user pick a level. Each button stores a level from UserData.LEVELS and saves the
 * profile, then loads nextScene on success, or shows a popup, resets the level to -1 and loads the
 * login scene on failure.
 */
using UnityEngine;
using MiniJSON;

public class MenuLevel : MonoBehaviour {
	
	private string nextScene="MenuHome";
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	void OnEnable() {
		Server.putProfileSuccessEvent += onPutSuccess;
		Server.putProfileFailedEvent += onPutFailed;
	}
	
	
	void OnDisable () {
		Server.putProfileSuccessEvent -= onPutSuccess;
		Server.putProfileFailedEvent -= onPutFailed;
	}
	
	public void Level0() {
		sendLevel(UserData.LEVELS[0]);
	}
	
	public void Level1() {
		
		sendLevel(UserData.LEVELS[1]);
	}
	
	public void Level2() {
		
		sendLevel(UserData.LEVELS[2]);
	}
	
	public void Level3() {
		
		sendLevel(UserData.LEVELS[3]);
	}
	
	/// <summary>
	/// The test path skips the profile save and loads the level test scene directly.
	/// </summary>
	public void LevelTest () {
		nextScene="MenuLevelTest";
		
		Application.LoadLevel(nextScene);
	}
	
	private void sendLevel(int lvl) {
		
		Utils.setLoading(true);
		
		User.setLevel(lvl);
		Server.PutProfile();
		
	}	
	
	public void onPutSuccess(string result){
		
		Application.LoadLevel(nextScene);
		
	}
	
	public void onPutFailed(string errors){
		
		Utils.setLoading(false);
		Utils.showPopUp(this.gameObject, "Panel", "putFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning") , errors, false);
		
		User.setLevel(-1);
		Application.LoadLevel("MenuLogin");
		
	}
}
