/*
 * Tints the child sprite named icon with the primary colour of the avatar colour set at the given
 * index, on Awake and on every setMyColor call.
 */
using UnityEngine;

public class MenuAvatarColorButton : MonoBehaviour {
	
	public int colorSetIndex = 1;

	void Awake(){
		this.setMyColor( colorSetIndex );
    }
    
    void Start()
    {
       
    }
	
    void Update()
    {
    }
	
	public void setMyColor(int color){
		
		AvatarColorSet myColorSet = Utils.getAvatarColorSet(color);
		UISprite icon = transform.Find("icon").GetComponent<UISprite>();
		icon.color = myColorSet.primaryColor;
    }
}
