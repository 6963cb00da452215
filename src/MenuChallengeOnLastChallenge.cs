/*
 * Continue turns on the loading indicator and loads the result scene after 0.1 s. blockInput makes
 * repeated presses start that load only once.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class MenuChallengeOnLastChallenge : UnityEngine.MonoBehaviour
{
	private bool blockInput = false;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void Continue()
	{
		if(!blockInput)
		{
			blockInput = true;
			Utils.setLoading(true);
			StartCoroutine("LoadDelayed", "MenuChallengeResult");
	    }
	}
	
	IEnumerator LoadDelayed(string NextLevel)
	{
        yield return new UnityEngine.WaitForSeconds(0.1f);
		UnityEngine.Application.LoadLevel(NextLevel);
    }
}
