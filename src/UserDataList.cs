using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene component that holds a list of players; Utils.ClearCacheObjects destroys an object named
/// "userDataList".
/// </summary>
public class UserDataList : MonoBehaviour {
	
	public List<UserData> elements = new List<UserData>();
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
