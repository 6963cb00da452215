/*
 * Colors a button's sprites by the button's position among its parent's children. It then pushes
 * that color into a UIButtonColor as its default and refreshes a ButtonColorAutomator, each looked
 * up on this object or else on the first sprite's parent. The work is tried in Awake, Start and
 * every Update until the index is found once.
 */
using UnityEngine;

public class AutoColorizeButton : MonoBehaviour {
	public UISprite[] sprites;
	
	private bool colorized = false;
	
	void Awake(){
		colorizeMe();
	}
	
	void Start(){
		colorizeMe();	
	}
	
	void Update(){
		colorizeMe();
	}
	
	void colorizeMe(){
		Color color = Color.white;
		
		if( !colorized && transform.parent != null ){
			for( int i = 0; i < transform.parent.GetChildCount(); i++ ){
				if( transform.parent.GetChild(i) == transform ){
					foreach( UISprite sprite in sprites ){
						color = Utils.GetColorForIndexInPairs(i);
						sprite.color = color;
					}
					colorized = true;
					break;
				}
			}
			
			UIButtonColor buttonColor = gameObject.GetComponent<UIButtonColor>();
			if( buttonColor == null && sprites.Length > 0 ){
				buttonColor = sprites[0].transform.parent.gameObject.GetComponent<UIButtonColor>();
			}
			
			if( buttonColor != null ){
				buttonColor.defaultColor = color;	
			}
			
			ButtonColorAutomator buttonColorAutomator = gameObject.GetComponent<ButtonColorAutomator>();
			if( buttonColorAutomator == null && sprites.Length > 0 ){
				buttonColorAutomator = sprites[0].transform.parent.gameObject.GetComponent<ButtonColorAutomator>();
			}
			
			if( buttonColorAutomator != null ){
				buttonColorAutomator.Refresh();	
			}
		}
	}
}
