// Stand-in for the Prime31 Twitter plugin (TwitterCombo, TwitterManager): no Twitter here.
// Login always succeeds and a status post always completes, each on a later frame.
// Global namespace, as in the plugin's manager classes.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TwitterCombo
{
	public static string StandInUsername = "StandInPlayer";
	public static bool StandInLoggedIn;

	public static bool isLoggedIn()
	{
		return StandInLoggedIn;
	}

	public static void showLoginDialog()
	{
		Host.Post(delegate {
			StandInLoggedIn = true;
			TwitterManager.RaiseLoginSucceeded(StandInUsername);
		});
	}

	public static void postStatusUpdate(string status)
	{
		Debug.Log("Twitter status: " + status);
		Host.Post(delegate {
			var result = new Dictionary<string, object>();
			result["text"] = status;
			TwitterManager.RaiseRequestDidFinish(result);
		});
	}
}

public static class TwitterManager
{
	public static event Action<string> loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<object> requestDidFinishEvent;
	public static event Action<string> requestDidFailEvent;

	internal static void RaiseLoginSucceeded(string username) { if (loginSucceededEvent != null) loginSucceededEvent(username); }
	internal static void RaiseRequestDidFinish(object result) { if (requestDidFinishEvent != null) requestDidFinishEvent(result); }
}
