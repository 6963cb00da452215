/*
 * Icon version of the layered avatar with one shadow layer: Start caches the named child sprites,
 * and Update applies colors, mark and shadow when a refresh is pending.
 */
using UnityEngine;

public class AvatarIcon : MonoBehaviour {

	public Color primaryColor = Color.white;
	public Color secondaryColor = Color.white;
	public int markIndex = 1;
	public bool hasShadow = true;
	
	/// <summary>
	/// Starts false, unlike Avatar, so the public fields show only after RefreshNow is called.
	/// </summary>
	private bool refreshNow = false;
	private UISprite shadowLayer;
	private UISprite baseLayer;
	private UISprite detailLayer;
	private UISprite markLayer;
	
	void Start () {
		shadowLayer = transform.Find("1_shadow").GetComponent<UISprite>();
		baseLayer = transform.Find("3_base").GetComponent<UISprite>();
		detailLayer = transform.Find("4_detail").GetComponent<UISprite>();
		markLayer = transform.Find("6_mark").GetComponent<UISprite>();
	}

	void Update () {
		if( refreshNow ){
			init();
			refreshNow = false;
		}
	}
	
	void init(){
		baseLayer.color = primaryColor;
		detailLayer.color = secondaryColor;
		
		// For markIndex 2 this selects avatar_icon_layer_4_2.
		markLayer.spriteName = "avatar_icon_layer_4_"+markIndex;
		markLayer.MakePixelPerfect();
		markLayer.color = secondaryColor;
		
		NGUITools.SetActive(shadowLayer.gameObject,hasShadow);
	}
	
	public void RefreshNow(){
		if( !refreshNow ){
			refreshNow = true;
		}	
	}
	
}
