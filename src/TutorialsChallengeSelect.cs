using UnityEngine;

public class TutorialsChallengeSelect : MonoBehaviour {


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()  {
	
	}
	
	/// <summary>
	/// Sets the flag that marks this tutorial as seen, then removes the overlay.
	/// </summary>
	public void DismissMe() {
		PlayerPrefs.SetInt("TutorialChallengeSelect", 1);
		DestroyImmediate(gameObject);
	}
}
