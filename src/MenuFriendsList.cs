using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Paged list of friends, classmates or Facebook contacts. Buttons are added one page at a time
/// from userDataList as the player drags to the end.
/// </summary>
public class MenuFriendsList : MonoBehaviour
{
	/// <summary>
	/// For example, with 23 contacts and 10 per page, drags load pages of 10, 10 and 3.
	/// </summary>
	public int friendsPerPage = 10; // This value must by the same as the one in the buttons grid "Max per line"
	public UIGrid buttonsGrid;
	public UILabel subtitle;

	private int lastShownFriendIndex = -1;
	private FlipOnY activeContactButton;
    private UserDataList userDataList;
    private bool isFacebook;
    private UIDraggablePanel draggablePanel; // Separate Drag and Drop Panel out of the grid. To achieve this, you need to change your hierarchy from this: Panel -> Grid to this: Panel -> SpringPanel(UISpringPanel) -> Grid and enable the clipping in the Panel.
	private float lastPagingTime;
	/// <summary>
	/// OnDragFinished ignores calls made within one second of the previous page load.
	/// </summary>
	private float maxPagingLapse = 1.0f; // to prevent repetition in scrolling

	// Use this for initialization
	void Awake () {
	    Utils.setLoading(true);
        // The source flags are read from preferences set by the previous scene. OnDisable deletes
        // them so the next visit starts from the default.
        isFacebook = PlayerPrefs.GetInt("FacebookFriends", 0) > 0;
        subtitle.text = Localization.instance.Get("MenuFriendsListSubtitle" + (isFacebook ? "Facebook" : "Friends"));
    }

	void Start () {
	    draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(buttonsGrid.gameObject);
		if (draggablePanel == null) 
		{
			Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " object in order to work", this);
			return;
		}
		
		draggablePanel.onDragFinished += OnDragFinished;
        
        if(isFacebook) {
            Facebook.instance.getFriends(gotFacebookFriends);
        } else {
            bool isClassMates = PlayerPrefs.GetInt("ClassMates", 0) > 0;
            if(!isClassMates) {
                Server.GetFriends(false);
            } else {
                Server.GetClassMates();
            }
        }
	}

	// Update is called once per frame
	void Update () {
	}
	
	/** Invoked by the execution of onDragFinished by the draggablePanel and makes the grid possible infinite scrolling */
	public void OnDragFinished ()
	{
		// The time check stops a single drag from loading several pages in a row; with no list
		// there is nothing to page.
		if ((Time.timeSinceLevelLoad - lastPagingTime) < maxPagingLapse || userDataList == null) return;
		lastPagingTime = Time.timeSinceLevelLoad;

		int loadFriendCount = friendsPerPage;
		// The last page is clamped to the items left. For example, with 23 items and index 19, 3
		// are loaded.
		if (lastShownFriendIndex + 1 + friendsPerPage > userDataList.elements.Count) 
		{
			loadFriendCount = userDataList.elements.Count - (lastShownFriendIndex + 1);
		}
		
		SpringPanel springPanel = draggablePanel.GetComponent<SpringPanel>(); // spring has to be under the fact - because the draggable panel resets the spring panel position on drag
		if (loadFriendCount > 0 && springPanel != null && springPanel.enabled == true)
		{
            // A new page loads only after the panel is pulled more than 200 units and the grid has
            // not already grown to the target count.
            if (draggablePanel.transform.localPosition.y > 200  &&  buttonsGrid.transform.childCount < lastShownFriendIndex + 1 + loadFriendCount)
            {
                showNextFriends(loadFriendCount);
            }
		}
	}
    
    /// <summary>
    /// userDataList is created lazily on the first user added. It is not kept across scene loads,
    /// and OnDestroy removes it.
    /// </summary>
    private void addUser (UserData userData) {
        if(userDataList == null) {
            // Create 'userData' and add userData to it
            userDataList = new GameObject().AddComponent<UserDataList>();
            userDataList.gameObject.name = "userDataList";    
        }
        userDataList.elements.Add(userData);
    }
    
    /** Afer the author's request is completed, adds to the grid the requested quantity of UI buttons containing the request results */
    void showNextFriends(int quantity) {
        // The list is looked up by its name, so another object named "userDataList" would be
        // picked up instead.
        GameObject obj = GameObject.Find("userDataList");
        if(obj != null) {
            UserDataList list = obj.GetComponent<UserDataList>();
            for (int contactCounter = 0 ; contactCounter < quantity ; contactCounter++)
            {
                lastShownFriendIndex ++;
                GameObject go = NGUITools.AddChild(buttonsGrid.gameObject, (GameObject)Resources.Load("ContactFlipButton"));
                ContactFlipButton contactButton = go.GetComponent<ContactFlipButton>();
                contactButton.Init(list.elements[lastShownFriendIndex], this.gameObject );
            }
		
            buttonsGrid.Reposition();
        }
        // Loading is cleared even when no list exists, for example when the server returns zero
        // friends.
        Utils.setLoading(false);
    }
	
	/** When selecting to flip a contact thi method will ensure only one button will be flipped at a time*/
	public void OnFlip (GameObject source)
	{
		// Only one contact button stays flipped. The previous one flips back when another is
		// chosen.
		if (activeContactButton != null && activeContactButton.gameObject != source)
		{
			activeContactButton.FlipNow(0.2f, 0f);
		}
		activeContactButton = source.GetComponent<FlipOnY>();
	}
	
	/** Sends the selected friend or opponent to challenge*/
	public void OnContinue (GameObject source)
	{
        // Get to the parent contactButton to retrieve the contact data
        var contactTransform = source.transform.parent;
        ContactFlipButton contactButton = null;	
        // The loop walks up from the clicked button until it finds a ContactFlipButton. It throws
        // if none exists above it.
        while(contactButton == null) {
            contactButton = contactTransform.GetComponent<ContactFlipButton>();
            contactTransform =  contactTransform.parent;
        }
        UserData userData = contactButton.GetUserData();
        
        // Verify if user has already challenged
        if(Utils.isInTournament(userData.Name)) {
            Utils.showPopUp(this.gameObject, "Panel", "userAlreadyChallenged", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), "[f3230c]" + userData.Name + "[-]\n" + Localization.instance.Get("UserAlreadyChallenged"), false);
            // The grid is hidden while the popup shows. onYes shows it again for
            // "userAlreadyChallenged".
            NGUITools.SetActive(buttonsGrid.gameObject, false);
            return;
        } 
        if(Utils.isInHiddenTournament(userData.Name)) {
            Utils.showPopUp(this.gameObject, "Panel", "userAlreadyChallenged", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), "[f3230c]" + userData.Name + "[-]\n" + Localization.instance.Get("HiddenUserAlreadyChallenged"), false);
            NGUITools.SetActive(buttonsGrid.gameObject, false);
            return;
        }
        
		/* Read the data from the selected opponent and go to MenuChallengeReady  */
        if(System.Convert.ToInt32(userData.UserID) < 1) {
            // This user is not on Trivialand yet. Create it!
            int colorSet = NGUITools.RandomRange(0, 7);
            int mark = NGUITools.RandomRange(0, 7);
            // These handlers are subscribed per request and removed in both callbacks, so they
            // fire only once for each challenge.
            Server.postFacebookUserSuccess += OnPostFacebookUserSuccess;
            Server.postFacebookUserFailed += OnPostFacebookUserFailed;
            Server.PostFacebookUserIfNotExists(userData.FacebookID, userData.Name, mark, colorSet);
        } else {
            ReadyUpChallenge(userData);
        }
        
	}

    private void OnPostFacebookUserSuccess(string result) {
        Server.postFacebookUserSuccess -= OnPostFacebookUserSuccess;
        Server.postFacebookUserFailed -= OnPostFacebookUserFailed;
 
        var map = MiniJSON.Json.Deserialize(result) as IDictionary;
        if(map == null) {
            Utils.showPopUp(this.gameObject, "Panel", "postFacebookUserFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("PostFacebookUserFailed"), false);
        } else {
            UserData userData = new UserData();
            userData.Name = (string) map["name"];
            userData.UserID = string.Empty + System.Convert.ToInt32(map["id"]);
            userData.FacebookID = (string) map["uid"];
            userData.ColorSet = System.Convert.ToInt32(map["color"]);
            userData.Mark = System.Convert.ToInt32(map["mark"]);
            userData.Level = System.Convert.ToInt32(map["level"]);
            userData.Provider = (string) map["provider"];
            
            IDictionary experience = map["experience"] as IDictionary;
            
            userData.ReadingPercentage = System.Convert.ToInt32(experience["reading"]);
            userData.WritingPercentage = System.Convert.ToInt32(experience["writing"]);
            userData.ListeningPercentage = System.Convert.ToInt32(experience["listening"]);


            ReadyUpChallenge(userData);
        }
   }  
   
    void OnPostFacebookUserFailed(string errors) {
        Server.postFacebookUserSuccess -= OnPostFacebookUserSuccess;
        Server.postFacebookUserFailed -= OnPostFacebookUserFailed;
    	Utils.setLoading(false);
    	Utils.showPopUp(this.gameObject, "Panel", "postFacebookUserFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
    }  
        
    void ReadyUpChallenge (UserData userData) {
        // The chosen opponent is handed to the next scene through a persistent "userData" object,
        // which MenuChat reads from index 0.
        UserDataList list = new GameObject().AddComponent<UserDataList>();
        list.gameObject.name = "userData";
		list.elements.Add(userData);
        DontDestroyOnLoad(list.gameObject);
        StartCoroutine("LoadDelayed", "MenuChallengeReady");
    }
    
/* 	SERVER			*/
	    void OnEnable()
    	{
    		Server.getFriendsSuccessEvent += onGetFriendsSuccess;
    		Server.getFriendsFailedEvent += onGetFriendsFailed;
    	}

    	void OnDisable()
    	{
    		Server.getFriendsSuccessEvent -= onGetFriendsSuccess;
    		Server.getFriendsFailedEvent -= onGetFriendsFailed;
            
            if (draggablePanel != null) 
            {
                draggablePanel.onDragFinished -= OnDragFinished;
            }
            PlayerPrefs.DeleteKey("FacebookFriends");
            PlayerPrefs.DeleteKey("ClassMates");
    	}
        
        void OnDestroy() {
            DestroyImmediate(GameObject.Find("userDataList"));
        }
        
        
        void gotFacebookFriends( string error, FacebookFriendsResult result)
        {
            if( error != null )
            {
                // This call passes a different argument order than the other popups.
                Utils.showPopUp(this.gameObject, "Panel", "ERROR", Localization.instance.Get("PopUpTitleWarning"), "ERROR!", error, false);
                Utils.setLoading(false);
                return;
            }
            foreach(FacebookFriend item in result.data) {
                UserData userData = new UserData();
                userData.Name = item.name;
                userData.FacebookID = item.id;
                userData.Provider = "facebook";
                addUser(userData);
            }
            int total = result.data.Count;
            showNextFriends( total < friendsPerPage ? total : friendsPerPage);
        }

    	void onGetFriendsSuccess(string result) {
    		var list = MiniJSON.Json.Deserialize(result) as IList;
            // An empty list shows the no-friends popup. showNextFriends then runs with 0, which
            // only clears loading.
            if(list.Count < 1) {
                Utils.showPopUp(this.gameObject, "Panel", "noFriendsFound", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("MenuFriendsListNoFriendsFound"), false);
            } else {
                for(int i=0; i<list.Count; i++) {
                    IDictionary item = list[i] as IDictionary;
                    UserData userData = new UserData();
                    userData.Name = (string) item["name"];
					userData.UserID = string.Empty + System.Convert.ToInt32(item["id"]);
					userData.FacebookID = (string) item["uid"];
                    userData.ColorSet = System.Convert.ToInt32(item["color"]);
					userData.Mark = System.Convert.ToInt32(item["mark"]);
                    userData.Level = System.Convert.ToInt32(item["level"]);
                    IDictionary experience = item["experience"] as IDictionary;
                    userData.ReadingPercentage = System.Convert.ToInt32(experience["reading"]);
                    userData.WritingPercentage = System.Convert.ToInt32(experience["writing"]);
                    userData.ListeningPercentage = System.Convert.ToInt32(experience["listening"]);
                    
                    addUser(userData);
                }
            }
            int total = list.Count;
            // The first page holds at most friendsPerPage. Later pages come from drags.
            showNextFriends( total < friendsPerPage ? total : friendsPerPage);
    	}
        
    	void onGetFriendsFailed(string errors) {
	        Utils.setLoading(false);
            Utils.showPopUp(this.gameObject, "Panel", "getFriendsFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
	    }  
	    
	    public void onYes (string token) {
			if (token == "noFriendsFound" || token == "postFacebookUserFailed") {
				Back ();
			} else if(token == "userAlreadyChallenged") {
				NGUITools.SetActive(buttonsGrid.gameObject, true);
			}
		}   


/*  	NAVIGATION  */
        public void Back () {
            NGUITools.SetActive(buttonsGrid.gameObject, false);
            Utils.setLoading(true);
            StartCoroutine("LoadDelayed", "MenuNewChallenge");
        }
        
        IEnumerator LoadDelayed(string scene)
        {
            yield return new WaitForSeconds(0.2f);
            Application.LoadLevel(scene);
        }

}
