using UnityEngine;

public class TutorialScreen : MonoBehaviour {

	GameObject challengeObject;
	string token;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Init(GameObject ChallengeObject, string Token) {
		this.challengeObject = ChallengeObject;
		token = Token;
	}
	
	/// <summary>
	/// Reports the token passed to Init so the receiver knows which tutorial was closed.
	/// </summary>
	public void DismissMe() {
		if(challengeObject != null)
		{
			challengeObject.SendMessage("TutorialSeen", token, SendMessageOptions.DontRequireReceiver);
		}
		DestroyImmediate(gameObject);
	}
}
