/*
 * Keeps the signed-in player's profile in PlayerPrefs, one key per field, behind static get/set
 * pairs whose defaults stand in for unset keys. update parses the server's JSON reply and writes
 * the fields it carries in one pass. getAsUserData reads the stored values back into a UserData,
 * and clear deletes the keys again. Owned themes live only in a static dictionary that is seeded
 * with a fixed default set on first use. Any theme access therefore sees those defaults plus
 * whatever the server added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

using UnityEngine;

public class User
{
	/// <summary>
	/// Kept in memory only; clear() empties it with the stored keys when the player changes.
	/// </summary>
	private static Dictionary<int,string> ownedThemes = new Dictionary<int,string> ();


	/// <summary>
	/// The ID key defaults to "0" when unset, so this is true before any setID or update and again
	/// after clear.
	/// </summary>
	public static bool isNew(){
			return getID () == "0";
	}

	public static bool isPremium()
	{
		// Stored as 1 or 0; any other stored int reads as not premium.
		return PlayerPrefs.GetInt("Premium", 0) == 1;
	}
	
	public static void setPremium(bool value)
	{
		PlayerPrefs.SetInt("Premium", value ? 1 : 0);
	}
		
	public static void setID(string value){
		PlayerPrefs.SetString("ID",value);	
	}
	
	public static string getID(){
		return PlayerPrefs.GetString("ID","0");	
	}
	
	public static void setName(string value){
		PlayerPrefs.SetString("Name",value);	
	}
	
	public static string getName(){
		return PlayerPrefs.GetString("Name");	
	}
	
	public static void setPassword(string value){
		PlayerPrefs.SetString("Password",value);	
	}
	
	public static string getPassword(){
		return PlayerPrefs.GetString("Password");	
	}
	
	public static void setEmail(string value){
		PlayerPrefs.SetString("Email",value);	
	}
	
	public static string getEmail(){
		return PlayerPrefs.GetString("Email");	
	}
	
	public static void setFbID(string value){
			PlayerPrefs.SetString("Facebook_ID",value);
	}
	
	public static string getFbID(){
		return PlayerPrefs.GetString("Facebook_ID");	
	}

	public static bool hasFBAccessToken(){
		// Requires more than one character, so an unset key (empty default) and a one-character
		// value both count as no token.
		return PlayerPrefs.GetString ("Facebook_Access_Token").Length > 1;
	}

	public static void setFbAccessToken(string value){
		PlayerPrefs.SetString("Facebook_Access_Token",value);
	}

	public static string getFbAccessToken(){
		return PlayerPrefs.GetString("Facebook_Access_Token");	
	}

	public static void setAuthenticationToken(string value){
		PlayerPrefs.SetString("Authentication_Token",value);
	}
	
	public static string getAuthenticationToken(){
		return PlayerPrefs.GetString("Authentication_Token");	
	}
	
	public static void setAvatarMark(int index){
		PlayerPrefs.SetInt("AvatarMark",index);	
	}
	
	public static int getAvatarMark(){
		return PlayerPrefs.GetInt("AvatarMark", -1);	
	}
	
	public static void setAvatarColorSet(int index){
		PlayerPrefs.SetInt("AvatarColorSet",index);
	}
	
	public static int getAvatarColorSet(){
		// Like getAvatarMark, this defaults to -1 when unset; Utils.getAvatarColorSet clamps -1 to
		// pair 0.
		return PlayerPrefs.GetInt("AvatarColorSet", -1);
	}
	
	public static void setLevel(int index){
		PlayerPrefs.SetInt("Level",index);	
	}
	
	public static int getLevel(){
		// With no stored level this returns UserData.LEVELS[0], which is 99, the same as the
		// default Level of a new UserData.
		return PlayerPrefs.GetInt("Level", UserData.LEVELS[0]);	
	}
	
	public static void setReading(int value){
		PlayerPrefs.SetInt("Reading",value);
	}
	
	public static int getReading (){
		return PlayerPrefs.GetInt("Reading",0);	
	}
	
	public static void setWriting(int value){
		PlayerPrefs.SetInt("Writing",value);
	}
	
	public static int getWriting (){
		return PlayerPrefs.GetInt("Writing",0);	
	}
	
	public static void setListening(int value){
		PlayerPrefs.SetInt("Listening",value);
	}
	
	public static int getListening (){
		return PlayerPrefs.GetInt("Listening",0);	
	}
	
	public static void setCredit(int credit){
		PlayerPrefs.SetInt("Credit",credit);
	}
	
	public static int getCredit(){
		return PlayerPrefs.GetInt("Credit",0);	
	}
	
	public static void addCredit(int credit){
		// Reads the stored total and writes it back with the argument added. A negative argument
		// subtracts, nothing clamps the result, and sums wrap on int overflow in C#'s default
		// unchecked context. Example: stored 40, addCredit(-50) stores -10.
		PlayerPrefs.SetInt("Credit",getCredit() + credit);
	}

	public static void setPowerups(int powerups){
		PlayerPrefs.SetInt("Powerups",powerups);
	}
	
	public static int getPowerups(){
			return PlayerPrefs.GetInt("Powerups",0);	
	}
	
	public static void addPowerups(int increment){
		// Same read-and-add pattern as addCredit, on the Powerups key.
		PlayerPrefs.SetInt("Powerups",getPowerups() + increment);
	}
	
	public static void setProvider(string provider){
		PlayerPrefs.SetString("Provider", provider);
	}
	
	public static string getProvider(){
		return PlayerPrefs.GetString("Provider");
	}
	
	public static void setGCMRegisteredOnServer(bool value){
		PlayerPrefs.SetInt("GCMRegisteredOnServer", value ? 1 : 0);
	}
	
	public static bool isGCMRegisteredOnServer(){
		return PlayerPrefs.GetInt("GCMRegisteredOnServer", 0) == 1;
	}

	public static void setAcademy(string academy){
			PlayerPrefs.SetString("Academy", academy);
	}

	public static string getAcademy(){
			return PlayerPrefs.GetString ("Academy", string.Empty);
	}

	public static void setClassroom(string classroom){
		PlayerPrefs.SetString("Classroom", classroom);
	}
	
	public static string getClassroom(){
		return PlayerPrefs.GetString ("Classroom", string.Empty);
	}

	public static void setTeacher(bool value){
		PlayerPrefs.SetInt("isTeacher",value ? 1 : 0);
	}
	
	public static bool isTeacher(){
		// setTeacher writes 1 or 0; any positive stored value reads as a teacher.
		return PlayerPrefs.GetInt ("isTeacher", 0) > 0;
	}

	public static void ClearOwnedThemes(){
		ownedThemes.Clear ();
	}

	public static void AddOwnedTheme(int id, string name){
		// Seeds the defaults before the first add. Otherwise the dictionary would be non-empty
		// after this add, InitThemes would never run, and the default themes would be missing.
		if(ownedThemes.Count < 1){
			InitThemes();
		}
		// A duplicate id is ignored, so the first title stored for an id wins, including a
		// default's localized title over a server title.
		if(!ownedThemes.ContainsKey(id)){
			ownedThemes.Add(id, name);
		}
	}

	public static Dictionary<int, string> GetOwnedThemes(){
		if(ownedThemes.Count < 1){
			InitThemes();
		}
		// Returns the live dictionary, so changes made by the caller change the stored set.
		return ownedThemes;
	}

	public static int[] GetOwnedThemesIds(){
		if(ownedThemes.Count < 1){
			InitThemes();
		}
		List<int> list = new List<int> ();
		// Ids come out in the dictionary's enumeration order; no sorting is done.
		foreach (KeyValuePair<int, string> pair in ownedThemes) {
			list.Add(pair.Key);
		}
		return list.ToArray ();
    }

	private static void InitThemes(){
		// Only called while the dictionary is empty, because Dictionary.Add throws on a duplicate
		// key.
		int[] themes = new int[] {0,1,2,3,5,6,7,8,9,10,11};

		foreach(int theme in themes){
			// Titles come from the Localization key "ChallengeTheme" followed by the id, e.g. id 3
			// reads "ChallengeTheme3".
			string themeTitle = Localization.instance.Get("ChallengeTheme" + theme);
			ownedThemes.Add(theme, themeTitle);
		}
	}

	public static void update(string serverResult){
		
		// Values are cast directly below, so a value of an unexpected type throws partway through,
		// after the keys before it have already been written.
		IDictionary response = (IDictionary)Json.Deserialize(serverResult); 
		
		string authToken = (string)response["auth_token"];
		setAuthenticationToken (authToken);
		
		
		IDictionary user = (IDictionary)response["user"];
		// Convert.ToInt32 accepts whichever numeric type the parser produced; concatenating with
		// an empty string stores it as decimal text, e.g. 42 becomes "42".
		string id = string.Empty +  Convert.ToInt32(user["id"]);
		setID(id);
		string fbId = (string)user["uid"];
		setFbID (fbId);
		string name = (string)user["name"];
		setName (name);
		string email = (string)user["email"];
		setEmail (email);
		int color = Convert.ToInt32(user["color"]);
		setAvatarColorSet(color);
		int mark = Convert.ToInt32(user["mark"]);
		setAvatarMark(mark);
		int level = Convert.ToInt32(user["level"]);
		setLevel (level);
		int credit = Convert.ToInt32(user["credit"]);
		setCredit(credit);
		int powerups = Convert.ToInt32(user["powerups"]);
		setPowerups(powerups);
		string provider = (string)user["provider"];
		setProvider(provider);
		bool premium = (bool)user["premium"];
		setPremium(premium);

		IList themes = (IList)user ["themes"];
		// Server themes are only added on top of the current set; nothing here removes themes, so
		// entries from an earlier update stay until clear runs.
		if(themes != null){
			for(int i = 0; i < themes.Count; i++){
				IDictionary theme = (IDictionary)themes[i];
				int themeId = Convert.ToInt32(theme["id"]);
				string themeTitle = (string)theme["title"];

				AddOwnedTheme(themeId, themeTitle);
			}
		}
		
		IDictionary experience = (IDictionary)user["experience"];
		setReading(Convert.ToInt32(experience["reading"]));
		setWriting(Convert.ToInt32(experience["writing"]));
		setListening(Convert.ToInt32(experience["listening"]));

		IDictionary academy = (IDictionary)user["academy"];
		// With no academy object the previously stored Academy value is kept.
		if(academy != null){
				setAcademy((string)academy["name"]);
		}

		IList classrooms = (IList)user ["classrooms"];
		// Only the first classroom's name is stored; with no classroom list, or an empty one,
		// Classroom and isTeacher keep their old values.
		if(classrooms != null && classrooms.Count > 0){
			IDictionary classroom = (IDictionary) classrooms[0];
			setClassroom((string)classroom["name"]);
			// More than one classroom sets the teacher flag and exactly one clears it, e.g. two
			// classrooms store the first name and isTeacher true.
			if(classrooms.Count > 1){
				setTeacher(true);
			}else{
				setTeacher(false);
			}
			
		}
		
	}
	
	public static UserData getAsUserData(){
		// Hours, wins and losses are not stored by this class, so they stay 0 in the returned
		// object.
		return new UserData(getID(), getName(), getFbID(), getLevel(), getAvatarColorSet(), getAvatarMark(), getReading(), getWriting(), getListening(), getProvider());
	}

	/// <summary>
	/// Deletes the profile keys, classroom and teacher flag included, and empties the in-memory
	/// theme set.
	/// </summary>
	public static void clear(){
		PlayerPrefs.DeleteKey("ID");
		PlayerPrefs.DeleteKey("Name");
		PlayerPrefs.DeleteKey("Password");
		PlayerPrefs.DeleteKey("Email");
		PlayerPrefs.DeleteKey("Facebook_ID");
		PlayerPrefs.DeleteKey("Facebook_Access_Token");
		PlayerPrefs.DeleteKey("Authentication_Token");
		PlayerPrefs.DeleteKey("Credit");
		PlayerPrefs.DeleteKey("Powerups");
		PlayerPrefs.DeleteKey("Level");
		PlayerPrefs.DeleteKey("Reading");
		PlayerPrefs.DeleteKey("Writing");
		PlayerPrefs.DeleteKey("Listening");
		PlayerPrefs.DeleteKey("AvatarMark");
		PlayerPrefs.DeleteKey("AvatarColorSet");
		PlayerPrefs.DeleteKey("Provider");
		PlayerPrefs.DeleteKey("Premium");
		PlayerPrefs.DeleteKey("GCMRegisteredOnServer");
		PlayerPrefs.DeleteKey("OwnedThemes");
		PlayerPrefs.DeleteKey("Academy");
		PlayerPrefs.DeleteKey("Classroom");
		PlayerPrefs.DeleteKey("isTeacher");
		// Emptying the dictionary makes the next theme access reseed the defaults.
		ClearOwnedThemes();
	}
}
