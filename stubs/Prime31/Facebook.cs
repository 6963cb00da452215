// Stand-in for the Prime31 Facebook plugin (FacebookCombo, FacebookManager, Facebook.getFriends):
// no Facebook here. Login opens a session for the identity its settings name (env FACEBOOK_UID,
// FACEBOOK_NAME, FACEBOOK_FRIENDS "uid:name,uid:name", or the StandIn* fields) and answers on a
// later frame; the access token is "fbtoken:" + uid + ":" + name, which the game server stand-in reads.
// Global namespace, as the screens use these without `using Prime31`.
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public static class FacebookCombo
{
	public static string StandInUid = Env("FACEBOOK_UID", "100001");
	public static string StandInName = Env("FACEBOOK_NAME", "Facebook Player");
	public static string StandInFriends = Env("FACEBOOK_FRIENDS", "100002:Ann Friend,100003:Bob Friend");

	static string sessionUid;
	static string sessionName;
	static int dialogCount;

	static string Env(string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return value == null ? fallback : value;
	}

	public static bool StandInSessionOpen { get { return !string.IsNullOrEmpty(sessionUid); } }

	public static void login()
	{
		string uid = StandInUid, name = StandInName;
		Host.Post(delegate {
			if (string.IsNullOrEmpty(uid)) {
				FacebookManager.RaiseLoginFailed(new P31Error("No Facebook identity is set"));
				return;
			}
			sessionUid = uid;
			sessionName = name ?? string.Empty;
			FacebookManager.RaiseSessionOpened();
		});
	}

	public static void logout()
	{
		sessionUid = null;
		sessionName = null;
	}

	public static string getAccessToken()
	{
		return StandInSessionOpen ? "fbtoken:" + sessionUid + ":" + sessionName : string.Empty;
	}

	public static void showDialog(string dialogType, Dictionary<string, string> options)
	{
		string uid = StandInUid;
		int id = ++dialogCount;
		Host.Post(delegate {
			if (string.IsNullOrEmpty(uid)) {
				FacebookManager.RaiseDialogFailed(new P31Error("No Facebook identity is set"));
				return;
			}
			FacebookManager.RaiseDialogCompleted("fbconnect://success?post_id=" + uid + "_" + id);
		});
	}

	internal static List<FacebookFriend> Friends()
	{
		var list = new List<FacebookFriend>();
		if (string.IsNullOrEmpty(StandInFriends)) return list;
		foreach (string entry in StandInFriends.Split(',')) {
			int colon = entry.IndexOf(':');
			if (colon < 0) continue;
			list.Add(new FacebookFriend { id = entry.Substring(0, colon).Trim(), name = entry.Substring(colon + 1).Trim() });
		}
		return list;
	}
}

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<P31Error> dialogFailedEvent;

	internal static void RaiseSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
	internal static void RaiseLoginFailed(P31Error error) { if (loginFailedEvent != null) loginFailedEvent(error); }
	internal static void RaiseDialogCompleted(string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); }
	internal static void RaiseDialogFailed(P31Error error) { if (dialogFailedEvent != null) dialogFailedEvent(error); }
}

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	// Friends of the identity the settings name; answered on a later frame.
	public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
	{
		string uid = FacebookCombo.StandInUid;
		Host.Post(delegate {
			if (string.IsNullOrEmpty(uid)) {
				completionHandler("No Facebook identity is set", null);
				return;
			}
			completionHandler(null, new FacebookFriendsResult { data = FacebookCombo.Friends() });
		});
	}
}

public class FacebookFriendsResult
{
	public List<FacebookFriend> data = new List<FacebookFriend>();
}

public class FacebookFriend
{
	public string name;
	public string id;
}
