/*
 * Plain profile record for a player, filled by its constructors or by User.getAsUserData; fields a
 * constructor does not set keep the defaults declared here.
 */
using UnityEngine;

public class UserData
{
	public int ReadingPercentage;
	public int WritingPercentage;
	public int ListeningPercentage;
	
	public int ColorSet;
	public int Mark;
	public string Name = string.Empty;
	public string UserID = "0";
	public string FacebookID = "0";
	public string Provider = string.Empty;

	public string School = string.Empty;
	
	public int Level = 99;
	public int HoursPlayed;
	public int GamesWon;
	public int GamesLost;

	/// <summary>
	/// The first entry, 99, matches the default Level here and is User.getLevel's fallback when no
	/// level is stored.
	/// </summary>
	public static int[] LEVELS = new int[]{
		99, 0, 1, 2
	};

	public static int NEWBIE_THEME = 15;

	public bool IsFacebook (){		
		// Matches Provider case-insensitively, so "Facebook" counts; the default empty Provider
		// gives false.
		return Provider.ToLower ().Equals ("facebook");
	}

	public UserData(){
	}

	/// <summary>
	/// Leaves Level at 99, Provider empty and all counters at 0.
	/// </summary>
	public UserData(string userID, string name, string fbid){
		UserID = userID;
		Name = name;
		FacebookID = fbid;
	}
		
	public UserData(string userID, string name, string fbid, int level, int color, int mark, int reading, int writing, int listening, string provider)
	{
		UserID = userID;
		Name = name;
		FacebookID = fbid;
		ReadingPercentage = reading;
		WritingPercentage = writing;
		ListeningPercentage = listening;
		Level = level;
		ColorSet = color;
		Mark = mark;
		Provider = provider;
	}
	
	public UserData(string userID, string name, string fbid, int level, int color, int mark, int reading, int writing, int listening, int hours, int won, int lost, string provider)
	{
		UserID = userID;
		Name = name;
		FacebookID = fbid;
		ReadingPercentage = reading;
		WritingPercentage = writing;
		ListeningPercentage = listening;
		Level = level;
		ColorSet = color;
		Mark = mark;
		HoursPlayed = hours;
		GamesWon = won;
		GamesLost = lost;
		Provider = provider;
	}


}
