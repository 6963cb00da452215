/*
 * init stores a listener and a token. yes then sends the token to the listener's onYes, if a
 * listener is set, and destroys the popup immediately.
 */
using UnityEngine;

public class PopUp100coins : MonoBehaviour {

	private GameObject listener;
	private string token = string.Empty;
			
    void Start()
    {
       
    }
    
    void Update()
    {
      
    }
	
	public void init(GameObject listener, string token){
		
		this.listener = listener;
		this.token = token;
		
	}
	
	void yes()
    {
		if(this.listener != null){
			listener.SendMessage("onYes", token, SendMessageOptions.DontRequireReceiver);
		}
		DestroyImmediate(this.gameObject);        
    }
}
