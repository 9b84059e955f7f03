/*
 * Keeps one persistent loader that carries the menu's choices (profile, save, mission,
 * single-mission flag and start page) across scene loads. It maps a chosen mission to one of its
 * prefabs before loading scene 2, and LoadMenu returns to scene 1 at a chosen page.
 */
using System;
using UnityEngine;

public class MissionLoader : MonoBehaviour 
{
    /// <summary>
    /// Set by the first Awake and read through get.
    /// </summary>
    private static MissionLoader instance;
    
    [NonSerialized]
    public MissionInfo currentMissionInfo;
    [NonSerialized]
    public MenuPlace menuStartPlace;
    public GameObject[] missionPrefabs;
    /// <summary>
    /// NonSerialized fields are not stored with the scene, so they start from their defaults on
    /// every run.
    /// </summary>
    [NonSerialized]
    public GameObject missionPrefab;
    [NonSerialized]
    public GameProfile currentProfile;
    [NonSerialized]
    public bool singleMission;

    [NonSerialized]
    public string currentSave = "";

    public static MissionLoader get
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // The first instance is kept; any later copy destroys its own game object.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // The kept instance survives level loads, so the menu's choices remain available in the
        // mission scene.
        Application.DontDestroyOnLoad(instance);
        menuStartPlace = MenuPlace.mainMenu;
    }

	void Start()
    {
        Log.Init();
	}

    public void LoadMissionQuick(int idx)
    {
        currentMissionInfo = (MissionInfo)MissionInfo.missions[idx];
        LoadMissionQuick(currentMissionInfo.id);
    }

    private void LoadMissionQuick(string name)
    {
        missionPrefab = null;
        foreach (GameObject go in missionPrefabs)
        {
            // A prefab's name must equal the mission id exactly.
            if (go.name == name)
            {
                missionPrefab = go;
                break;
            }
        }

        if (missionPrefab == null)
        {
            Debug.LogError(string.Format("Unable to locate mission prefab '{0}'", name), this);
            // When no prefab matches, the error is logged and no scene is loaded.
            return;
        }

        // Time is set running before the load, since the game may have been paused.
        Time.timeScale = 1;
        Application.LoadLevel(2);
    }

    public void InstantiateMission()
    {
        if (missionPrefab != null)
        {
            Instantiate(missionPrefab);
        }
        else
        {
            Debug.Log("NULL MISSION PREFAB");
        }
    }

    public void LoadMenu(MenuPlace place)
    {
        menuStartPlace = place;
        Application.LoadLevel(1);
    }

    public bool IsLastMission()
    {
        return (System.Array.IndexOf(missionPrefabs, missionPrefab) == missionPrefabs.Length - 1);
    }

}
