// Stand-in for the push notification manager (GCMManager): no push service here, so registering
// does nothing and no notification is ever queued to show.
public class GCMManager
{
	static readonly GCMManager instance = new GCMManager();

	public static GCMManager Instance { get { return instance; } }

	public void RegisterGCM()
	{
	}

	public void ShowNextNotification()
	{
	}
}
