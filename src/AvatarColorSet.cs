/*
 * Pairs a primary and secondary avatar color in one object.
 */
using UnityEngine;

public class AvatarColorSet {
	public Color primaryColor;
	public Color secondaryColor;
	
	public AvatarColorSet (Color primary, Color secondary){
		primaryColor = primary;
		secondaryColor = secondary;
	}
}
