// Stand-in for the Flurry ads plugin (FlurryPlugin): no ads here. Each ad request is answered with
// the message flurry_adFailed, sent on a later frame (never inside the call) to the listener
// GameObjects registered at that time, as the native plugin's UnitySendMessage does.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryPlugin
{
	static readonly List<GameObject> listeners = new List<GameObject>();

	public static void addListener(GameObject listener)
	{
		if (listener != null && !listeners.Contains(listener)) listeners.Add(listener);
	}

	public static void removeListener(GameObject listener)
	{
		listeners.Remove(listener);
	}

	public static void getAd(string space)
	{
		Host.Post(delegate {
			listeners.RemoveAll(l => l == null);
			foreach (GameObject listener in listeners.ToArray()) {
				if (listener != null) listener.SendMessage("flurry_adFailed", SendMessageOptions.DontRequireReceiver);
			}
		});
	}

	public static void removeAd()
	{
	}

	public static void setUserCookies(Dictionary<string, string> cookies)
	{
	}
}
