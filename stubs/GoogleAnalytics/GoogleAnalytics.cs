// Stand-in for the Google Analytics component: no analytics service here. `instance` is null
// unless the host adds the component; LogScreen prints the screen name.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public void LogScreen(string screenName)
	{
		Debug.Log("GoogleAnalytics screen: " + screenName);
	}
}
