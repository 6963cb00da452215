using UnityEngine;

public class TutorialJokers : MonoBehaviour {

	public GameObject ChallengeObject;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Stores that the jokers tutorial was seen, then tells the challenge object, if any, before
	/// removing the overlay.
	/// </summary>
	public void DismissMe() {
		PlayerPrefs.SetInt("TutorialJokers", 1);
		if(ChallengeObject != null)
		{
			ChallengeObject.SendMessage("TutorialJokersShown", SendMessageOptions.DontRequireReceiver);
		}
		DestroyImmediate(gameObject);
	}
	
}
