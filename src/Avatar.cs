/*
 * Drives a layered avatar made of named child sprites: Start caches them, and the first Update
 * after a refresh request applies the colors, the mark sprite and shadow visibility. A refresh is
 * pending from the start, so the public fields are applied once automatically.
 */
using UnityEngine;

public class Avatar : MonoBehaviour {

	public Color primaryColor = Color.white;
	public Color secondaryColor = Color.white;
	public int markIndex = 1;
	public bool hasShadow = true;
	
	private UISprite shadowBackLayer;
	private UISprite shadowFloorLayer;
	private UISprite baseLayer;
	private UISprite detailLayer;
	private UISprite markLayer;
	private bool refreshNow = true;

	void Start () {
		shadowBackLayer = transform.Find("1_shadow_back").GetComponent<UISprite>();
		shadowFloorLayer = transform.Find("2_shadow_floor").GetComponent<UISprite>();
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
		
		// markIndex picks the sprite by suffix, e.g. 3 gives avatar_layer_4_3, and
		// MakePixelPerfect resizes the layer to that sprite.
		markLayer.spriteName = "avatar_layer_4_"+markIndex;
		markLayer.MakePixelPerfect();
		markLayer.color = secondaryColor;
		
		NGUITools.SetActive(shadowFloorLayer.gameObject,hasShadow);
		NGUITools.SetActive(shadowBackLayer.gameObject,hasShadow);
	}
	
	public void RefreshNow(){
		if( !refreshNow ){
			refreshNow = true;
		}	
	}
}
