using UnityEngine;
using System.Collections;

/// GameProfile contains all the data describing a particular profile. You can save or load
///   it to disk as well. It contains:
///
///  - Available missions
///  - Already written articles
public class GameProfile {
	public string profileName;
	public bool male;
	
	private Hashtable availableMissions;
	private Hashtable articles;
	private Hashtable articlesType;
	
	
	public GameProfile( string profileName ) : this(profileName, true) {
	}
	
	public GameProfile( string profileName, bool male ) {
		this.profileName = profileName;
		this.male = male;
		availableMissions = new Hashtable();
		articles = new Hashtable();
		articlesType = new Hashtable();
		//set the first mission available
		if(MissionLoader.get.missionPrefabs[ 0 ] != null){
			availableMissions.Add( MissionLoader.get.missionPrefabs[ 0 ].name, true );
		}
	}
	
	/// <summary>
	/// Both getter and setter use the same five keys; a key changed on one side breaks loading
	/// saves written by the other.
	/// </summary>
	private Hashtable saveData {
		get {
			Hashtable ht = new Hashtable();
			ht["profileName"] = profileName;
			ht["male"] = male;
			ht["availableMissions"] = availableMissions;
			ht["articles"] = articles;
			ht["articlesType"] = articlesType;
			return ht;
		}
		set {
			profileName = (string)value["profileName"];
			male = (bool)value["male"];
			availableMissions = (Hashtable)value["availableMissions"];
			articles = (Hashtable)value["articles"];
			articlesType = (Hashtable)value["articlesType"];
		}
	}
	
	/// Returns whether the mission is marked available.
	public bool IsAvailable(string missionName) {
		// A missing key counts as not available.
		return availableMissions.ContainsKey(missionName) && (bool)availableMissions[missionName];
	}
	
	public void DebugArticles() {
		Debug.Log("" + articles.Keys.Count + " Articles in profile");
		foreach(string s in articles.Keys)
			Debug.Log(s);
	}
	/// Should use this whenever a mission has been completed.
	public void SetMissionDone(string missionName) {
		//search for missionName in the missionloader.missionPrefabs, and get the next one. They are in the order that they should be done.
		for( int i = 0; i < MissionLoader.get.missionPrefabs.Length -1; i++ ){
			if(MissionLoader.get.missionPrefabs[ i ] != null && MissionLoader.get.missionPrefabs[ i ].name == missionName){
				if(MissionLoader.get.missionPrefabs[ i + 1 ] != null)
				SetMissionAvailability( MissionLoader.get.missionPrefabs[ i + 1 ].name, true );
			}
		}
	}
	
	public void SetMissionArticle(string missionName, Article art) {
		articles[ missionName ] = art;
		// The paper type is taken from the current QuoteManager selection when the article is
		// stored, not passed in.
		articlesType[missionName] = QuoteManager.get.GetSelectedPaper();
	}
	
	public Article GetMissionArticle(string missionName) {
		return (Article)articles[ missionName ];
	}
	
	public int GetMissionArticleType(string missionName) {
		// Throws if no article was stored for this mission, since unboxing a null to int fails.
		return (int)articlesType[missionName];
	}
	
	public void SetMissionAvailability(string missionName, bool available) {
		if(availableMissions.ContainsKey(missionName))
			availableMissions[missionName] = available;
		else
			availableMissions.Add(missionName, available);
	}
	
	/// Returns path to where save was (to save with other data as well, etc.)
	public string SaveProfile(string saveName) {
		// Saves live in PlayerPrefs under path-like keys; no files are written.
		string dest = Utilities.profileDirectory + "/" + profileName + "/" + saveName;
		string descPath = dest + "/settings.gcp";
		// The save is listed before the data is written.
		AddSave(dest);
		PlayerPrefs.SetString(descPath, Store.Freeze(saveData));
		return dest;
	}
	
	public void LoadProfile(string saveName) {
		string dest = Utilities.profileDirectory + "/" + profileName + "/" + saveName;
		string descPath = dest + "/settings.gcp";
		saveData = (Hashtable)Store.Thaw(PlayerPrefs.GetString(descPath));
	}
	
	/* GCP:Profiles in PlayerPrefs is a list of all profile names
	 * <profileName>_SaveGames in PlayerPrefs is a list of all the save games in that profile
	 */
	
	public void AddSave(string savePath) { // savePath has /settings file
		ArrayList saveGames = GetSaveGameList(profileName);
		// Drops any earlier entry for the same path, so re-saving moves it to the end of the list
		// instead of duplicating it.
		for(int i = 0; i < saveGames.Count; )
			if((string)saveGames[i] == savePath)
				saveGames.RemoveAt(i);
			else
				i++;
		saveGames.Add(savePath);
		PlayerPrefs.SetString(profileName + "_SaveGames", SaveGameListToString(saveGames));
	}
		
	private string SaveGameListToString(ArrayList saveGameList) {
		string s = "";
		foreach(string save in saveGameList)
			s += save + "|";
		// The caller always passes a non-empty list, so there is a trailing "|" to remove.
		s = s.Substring(0, s.Length-1); // remove last "|"
		return s;
	}
	
	/* Profiles */
	
	public static ArrayList GetProfileList() {
		ArrayList retval = new ArrayList();
		string s = PlayerPrefs.GetString("GCP:Profiles", "");
		// An empty string means no profiles; splitting it would yield one empty name.
		if(s != "") {
			string[] ss = s.Split(new char[] {'|'});
			foreach(string p in ss)
				retval.Add(p);
		}
		return retval;
	}
	
	public static void AddProfile(string profile) {
		ArrayList profileList = GetProfileList();
		if(!profileList.Contains(profile))
			profileList.Add(profile);
		else
			Debug.LogWarning(profile + " already exists");
		// The list is kept sorted case-insensitively on every add.
		profileList.Sort(new System.Collections.CaseInsensitiveComparer());
		PlayerPrefs.SetString("GCP:Profiles", ProfileListToString(profileList));
	}
	
	public static void DeleteProfile(string profile) {
		ArrayList profileList = GetProfileList();
		for(int i=0; i<profileList.Count;) {
			if((string)profileList[i] == profile)
				profileList.RemoveAt(i);
			else
				i++;
		}
		PlayerPrefs.SetString("GCP:Profiles", ProfileListToString(profileList));
		
		// Remove profile entirely
		ArrayList saves = GetSaveGameList(profile);
		// Entries are blanked rather than deleted; loading a blanked save yields empty data.
		PlayerPrefs.SetString(profile + "_SaveGames", "");
		foreach(string s in saves) {
			PlayerPrefs.SetString(s, "");
			PlayerPrefs.SetString(s + "/settings.gcp", "");
			PlayerPrefs.SetString(s + "/ConversationManager.sav", "");
		}
	}

	private static string ProfileListToString(ArrayList profileList) {
		string s = "";
		foreach(string profile in profileList)
			s += profile + "|";
		if(s.Length > 0)
			s = s.Substring(0, s.Length-1); // remove last "|"
		return s;
	}
	
	/* Saves */
	
	public static ArrayList GetSaveGameList(string profileName) {
		ArrayList retval = new ArrayList();
		string s = PlayerPrefs.GetString(profileName + "_SaveGames");
		if(s != "") {
			string[] ss = s.Split(new char[] {'|'});
			foreach(string p in ss)
				retval.Add(p);
		}
		return retval;
	}


}
