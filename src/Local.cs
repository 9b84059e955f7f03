/*
 * Looks up localized strings by key through the lazily created STR singleton, from a table parsed
 * out of a text asset, and caches GUI.Content built from them through GUI. LoadLanguage must run
 * before lookups, except in the editor outside play mode, where each lookup reloads from the
 * scene's LocalizationManager.
 */
using UnityEngine;
using System.Collections;

public class Local	{
	
	static Hashtable	localizedStrings;
	
	static Local		instance;
	
	public static LocalGUI guiInstance = new LocalGUI();
	
	public static Local STR {
		get {
			if (instance == null) instance = new Local();
			
			return instance;	
		}	
	}
	
	public static LocalGUI GUI {
		get { return guiInstance; }	
	}
	
	public string this[string index] {
		get {
			if (Application.isEditor && Application.isPlaying == false) {
				LocalizationManager lm = Object.FindObjectOfType(typeof(LocalizationManager)) as LocalizationManager;
				if (lm != null) {
					LoadLanguage(lm.stringTable);
				}
				else {
					Debug.LogWarning("Could not find a localization manager in the scene");
				}
			}
			if (localizedStrings != null) {
				if (localizedStrings[index] != null) return	localizedStrings[index] as string;
			}
			if (Application.isEditor) {
				Debug.LogWarning(index + " not found in STR table, perhaps it isn't added to the Strings.txt file");
			}
			// Missing keys come back marked, so MENU_START becomes __MENU_START.
			return "__" + index;
		}
	}
	
	public static void LoadLanguage(Script stringTable) {
		localizedStrings = new Hashtable();
		// A fresh LocalGUI drops any GUI.Content built from the previous language.
		guiInstance = new LocalGUI();
		
		string[] lines = stringTable.text.Split("\n"[0]);
		int i = 0;
		
		foreach (string line in lines) {
			i++;
			string parsedLine = line;
			
			// Everything from // onward is dropped, even inside a value.
			int commentStart = parsedLine.IndexOf("//");
			if (commentStart != -1) {
				parsedLine = parsedLine.Remove(commentStart, parsedLine.Length - commentStart);
			}
			Utilities.Prune(ref parsedLine);
			
			if (parsedLine != "") {
				// Splits only at the first colon, so in TITLE: Part 2: Home the key is TITLE and
				// the value keeps Part 2: Home with its colon.
				string[] splitLine = parsedLine.Split(new char[] {':'}, 2);
				if (splitLine.Length > 1) {
					Utilities.Prune(ref splitLine[0]);
					Utilities.Prune(ref splitLine[1]);
					
					// Duplicate keys keep their first value.
					if (!localizedStrings.ContainsKey(splitLine[0])) {
						localizedStrings.Add(splitLine[0], splitLine[1].Replace("\\n", "\n").Replace("\\t", "\t"));
					} else {
						Debug.LogWarning("Duplicate key " + splitLine[0] + ", a key must be unique");
					}
				} else Debug.LogWarning(string.Format("No ':' found in {0} on line {1}", stringTable.name, i));
			}
		}
	}
	
	public class LocalGUI {
	
		Hashtable	elems = new Hashtable();
		
		public GUI.Content this[string index] {
			get {
				// Content is built from the current string on first request and reused afterwards.
				if (elems[index] == null) {
					GUI.Content newGUIContent = new GUI.Content(Local.STR[index]);
					elems[index] = newGUIContent;
					return newGUIContent;
				} else {
					return (GUI.Content)elems[index];
				}
			}
		}
	
	}
}
