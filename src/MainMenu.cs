/*
 * Draws and drives the front-end menu as a state machine keyed by menuPlace, with main menu, new
 * profile, load profile, mission choice and loading pages. Update handles per-frame keyboard input
 * for the current page (licence key entry, profile name typing), while each GUI pass draws just
 * one page through ActuallyDoTheGUI. Page methods change menuPlace in response to buttons and
 * write the chosen profile, save and mission into the shared MissionLoader instance, which then
 * loads the mission. Pages drawn through CenterView push a 1024x768 clip area and pop it before
 * they return.
 */
using UnityEngine;

public partial class MainMenu : GUIBehaviour{
	
	public Texture background;
	public GUISkin skin;
	public GUIStyle mainmenuBackground;
	public GUIStyle missionBackground;
	public GUIStyle seperatorLine;
	public GUIStyle darkBox;
	public GUIStyle mmButton;
	public GUIStyle mmButtonDis;
	public GUIStyle mmButtonDis2;
	public GUIStyle loadButton;
	public GUIStyle loadButtonDis;
	public GUIStyle loadGameList;
	public GUIStyle missionDesc;
	public GUIStyle smallText;
	public GUIStyle medText;
	public GUIStyle largeText;
	public GUIStyle editField;
	public GUIStyle characterSelectionBox;
	public GUIStyle languageButton;
	public GUIStyle backButton;
	public GUIStyle playerStatsBox;
	public Texture malePhoto;
	public Texture femalePhoto;
	/// <summary>
	/// The page currently shown; Start takes it from MissionLoader so the menu can open on a page
	/// other than the main menu.
	/// </summary>
	public MenuPlace menuPlace;
	public Rect mainMenuRect;
	public Rect rightWindow;
	public Rect midNarrowWindow;
	public Rect rightNarrowWindow;

	/// <summary>
	/// The typed name on the new profile page, or the chosen profile on the load page; "" means no
	/// profile chosen.
	/// </summary>
	private string characterName;
	private string unlockBonusMission;
	/// <summary>
	/// Text typed on the main menu while the stored licence is invalid; Update caps it at 20
	/// characters.
	/// </summary>
	private string licenceKey = "";
	private bool showWarning;
	public Vector2 articlePos;
	
	// The Create game, Start mission and Load game button, in the window's lower right.
	private Rect continueRect = new Rect(600, 50, 190, 36);
	/// <summary>
	/// Scratch flag shared by every toggle button; it is reassigned from the real selection just
	/// before each use.
	/// </summary>
	private static bool selected=false;
	
	/// <summary>
	/// Scroll offset of the mission article; reset to the top whenever a different mission is
	/// picked.
	/// </summary>
	private static Vector2 s_ArticleScrollPos = Vector2.zero;
	
	/// <summary>
	/// -1 means no mission chosen; any other value is a position in MissionInfo.missions.
	/// </summary>
	private int selectedMission = -1;
	/// <summary>
	/// Directory name of the chosen save; null or "" means none, and loading is then disabled.
	/// </summary>
	private string selectedSave;
	/// <summary>
	/// Keys accepted by LicenceIsValid, compared without regard to case.
	/// </summary>
	private string[] validLicences = new string[0];
	
	///FLAGS
	public Texture[] danishFlag;
	public Texture[] englishFlag;
	public Texture[] germanFlag;
	
	///PLAYPROFILES
	private bool male;
	private bool female;
	
	///LOADGAMES
	private static Vector2 loadScrollPos = new Vector2(0,0);
	

	
	/// <summary>
	/// Reading the start page from MissionLoader lets LoadMenu(place) reopen the menu at that page
	/// after a scene load.
	/// </summary>
	void Start(){
		menuPlace = MissionLoader.get.menuStartPlace;
	}
	
	void Update(){
		switch(menuPlace){
			case MenuPlace.mainMenu:
				// Licence entry runs only while the key stored in PlayerPrefs fails validation;
				// once a valid key is stored, this page takes no keyboard input.
				if(!LicenceIsValid(PlayerPrefs.GetString("GCPLicence"))){
					// A true result from the input helper clears the warning.
					if(Utilities.GetKeyboardInput(ref licenceKey, 20)){
						showWarning=false;
					}
					if(Input.GetKeyDown("enter") || Input.GetKeyDown("return")) {
			        	    // On Enter, a valid key is saved to PlayerPrefs so later sessions skip
			        	    // entry; an invalid key raises showWarning instead.
			        	    if(LicenceIsValid(licenceKey)){
								PlayerPrefs.SetString("GCPLicence", licenceKey);
							} else {
								showWarning = true;
							}
					}
				}
			break;
					
			case MenuPlace.chooseMission:
			break;
			
			case MenuPlace.newProfile:
				// Enter does the same as the Create button; CreateNewProfile repeats the name
				// checks itself, because this path skips the button's enabled state.
				Utilities.GetKeyboardInput(ref characterName, 36);
				if(Input.GetKeyDown("enter") || Input.GetKeyDown("return")) {
					CreateNewProfile();
				}
			break;
			
			case MenuPlace.loadProfile:
			break;
			
			case MenuPlace.loading:
			break;
			
			default:
			Debug.LogWarning("Unknown menuPlace: "+menuPlace);
			break;
		}
		
				
	}
	
	override public bool DoGUI(Event e){
		// Reset on every pass because GUI.skin is global state that other drawing code can change.
		GUI.skin = skin;
		ActuallyDoTheGUI(e);
		
		return true;
	}
	
	bool ActuallyDoTheGUI(Event e){
		// Exactly one page is drawn per pass, chosen by menuPlace.
		switch(menuPlace){
			case MenuPlace.mainMenu:
				DoMainMenu();
			break;
					
			case MenuPlace.chooseMission:
				DoChooseMission();
			break;
			
			case MenuPlace.newProfile:
				DoNewProfile(e);
			break;
			
			case MenuPlace.loadProfile:
				DoLoadProfile();
			break;
			
			case MenuPlace.loading:
                DoLoading();
                break;

            default:
                Debug.LogWarning("Unknown menuPlace: "+menuPlace);
                break;
        }

        return true;
    }

    bool CheckMonoHandle(Event e)
    {
        // Outside play mode nothing is drawn and false is returned; in play mode the page is
        // wrapped in a GUI.Begin/GUI.End pair.
        if (Application.isPlaying)
        {
            GUI.skin = skin;
            GUI.Begin(e);
            bool res = ActuallyDoTheGUI(e);
            GUI.End();
            return res;
        }

        return false;
    }

    /// <summary>
    /// Pushes a 1024x768 clip centred on the camera: at 1280x800 it starts at (128, 16). Page
    /// coordinates are relative to that origin, and every caller must pop the clip.
    /// </summary>
    void CenterView(string title)
    {
        // centering
        Rect centerBase = new Rect(
            Camera.current.pixelWidth * 0.5f - 512,
            Camera.current.pixelHeight * 0.5f - 384,
            1024 /* window width */,
            768 /* window height */);
        GUI.PushClip(centerBase);
    }

    void DoMainMenu()
    {
        GUI.DrawAspectTexture(background, 4f / 3, true);

        bool expired = false;

        if (expired)
        {
            float expiredHeight = skin.GetStyle("LargeCenter").CalcHeight(Local.GUI["Expired"], 800);
            Rect expiredLabelRect = new Rect((Screen.width - 800) / 2, ((Screen.height - expiredHeight) / 2) + 50, 800, expiredHeight);
            GUI.Label(expiredLabelRect, Local.GUI["Expired"], "LargeCenter");
            Vector2 quitSize = skin.GetStyle("button").CalcSize(Local.GUI["Quit"]);
            Rect quitRect = new Rect((Screen.width - quitSize.x) / 2, (Screen.height - quitSize.y) / 2, quitSize.x, quitSize.y);
            if (GUI.ActionButton(quitRect, Local.GUI["Quit"]))
            {
                Application.Quit();
            }
        }
        else
        {
            CenterView("");

            // Fixed position inside the centred 1024x768 area.
            Rect mainMenuRect = new Rect(350,286,322,354);
            if (GUILayout.BeginFixedWindow(
                mainMenuRect,
                "",
                mainmenuBackground,
                GUILayout.Spacing(6)))
            {
                if (GUILayout.ActionButton(Local.GUI["NewProfile"], mmButtonDis2))
                {
                }

                if (GUILayout.ActionButton(Local.GUI["LoadProfile"], mmButtonDis2))
                {
                }

                // Single mission sets the loader flag and opens the profile page with the default
                // name for the current gender. With male still false, that is the female default,
                // so the name field never starts empty.
                if (GUILayout.ActionButton(Local.GUI["SingleMission"], mmButton))
                {
                    MissionLoader.get.singleMission = true;
                    menuPlace = MenuPlace.newProfile;

                    // Default name based on gender
                    if (male)
                    {
                        characterName = Local.STR["DefaultMaleName"];
                    }
                    else
                    {
                        characterName = Local.STR["DefaultFemaleName"];
                    }
                }

                if (GUILayout.ActionButton(Local.GUI["Quit"], mmButton))
                {
                    Application.Quit();
                }

                GUILayout.FlexiSpace();
            }
            GUILayout.EndWindow();

            GUI.PopClip();
        }

        // Drawn after PopClip, so this 1024x41 bar along the top uses screen coordinates rather
        // than the centred area.
        Rect timerRect = new Rect(0, 0, 1024, 41);
        if (GUILayout.BeginFixedWindow(
            timerRect,
            "",
            GUI.skin.window /* skin */))
        {
            GUILayout.Horizontal();
            GUILayout.FlexiSpace();

            // The three flag buttons share one style, so its textures must be swapped before each
            // ToggleButton call or every flag would draw with the last one's images.
            SetLanguageButtonTextures(danishFlag);
            // isActive reflects the current language so that flag shows as selected; a true result
            // switches the language.
            bool isActive = (LocalizationManager.language == "Danish");
            if (GUILayout.ToggleButton(ref isActive, "", languageButton))
                LocalizationManager.language = "Danish";
            GUILayout.Space(6);

            SetLanguageButtonTextures(englishFlag);
            isActive = (LocalizationManager.language == "English");
            if (GUILayout.ToggleButton(ref isActive, "", languageButton))
                LocalizationManager.language = "English";
            GUILayout.Space(6);

            SetLanguageButtonTextures(germanFlag);
            isActive = (LocalizationManager.language == "German");
            if (GUILayout.ToggleButton(ref isActive, "", languageButton))
                LocalizationManager.language = "German";
            GUILayout.Space(6);

            GUILayout.End();
        }
        GUILayout.EndWindow();
    }
		
    /// <summary>
    /// Lower-cases both sides before comparing, so "ab12" matches a stored "AB12"; an empty list
    /// rejects every key.
    /// </summary>
    bool LicenceIsValid(string licence)
    {
        string s;
        foreach (var o in validLicences) {
            s = (string)o;
            if ((licence.ToLower() == s.ToLower())) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Index 0 serves onNormal and hover, index 1 serves both active-hover states, and index 2
    /// serves normal. An array of the wrong length is logged, and the style keeps whatever textures
    /// it held before.
    /// </summary>
    void SetLanguageButtonTextures(Texture[] textures)
    {
        if (textures.Length == 3)
        {
            languageButton.onNormal.background = textures[0];
            languageButton.hover.background = textures[0];
            languageButton.activeHover.background = textures[1];
            languageButton.onActiveHover.background = textures[1];
            languageButton.normal.background = textures[2];
        }
        else
        {
            Debug.LogError("texture array must be of length 3, was: "+textures.Length);
        }
    }

    /// <summary>
    /// Clears the typed name and the loader's profile, save and single-mission flag, so the next
    /// page starts without a previous choice. The Unity object test is false when the loader is
    /// missing or destroyed.
    /// </summary>
    bool BackToMainButton()
    {
        bool clicked = false;
        Rect backRect = new Rect(861, 135, 71, 22);
        clicked = GUI.ActionButton(backRect, Local.GUI["BackToMainMenu"], backButton);
        if (clicked)
        {
            menuPlace = MenuPlace.mainMenu;
            characterName = "";

            if (MissionLoader.get)
            {
                MissionLoader.get.currentProfile = null;
                MissionLoader.get.currentSave = "";
                MissionLoader.get.singleMission = false;
            }
        }
        
        return clicked;
    }

    /// <summary>
    /// Opens the 833x566 page window at (101, 166) in the centred area and draws its separator at
    /// (30, 524) only when the window opens. Callers call EndBackground whether or not it opened.
    /// </summary>
    bool BeginBackground(GUIContent caption)
    {
        bool ret;
        Rect rect = new Rect(101, 166, 833, 566);

        ret = GUI.BeginWindow(rect, caption, missionBackground);
        if (ret)
        {
            Rect line1 = new Rect(217 - 187, 690 - 166, 764, 2);
            GUI.Box(line1, "", seperatorLine);
        }
        return ret;
    }

    void EndBackground()
    {
        GUI.EndWindow();
    }

    /// <summary>
    /// When selected, the button is drawn first, so the text and photo render on top of it;
    /// otherwise it is drawn last, over them. Either way the result is the button's click.
    /// </summary>
    bool DrawPlayerBox(Rect r, GUIContent info1, GUIContent info2, Texture photo, bool selected)
    {
        bool retActive = false;

        if (selected)
        {
            retActive = GUI.ActionButton(r, "", characterSelectionBox);
        }
        GUI.PushClip(r);
        {
            // Both labels start at (18, 18) inside the box; the second is limited to 124 px so it
            // ends above the line at y 145.
            Rect rInfo1 = new Rect(18, 18, r.width - 36, 197);
            GUI.Label(rInfo1, info1, smallText);
            Rect rInfo2 = new Rect(18, 18, r.width - 36, 124);
            GUI.Label(rInfo2, info2, smallText);
            Rect line1 = new Rect(17, 145, 326, 2);
            GUI.Box(line1, "", seperatorLine);

            Vector2 photoPos = new Vector2(240, 155);
            // The photo is placed below the separator line, inside the box's clip.
            GUI.DrawIcon(photoPos, photo);
        }
        GUI.PopClip();

        if (!selected)
        {
            retActive = GUI.ActionButton(r, "", characterSelectionBox);
        }

        return retActive;
    }

    bool DoNewProfile(Event e)
    {
        GUI.DrawAspectTexture(background, 4f / 3, true);

        CenterView("");
        if (BeginBackground(Local.GUI["NewProfile"]))
        {
            Rect rText = new Rect(30, 463, 762, 48);
            Rect rTextField = new Rect(30, 421, 263, 23);
            Rect rName = new Rect(300, 421, 222, 23);
            Rect rContinue = continueRect;

            GUI.Label(rText, Local.GUI["CreateGameText"], medText);
            GUI.Label(rTextField, Local.GUI["Game"], largeText);
            // Blinking caret: at Time.time 1.7, 1.7*2%2 = 1.4 floors to 1 and shows "|"; at 1.3 it
            // gives 0.6, which floors to 0 and shows no caret, so the caret toggles every half
            // second.
            GUI.Label(rName, characterName + (Mathf.Floor(Time.time * 2 % 2) != 0 ? "|" : ""), editField);
            
            // Names made only of spaces count as empty. An existing name is allowed in single
            // mission, because that path never stores the profile.
            bool nameExists = GameProfile.GetProfileList().Contains(characterName);
            bool canContinue = (characterName.Replace(" ", "") != "") && (!nameExists || MissionLoader.get.singleMission);
            // The label explains why the button is disabled: an empty name shows
            // ProfileNameInvalid, and a taken name shows ProfileNameExists.
            if (GUI.ActionButton(rContinue,
                canContinue ? Local.GUI["CreateGame"]
                : !nameExists ? Local.GUI["ProfileNameInvalid"]
                : Local.GUI["ProfileNameExists"], 
                canContinue ? mmButton : mmButtonDis))
            {
                CreateNewProfile();
            }

            Rect rFemale = new Rect(30, 110, 367, 296);
            // A click changes anything only when switching gender, and then it replaces the typed
            // name with the new gender's default.
            if (DrawPlayerBox(rFemale, Local.GUI["FemaleInfo1"], Local.GUI["FemaleInfo2"], femalePhoto, !male))
            {
                if (male)
                {
                    male = false;
                    characterName = Local.STR["DefaultFemaleName"];
                }
            }

            Rect rMale = new Rect(428, 110, 367, 296);
            if (DrawPlayerBox(rMale, Local.GUI["MaleInfo1"], Local.GUI["MaleInfo2"], malePhoto, male))
            {
                if (!male)
                {
                    male = true;
                    characterName = Local.STR["DefaultMaleName"];
                }
            }
        }
        EndBackground();

        BackToMainButton();

        GUI.PopClip();

        return true;
    }

    void CreateNewProfile()
    {
        if (characterName.Replace(" ", "") != "")
        {
            bool nameExists = GameProfile.GetProfileList().Contains(characterName);
            if (!nameExists || MissionLoader.get.singleMission)
            {
                GameProfile profile = new GameProfile(characterName, male);
                MissionLoader.get.currentProfile = profile;
                // A normal game registers the name and writes its first save; single mission skips
                // storage entirely.
                if (!MissionLoader.get.singleMission)
                {
                    GameProfile.AddProfile(characterName);
                    profile.SaveProfile(Local.STR["FirstSave"]);

                    MissionLoader.get.currentSave = Local.STR["FirstSave"];
                }
                else
                {
                    // Needs at least two mission prefabs: the first is made unavailable and the
                    // second available.
                    profile.SetMissionAvailability(MissionLoader.get.missionPrefabs[0].name, false);
                    profile.SetMissionAvailability(MissionLoader.get.missionPrefabs[1].name, true);
                }

                menuPlace = MenuPlace.chooseMission;
            }
        }
    }

    public bool DoMissionSelector(GameProfile profile)
    {
        CenterView("");
        BeginBackground(Local.GUI["ChooseMission"]);
        {
            Rect lineRect = new Rect(30, 251, 254, 251);
            if (GUILayout.BeginFixedWindow(lineRect, "", GUISkin.none, GUILayout.Spacing(7)))
            {
                for (int j = 0; j < MissionInfo.missions.Count; j++)
                {
                    bool isAvailable = profile.IsAvailable(((MissionInfo)MissionInfo.missions[j]).id);
                    // The toggle shows as on only for the mission already chosen.
                    selected = (selectedMission == j);
                    if (GUILayout.ToggleButton(
                        ref selected,
                        ((MissionInfo)MissionInfo.missions[j]).title,
                        isAvailable ? loadButton : loadButtonDis))
                    {
                        // Clicks on unavailable missions are ignored, so selectedMission can only
                        // point at an available one.
                        if (isAvailable)
                        {
                            selectedMission = j;
                            MissionLoader.get.currentMissionInfo = (MissionInfo)MissionInfo.missions[j];
                            s_ArticleScrollPos = Vector2.zero;
                        }
                    }
                }
            }
            GUILayout.EndWindow();

            Article article = null;
            // "" stands for no selection; it is only used when a mission is chosen.
            string id = selectedMission == -1 ? "" : ((MissionInfo)MissionInfo.missions[selectedMission]).id;
            if (selectedMission != -1)
            {
                // When the profile has an article for this mission, the article is shown instead
                // of the description and Start button.
                article = profile.GetMissionArticle(id);
                if (article == null)
                {
                    Rect rTitle = new Rect(314, 479, 486, 30);
                    GUI.Label(rTitle, ((MissionInfo)MissionInfo.missions[selectedMission]).title, medText);
                    Rect rDesc = new Rect(314, 100, 476, 389);
                    GUI.Label(rDesc, ((MissionInfo)MissionInfo.missions[selectedMission]).description, missionDesc);

                    if (GUI.ActionButton(continueRect, Local.GUI["StartMission"], mmButton))
                    {
                        // Disabling the component stops Update; the loading page is drawn from the
                        // next GUI pass.
                        enabled = false;
                        menuPlace = MenuPlace.loading;
                    }
                }
                else
                {
                    Rect rBox = new Rect(310, 63, 510, 440);
                    Rect rView = new Rect(0, 0, 478, 704);
                    // The content is 704 px tall inside a 440 px box, so the article scrolls
                    // vertically.
                    if (GUI.BeginScrollView(rBox, ref s_ArticleScrollPos, rView))
                    {
                        article.Draw(Vector2.zero, profile.GetMissionArticleType(id));
                    }
                    GUI.EndScrollView();
                }
            }
        }
        EndBackground();

        BackToMainButton();

        GUI.PopClip();
        return false;
    }

    public bool DoChooseMission()
    {
        GUI.DrawAspectTexture(background, 4f / 3, true);

        DoMissionSelector(MissionLoader.get.currentProfile);

        return true;
    }

    /// <summary>
    /// Needs selectedMission to be a chosen mission, because it indexes MissionInfo.missions
    /// directly. Each pass that draws this page also calls LoadMissionQuick.
    /// </summary>
    public bool DoLoading()
    {
        GUI.DrawAspectTexture(background, 4f / 3, true);

        CenterView("");
        
        Rect backgroundRect = new Rect(147, 102, 732, 620);
        GUI.Box(backgroundRect, ((MissionInfo)MissionInfo.missions[selectedMission]).title, TextScroller.get.backgroundBox);
        
        Rect separatorRect = new Rect(179, 690, 674, 2);
        GUI.Box(separatorRect, "", TextScroller.get.seperatorLine);
        Rect innerBoxRect = new Rect(180, 196, 674, 487);
        GUI.Box(innerBoxRect, "", TextScroller.get.innerBox);
        Rect descRect = new Rect(280, 219, 478, 420);
        GUI.Label(descRect, ((MissionInfo)MissionInfo.missions[selectedMission]).description, missionDesc);
        
        Rect ldRect = new Rect(362, 140, 300, 36);
        GUI.Label(ldRect, Local.GUI["Loading"], mmButton);
       
        GUI.PopClip();

        MissionLoader.get.LoadMissionQuick(selectedMission);
        
        return false;
    }

    public void SetPlace(MenuPlace place)
    {
        menuPlace = place;
    }


    /// <summary>
    /// The load page: the saved profiles on the left, the saves of the chosen one on the right. The
    /// chosen save is loaded into MissionLoader and the mission choice opens. A save whose data was
    /// blanked by DeleteProfile is shown disabled.
    /// </summary>
    bool DoLoadProfile()
    {
        GUI.DrawAspectTexture(background, 4f / 3, true);

        CenterView("");
        if (BeginBackground(Local.GUI["LoadProfile"]))
        {
            // Keeps the string comparisons and the != "" test below from meeting null.
            if (characterName == null)
            {
                characterName = "";
            }

            Rect profileRect = new Rect(30, 110, 367, 401);
            if (GUILayout.BeginFixedWindow(profileRect, "", loadGameList, GUILayout.Spacing(7)))
            {
                foreach (string profileName in GameProfile.GetProfileList())
                {
                    selected = (characterName == profileName);
                    if (GUILayout.ToggleButton(ref selected, profileName, loadButton))
                    {
                        characterName = profileName;
                        // Switching profile drops the save chosen under the previous profile.
                        selectedSave = "";
                        loadScrollPos = Vector2.zero;
                    }
                }
            }
            GUILayout.EndWindow();

            if (characterName != "")
            {
                Rect saveRect = new Rect(428, 110, 367, 401);
                if (GUILayout.BeginFixedWindow(saveRect, "", loadGameList))
                {
                    if (GUILayout.BeginScrolling(ref loadScrollPos))
                    {
                        foreach (string savePath in GameProfile.GetSaveGameList(characterName))
                        {
                            // The directory name is both the button label and the key later passed
                            // to LoadProfile.
                            string save = Utilities.GetDirectoryName(savePath);
                            // A save counts as valid only when its settings entry in PlayerPrefs
                            // is non-empty.
                            bool valid = PlayerPrefs.GetString(savePath + "/settings.gcp") != "";
                            selected = (selectedSave == save);
                            // The && valid guard means clicking an invalid save never selects it.
                            if (GUILayout.ToggleButton(ref selected, save, valid ? loadButton : loadButtonDis) && valid)
                            {
                                selectedSave = save;
                            }
                        }
                    }
                    GUILayout.EndScrolling();
                }
                GUILayout.EndWindow();
            }

            // Loading needs both a profile and a save.
            bool canLoad = characterName != "" && selectedSave != null && selectedSave != "";
            if (GUI.ActionButton(continueRect, Local.GUI["LoadProfile"], canLoad ? mmButton : mmButtonDis) && canLoad)
            {
                // The profile is rebuilt from the chosen save and handed to MissionLoader before
                // the mission page opens.
                GameProfile profile = new GameProfile(characterName);
                profile.LoadProfile(selectedSave);
                MissionLoader.get.currentProfile = profile;
                MissionLoader.get.currentSave = selectedSave;
                menuPlace = MenuPlace.chooseMission;
            }
        }
        EndBackground();

        BackToMainButton();

        GUI.PopClip();

        return true;
    }

}
