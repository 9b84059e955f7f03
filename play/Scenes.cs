/*
 * Registers the game's three levels and the assets their scripts load from Resources, then starts
 * at level 0. Start resets the engine, runs Register and loads level 0. Register names each
 * level's builder and fills Resources, ending with MissionScene.Register. Intro and Menu run
 * later, when their level loads, and like MissionScene.Build they fill inactive objects and wake
 * them together with Placeholder.Activate.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// The levels the scripts load and the assets they load or reference, as the built game holds
/// them: 0 the intro, 1 " loader" (the menu), 2 the mission scene.
public static class Scenes
{
	/// <summary>
	/// In order, the six ids name the Missions/&lt;id&gt; prefabs the menu loads and the mis1 to
	/// mis6 photo slots; MissionScene.Contacts uses the same names.
	/// </summary>
	public static readonly string[] MissionIds = { "Embedded", "Checkpoint", "Muhammed", "Martyr", "KidnapMission", "EndGame" };

	/// A fresh engine with the game's levels and assets registered, at level 0.
	public static void Start()
	{
		// Reset comes before Register, and Register before LoadLevelNow, so level 0 loads with
		// every level and prefab already in place.
		Player.Reset();
		Register();
		Player.LoadLevelNow(0);
	}

	public static void Register()
	{
		Player.RegisterLevel(0, "intro", Intro);
		Player.RegisterLevel(1, " loader", Menu);

		GameObject stm = Placeholder.Object("SoundTrackManager", typeof(SoundTrackManager));
		SoundTrackManager soundTracks = Placeholder.Get<SoundTrackManager>(stm);
		soundTracks.introSound = Placeholder.Clip("Intro music", 35);
		soundTracks.mainmenuSound = Placeholder.Clip("Menu music", 120);
		soundTracks.debriefSound = Placeholder.Clip("Debrief music", 60);
		soundTracks.extroSound = Placeholder.Clip("Extro music", 90);
		soundTracks.creditsSound = Placeholder.Clip("Credits music", 120);
		Placeholder.Prefab("Managers/SoundTrackManager", stm);

		GameObject photos = Placeholder.Object("PhotoList", typeof(PhotoList));
		PhotoList photoList = Placeholder.Get<PhotoList>(photos);
		// Slot misN takes MissionIds[N-1] and gets six photos and one icon.
		photoList.mis1Photos = Photos(0); photoList.mis1Icon = Placeholder.Texture(MissionIds[0] + " icon");
		photoList.mis2Photos = Photos(1); photoList.mis2Icon = Placeholder.Texture(MissionIds[1] + " icon");
		photoList.mis3Photos = Photos(2); photoList.mis3Icon = Placeholder.Texture(MissionIds[2] + " icon");
		photoList.mis4Photos = Photos(3); photoList.mis4Icon = Placeholder.Texture(MissionIds[3] + " icon");
		photoList.mis5Photos = Photos(4); photoList.mis5Icon = Placeholder.Texture(MissionIds[4] + " icon");
		photoList.mis6Photos = Photos(5); photoList.mis6Icon = Placeholder.Texture(MissionIds[5] + " icon");
		photoList.slideshow = new Texture[8];
		// Eight slides, each 474 by 239, named Slide 1 to Slide 8.
		for (int i = 0; i < 8; i++) photoList.slideshow[i] = Placeholder.Texture("Slide " + (i + 1), 474, 239);
		Placeholder.Prefab("Settings/PhotoList", photos);

		// Runs last; it adds level 2 and the Missions/ prefabs that Menu loads by id.
		MissionScene.Register();
	}

	static Texture[] Photos(int mission)
	{
		Texture[] photos = new Texture[6];
		// Photo names count from 1, as in Embedded photo 1 to Embedded photo 6, each 269 by 185.
		// mission indexes MissionIds, so it must be 0 to 5.
		for (int i = 0; i < 6; i++) photos[i] = Placeholder.Texture(MissionIds[mission] + " photo " + (i + 1), 269, 185);
		return photos;
	}

	/// Level 0: the logo, the intro movie and the title.
	static void Intro()
	{
		GameObject camera = Placeholder.MainCamera();
		GameObject intro = Placeholder.Object("Intro", typeof(PlayIntro));
		PlayIntro playIntro = Placeholder.Get<PlayIntro>(intro);
		playIntro.syteVik = Placeholder.Texture("Logo", 512, 256);
		playIntro.globalConflicts = Placeholder.Texture("Title", 1024, 768);
		MovieTexture movie = new MovieTexture(33, 640, 480);
		movie.name = "Intro movie";
		playIntro.introMovie = movie;
		// The camera is woken before the intro object.
		Placeholder.Activate(camera, intro);
	}

	/// Level 1 " loader": the main menu and what it loads missions with.
	static void Menu()
	{
		GameObject camera = Placeholder.MainCamera();

		GameObject loader = Placeholder.Object("MissionLoader", typeof(MissionLoader));
		MissionLoader missionLoader = Placeholder.Get<MissionLoader>(loader);
		missionLoader.missionPrefabs = new GameObject[MissionIds.Length];
		for (int i = 0; i < MissionIds.Length; i++)
			missionLoader.missionPrefabs[i] = (GameObject)Resources.Load("Missions/" + MissionIds[i], typeof(GameObject));

		GameObject localization = Placeholder.Object("LocalizationManager", typeof(LocalizationManager));
		LocalizationManager lm = Placeholder.Get<LocalizationManager>(localization);
		lm.defaultMissionList = (Script)Resources.Load("English/MissionList", typeof(Script));
		lm.defaultHeadlineList = (Script)Resources.Load("English/HeadlineList", typeof(Script));
		lm.defaultStringTable = (Script)Resources.Load("English/Strings", typeof(Script));
		lm.defaultHelpText = (Script)Resources.Load("English/HelpText", typeof(Script));
		lm.defaultCredits = (Script)Resources.Load("English/Credits", typeof(Script));
		// The file table the editor saved in the scene with the manager's own context menu.
		typeof(LocalizationManager).GetMethod("BuildFileTable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lm, null);

		// The scroller and the main menu each get their own texture, both named Menu background.
		GameObject scroller = Placeholder.Object("TextScroller", typeof(TextScroller));
		Placeholder.Get<TextScroller>(scroller).background = Placeholder.Texture("Menu background", 1024, 768);

		GameObject menu = Placeholder.Object("MainMenu", typeof(MainMenu));
		MainMenu mainMenu = Placeholder.Get<MainMenu>(menu);
		mainMenu.skin = Placeholder.Skin("Menu skin");
		mainMenu.background = Placeholder.Texture("Menu background", 1024, 768);
		mainMenu.malePhoto = Placeholder.Texture("Male journalist", 100, 120);
		mainMenu.femalePhoto = Placeholder.Texture("Female journalist", 100, 120);
		// Each language gets three textures of 32 by 20.
		mainMenu.danishFlag = Placeholder.Flag("Danish");
		mainMenu.englishFlag = Placeholder.Flag("English");
		mainMenu.germanFlag = Placeholder.Flag("German");

		// Wakes the camera first, then the loader, the localization manager, the scroller and the
		// menu.
		Placeholder.Activate(camera, loader, localization, scroller, menu);
	}
}
