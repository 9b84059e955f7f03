/*
 * Holds the background for the mission-failed screen. Awake registers the newest instance, and get
 * logs an error when none is registered. DrawFailedScreen draws the background at a 4:3 aspect, a
 * Failed label, a Menu button that clears the loader's profile, save and mission before loading
 * the main menu, and a Restart button that reloads level 2.
 */
using UnityEngine;

public class FailedScreen : MonoBehaviour {
	
	static FailedScreen instance;
	
	public static FailedScreen get{
		get{
			if (instance == null)
			{
				Debug.LogError("Could not locate a FailedScreen object. You have to have exactly one FailedScreen in the scene.");
			}
			return instance;	
		}
	}
	
	
	public Texture background;
	
	void Awake()
	{
		instance = this;	
	}
	
	public void DrawFailedScreen()
	{
		GUI.DrawAspectTexture(background, 4/3.0f, true);		
	
		// The label's top-left corner sits at the screen centre.
		Rect r = new Rect(Screen.width/2,Screen.height/2,200,40);
		GUI.Label(r, Local.STR["Failed"]);
	
		r = new Rect(Screen.width/2-100,Screen.height/2-80,120,40);
		if(GUI.ActionButton(r, Local.STR["Menu"], "button")){
			MissionLoader.get.currentProfile = null; // reset profile so thats its not autosaved in next game
			MissionLoader.get.currentSave = "";
			MissionLoader.get.currentMissionInfo = null;
			MissionLoader.get.LoadMenu(MenuPlace.mainMenu);
		}
		
		r = new Rect(Screen.width/2+100,Screen.height/2-80,120,40);
		if(GUI.ActionButton(r, Local.STR["Restart"], "button")){
			// Normal time is restored before the reload so the restarted level does not start with
			// a changed time scale.
			Time.timeScale = 1f;
			Application.LoadLevel(2);
		}
	}
	
}
