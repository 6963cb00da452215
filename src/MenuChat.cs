/*
 * Shows a chat thread with one rival, whose data comes from a "userData" object holding a
 * UserDataList, as the first element of that list. Start reads the scene to return to from
 * PlayerPrefs, turns on the loading indicator and asks the server for the messages. The server
 * answers through events that OnEnable subscribes to and OnDisable removes, and those handlers add
 * entries to the table and reposition it. SendChatMessage posts the input and keeps the sent text
 * in sentMessage for the success handler to display. Back may destroy the userData object, then
 * loads the stored scene after a short delay. onYes compares its token with the tokens passed to
 * showPopUp.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Globalization;

public class MenuChat : MonoBehaviour
{
	public UITable chatTable;
	public UIInput chatInput;
	public UILabel rivalName;
	public BoxCollider buttonCollider;
	public UISprite buttonBg;
	public GameObject scrollPanel;
    
    /// <summary>
    /// Null means Start stopped at the not-found popup; otherwise the handlers read its UserID,
    /// ColorSet and Mark.
    /// </summary>
    private UserData rivalData;
    /// <summary>
    /// Scene loaded by Back; "MenuHome" when the PlayerPrefs key is missing.
    /// </summary>
    private string backToScene;
    /// <summary>
    /// Pipe-stripped text of the last post, read by PostChatMessageSuccess.
    /// </summary>
    private string sentMessage;
	
	// Use this for initialization
	void Start ()
	{
         if(GoogleAnalytics.instance) {
            GoogleAnalytics.instance.LogScreen ("Chat");   
        }
        
	    // Loading stays on until a get-messages handler or the not-found branch turns it off.
	    Utils.setLoading(true);
        
        backToScene = PlayerPrefs.GetString("ChatBackScene", "MenuHome");

        rivalData = null;
        GameObject obj = GameObject.Find("userData");
        if(obj != null) {
            UserDataList list = obj.GetComponent<UserDataList>();
            // An empty list leaves no rival, which reaches the not-found popup below.
            if(list.elements.Count > 0) rivalData = list.elements[0];
        }
        if(rivalData == null) {
            Utils.setLoading(false);
            Utils.showPopUp(this.gameObject, "Panel", "userNotFound", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), Localization.instance.Get("SearchUserNotFound"), false);
            return;
        }

        rivalName.text = rivalData.Name;
		
		// This should be only called once when the game starts.
		chatTable.onReposition += OnTableRepositioned;
        
        // Results arrive through the handlers hooked in OnEnable, which Unity runs before Start on
        // an enabled component, so they are already subscribed.
        Server.GetChatMessages(rivalData.UserID);
	}   
    
    /// <summary>
    /// Own messages use the right-side prefab and the rival's use the left-side one; the prefab is
    /// loaded from Resources and added as a child of the table.
    /// </summary>
    void AddChatMessage (bool isMe, string time, string message, int color, int mark  )
    {
    	string chatPrefabName = "ChatEntryLeft";
    	if(isMe) {
    		chatPrefabName = "ChatEntryRight";
    	}
    	GameObject go = NGUITools.AddChild(chatTable.gameObject, (GameObject)Resources.Load(chatPrefabName));
	    // The count already includes the new child, so the third entry added to an empty table is
	    // named "3_ChatEntry".
	    go.name = chatTable.transform.GetChildCount() + "_ChatEntry";
		ChatEntry chatEntry = go.GetComponent<ChatEntry>();
		chatEntry.Init(time, message, color, mark);
    }
    
    /// <summary>
    /// Uses rivalData, so it only works after Start found a rival.
    /// </summary>
    public void SendChatMessage () {
    	string message = chatInput.text;
        // Pipe characters are stripped before sending; PostChatMessageSuccess shows the text kept
        // here, so the local copy matches what was sent.
        message = message.Replace("|", string.Empty);
        sentMessage = message;
        Server.PostChatMessage(rivalData.UserID, message);
	}

	/// <summary>
	/// Hooked to the table in Start, so it runs after every repositionNow set by the handlers.
	/// </summary>
	void OnTableRepositioned()
	{
		// When the table is repositioned, reset the scrolling position
		// so it doesn't look clipped
		UIDraggablePanel drag = scrollPanel.GetComponent<UIDraggablePanel>();
		drag.ResetPosition();
	}
	
	// Update is called once per frame
    	void Update () {
    	
    	}   
    	
/* 	SERVER			*/
	    void OnEnable()
    	{
    		// Each subscription here has a matching removal in OnDisable, so a disabled menu gets
    		// no later server results.
    		Server.getChatMessagesSuccess += GetChatMessagesSuccess;
    		Server.getChatMessagesFailed += GetChatMessagesFailed;
        	Server.postChatMessageSuccess += PostChatMessageSuccess;
    		Server.postChatMessageFailed += PostChatMessageFailed;
    	}

    	void OnDisable()
    	{
    		Server.getChatMessagesSuccess -= GetChatMessagesSuccess;
    		Server.getChatMessagesFailed -= GetChatMessagesFailed;
        	Server.postChatMessageSuccess -= PostChatMessageSuccess;
    		Server.postChatMessageFailed -= PostChatMessageFailed;
            
            // The back scene is read once in Start, so the next chat opened starts from the default.
            PlayerPrefs.DeleteKey("ChatBackScene");
    	}

    	/// <summary>
    	/// Expects a JSON array of objects with sender_id, created_at and body, and adds them in
    	/// array order before one reposition.
    	/// </summary>
    	void GetChatMessagesSuccess(string result) {
	        Utils.setLoading(false);
    		var list = MiniJSON.Json.Deserialize(result) as IList;
            if(list.Count > 0) {
                for(int i=0; i<list.Count; i++) {
                    IDictionary item = list[i] as IDictionary;
                    bool isMe = false;
                    int colorSet = rivalData.ColorSet;
                    int mark = rivalData.Mark;
                    string time = string.Empty;
                    string message = string.Empty;
                   
                    int sender_id = System.Convert.ToInt32(item["sender_id"]);
                    // The numeric id is turned back into a string and compared with User.getID().
                    // A match takes the player's own avatar colour and mark and the right-side
                    // layout.
                    if((string.Empty + sender_id).Equals(User.getID())) {
                        isMe = true;
                        colorSet  = User.getAvatarColorSet();
                        mark = User.getAvatarMark();
                    }
                    // 'T' and 'Z' are literals in this pattern, so the parsed value keeps the
                    // clock time as written.
                    DateTime when = DateTime.ParseExact((string)item["created_at"], "yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
                    // Hour, minute, second, day and month are padded to two digits and the year is
                    // not, so hour 9 and minute 7 read "09:07".
                    time =  string.Empty + when.Hour.ToString("d2") + ":" + when.Minute.ToString("d2") + ":" + when.Second.ToString("d2") + " (" + when.Day.ToString("d2") + "/" + when.Month.ToString("d2") + "/" + when.Year + ")";
                    message = (string)item["body"];
                    AddChatMessage (isMe, time, message, colorSet, mark);
                }
            }
            chatTable.repositionNow = true;
    	}
        
    	/// <summary>
    	/// Offers the server's error text; onYes sends this token back to the previous scene.
    	/// </summary>
    	void GetChatMessagesFailed(string errors) {
	        Utils.setLoading(false);
            Utils.showPopUp(this.gameObject, "Panel", "GetChatMessagesFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
	    }  
        
    	void PostChatMessageSuccess(string result) {
			// Uses the local clock, with the same layout as loaded entries.
			string time =  DateTime.Now.ToString("HH:mm:ss") +" (" + DateTime.Now.ToString("dd/MM/yyyy") +")";
            // The entry shows the text that was sent; the input is cleared only when it still holds
            // that text, so anything typed while the post was pending stays.
            string message = sentMessage;
            AddChatMessage(true, time, message, User.getAvatarColorSet(), User.getAvatarMark());
            if(chatInput.text.Replace("|", string.Empty) == message) chatInput.text = string.Empty;
            chatInput.selected = false;
            chatTable.repositionNow = true;
    	}
        
    	/// <summary>
    	/// Unlike the success path, clears the input whatever it holds.
    	/// </summary>
    	void PostChatMessageFailed(string errors) {
            Utils.showPopUp(this.gameObject, "Panel", "PostChatMessageFailed", "ico_warning", Localization.instance.Get("PopUpTitleWarning"), errors, false);
            chatInput.text = string.Empty;
            chatInput.selected = false;
            chatTable.repositionNow = true;
	    }  
	    
	    /// <summary>
	    /// Only the get-messages failure leads anywhere; a failed post just closes the popup.
	    /// </summary>
	    public void onYes (string token) {
			if (token.Equals ("GetChatMessagesFailed")) {
				Back();
			} else if(token.Equals ("PostChatMessageFailed")) {

			}
		}   

/*  	NAVIGATION  */
        public void Back () {
            // The shared userData object is kept only when returning to MenuUserProfile and
            // destroyed for any other scene.
            if(!backToScene.Equals("MenuUserProfile")) {
                GameObject obj = GameObject.Find("userData");
                if(obj != null) {
                    DestroyImmediate(obj);
                }
            }
        
        	Utils.setLoading(true);
            // The coroutine is started by name, so the string must match LoadDelayed.
            StartCoroutine("LoadDelayed", backToScene);
        }
        
        IEnumerator LoadDelayed(string scene)
        {
            // The scene loads 0.2 seconds after the loading indicator is shown.
            yield return new WaitForSeconds(0.2f);
            Application.LoadLevel(scene);
        }
    
}
