/*
 * Each test starts The Checkpoint from the menu through the shared base, drives it only by clicks,
 * keys, mouse moves and engine time, and then reads the result from the drawn controls, the
 * mission manager's game mode and events, the conversation globals, the camera and the player.
 * TalkToSamira and the panel helpers are shared by several tests. A talk is opened by clicking
 * near Samira's label and is ended by clicking the goodbye line and running three seconds. Globals
 * are written straight into the conversation manager's table to set the bars, the level and the
 * trust meter's temperature.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// The in-mission screen: the HUD, the game menu, the map, mission events and score, props,
/// the repeated missions and the radar and trust meter, in The Checkpoint started from the menu.
public class HudTests : GameTest
{
	/// A click on Samira: the journalist walks up to her and they talk.
	static void TalkToSamira()
	{
		// Unlike the base's ClickNametag, this clicks 40 pixels off the label rather than 5 and
		// waits a fixed five seconds instead of polling, so the walk up to her must finish in that
		// time.
		Rect name = Control("Samira").rect;
		GUIHost.Click(new Vector2(name.x + name.width / 2, name.y - 40));
		Run(5);
		Assert.Equal(GameMode.TALKING, MissionManager.gameMode);
	}

	/// <summary>
	/// Writes through this table show on the HUD, as the bar and trust meter tests rely on.
	/// </summary>
	static Hashtable Globals { get { return ConversationManager.get.globalVariables; } }

	[Fact]
	public void TheHudButtonsOpenTheirScreens()
	{
		StartMission();
		// The assertion takes screen y as growing upward: a button at the top of the 768-pixel
		// screen has y above 700.
		Assert.True(Control("MENU").rect.y > 700 && Control("HELP").rect.xMax < 300, "the menu buttons sit at the top left");
		Click("MENU");
		Assert.Equal(GameMode.MENU, MissionManager.gameMode);
		Assert.True(OnScreen("Return to game"));
		Click("Return to game");
		Click("NOTEBOOK");
		Assert.Equal(GameMode.NOTEBOOK, MissionManager.gameMode);
		Assert.True(OnScreen("Quotes"));
		Key("escape");
		Click("MAP");
		Assert.True(OnScreen("You"));
		Click("Close");
		Click("HELP");
		// Help puts the game in BACKGROUND and hides the HUD buttons, which the MENU check below
		// confirms.
		Assert.Equal(GameMode.BACKGROUND, MissionManager.gameMode);
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("How to play"));
		Assert.False(OnScreen("MENU"));
		NoErrors();
	}

	[Fact]
	public void TheBarsAndTheScoreShowTheGlobalsAndTheScoreKeeper()
	{
		StartMission();
		// The mission start already counts one of the three points.
		Assert.True(OnScreen("SCORE 01/03"), "the mission start scores at once");
		Assert.True(OnScreen("Level: Trainee"));
		// These values only show after the mission event and a frame; the same event raises the
		// score to 2.
		Globals["g_israeli_alignment"] = 5f;
		Globals["g_palestinian_alignment"] = 2.5f;
		Globals["g_player_level"] = 2.7f;
		MissionManager.get.FireMissionEvent("e_checkpoint_patients");
		Run(0.1f);
		Assert.True(OnScreen("Level: Reporter"));
		Assert.True(OnScreen("SCORE 02/03"));
		// Each bar is a box with its thumb starting at the share of ten.
		Assert.Contains(GUIHost.controls, c => c.kind == "box" && c.rect.y == 10 + 31 && c.rect.x == 10 + Mathf.Lerp(15, 128, 0.5f));
		// The bar for 2.5 has a share of 0.25, so its thumb lies at 10 + 15 + 0.25 × 113 = 53.25
		// with y 19; the bar for 5 gives 0.5, so 10 + 71.5 = 81.5 with y 41.
		Assert.Contains(GUIHost.controls, c => c.kind == "box" && c.rect.y == 10 + 9 && c.rect.x == 10 + Mathf.Lerp(15, 128, 0.25f));
	}

	[Fact]
	public void TheZoomAndRotateButtonsMoveTheCameraAndAClickOnThemDoesNotMoveThePlayer()
	{
		StartMission();
		PersCamera camera = PersCamera.get;
		Vector3 player = PersPlayer.get.transform.position, seen = camera.transform.position;
		// The text-less buttons are taken as the two rotate buttons in drawing order; one click on
		// the second turns the camera by a small angle under 0.01.
		GUIHost.Control[] rotate = GUIHost.controls.FindAll(c => c.kind == "button" && c.text == "").ToArray();
		ClickAt(rotate[1].rect);
		Assert.True(camera.angle > 0 && camera.angle < 0.01f);
		// Held down, the left button turns the camera at 0.2 radians a second.
		Input.SetMouse(new Vector2(rotate[0].rect.x + 16, rotate[0].rect.y + 8));
		Input.SetMouseButton(0, true);
		Run(1);
		Input.SetMouseButton(0, false);
		// Turning left from near 0 wraps the angle to just under 2π: one second at 0.2 gives about
		// 2π − 0.2, allowing 0.02 either way for frame timing.
		Assert.InRange(camera.angle, Mathf.PI * 2 - 0.22f, Mathf.PI * 2 - 0.18f);
		Rect zoom = GUIHost.controls.Find(c => c.kind == "scrollbar").rect;
		// A click at the scrollbar's left end, 8 pixels in from its edge, brings zoom to within
		// one of its minimum after three seconds; the camera moves, but the player does not,
		// because the click hit the HUD.
		GUIHost.Click(new Vector2(zoom.x, zoom.y + 8));
		Run(3);
		Assert.InRange(camera.zoom, camera.minZoom, camera.minZoom + 1);
		Assert.NotEqual(seen, camera.transform.position);
		Assert.Equal(player, PersPlayer.get.transform.position);

		// A click on the ground moves the player.
		GUIHost.Click(new Vector2(512, 200));
		Run(1);
		Assert.NotEqual(player, PersPlayer.get.transform.position);
	}

	/// The HUD's panels: their windows, drawn without a caption.
	static Rect[] Panels() { return GUIHost.controls.FindAll(c => c.kind == "window" && c.text == "").ConvertAll(c => c.rect).ToArray(); }

	/// <summary>
	/// The comparisons are strict, so rectangles that only share an edge, say a.xMax = b.xMin =
	/// 100, do not overlap.
	/// </summary>
	static bool Overlap(Rect a, Rect b) { return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax; }

	/// <summary>
	/// Checks the count, keeps each panel with positive size inside the 1024×768 screen, and
	/// requires every pair to be apart; the Equals test skips a panel compared with itself.
	/// </summary>
	static void AssertOnScreenApart(Rect[] panels, int count)
	{
		Assert.Equal(count, panels.Length);
		foreach (Rect r in panels)
		{
			Assert.True(r.width > 0 && r.height > 0 && r.x >= 0 && r.y >= 0 && r.xMax <= 1024 && r.yMax <= 768, "off screen: " + r);
			foreach (Rect other in panels)
				Assert.True(r.Equals(other) || !Overlap(r, other), r + " overlaps " + other);
		}
	}

	[Fact]
	public void TheHudPanelsLieOnScreenApartAndAClickOnThemDoesNotWalk()
	{
		StartMission();
		// Four caption-less windows are drawn while playing, and three during the talk below.
		AssertOnScreenApart(Panels(), 4);
		Vector3 player = PersPlayer.get.transform.position;
		// A click on the score panel must be taken by the HUD and not become a walk target.
		ClickAt(Control("SCORE 01/03").rect);
		Run(1);
		Assert.Equal(player, PersPlayer.get.transform.position);

		TalkToSamira();
		AssertOnScreenApart(Panels(), 3);
		// During the talk, the control with Samira's name must stay clear of the first question
		// and the end button and must lie inside one of the panels.
		Rect trust = Control("Samira").rect, question = GUIHost.controls.Find(c => c.text.StartsWith("You are the reporter?")).rect;
		Assert.False(Overlap(trust, question) || Overlap(trust, Control("End conversation").rect));
		Assert.Contains(Panels(), r => r.Contains(new Vector2(trust.x, trust.y)));
	}

	[Fact]
	public void KeysOpenAndCloseTheScreensFreezingTimeAndSetTheVolume()
	{
		StartMission();
		Key("n");
		Assert.Equal(GameMode.NOTEBOOK, MissionManager.gameMode);
		// Opening the notebook or the map sets timeScale to 0, and closing them sets it back to 1.
		Assert.Equal(0, Time.timeScale);
		Key("escape");
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.Equal(1, Time.timeScale);
		PersCamera.get.angle = 1;
		Key("m");
		Assert.Equal(GameMode.MINIMAP, MissionManager.gameMode);
		Assert.Equal(0, Time.timeScale);
		// Opening the map also resets the camera angle that was set to 1 just before.
		Assert.Equal(0, PersCamera.get.angle);
		Key("escape");
		Assert.Equal(1, Time.timeScale);
		Click("MENU");
		Key("escape");
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.False(PersPlayer.get.Disabled);

		// Each key moves the volume by 0.2 from 1: two page downs give 0.6 and one page up gives
		// 0.8, compared to three decimals.
		Key("page down");
		Key("page down");
		Assert.Equal(0.6f, AudioListener.volume, 3);
		Key("page up");
		Assert.Equal(0.8f, AudioListener.volume, 3);
	}

	[Fact]
	public void TheGameMenuSetsVolumeAndQualityReturnsAndAbortsToTheMenu()
	{
		StartMission();
		Click("MENU");
		Rect slider = GUIHost.controls.Find(c => c.kind == "slider").rect;
		// A click a quarter of the way along the slider gives 0.25, and that value is also stored
		// under AudioVolume; the default of 1 would fail the check if nothing were saved.
		GUIHost.Click(new Vector2(slider.x + slider.width / 4, slider.y + 8));
		Run(0.1f);
		Assert.Equal(0.25f, AudioListener.volume, 3);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("AudioVolume", 1), 3);
		Click("Beautiful");
		Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);
		// The quality choice also sets the number of random walkers, and only the chosen toggle is
		// drawn as on.
		Assert.Equal(25, NPCManager.get.maxRandomWalkers);
		Assert.Contains(GUIHost.controls, c => c.text == "Beautiful" && c.on);
		Assert.DoesNotContain(GUIHost.controls, c => c.text == "Good" && c.on);
		Click("Return to game");
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.False(PersPlayer.get.Disabled);
		Click("MENU");
		Click("Quit to main menu");
		Run(1);
		Assert.Equal(" loader", Application.loadedLevelName);
	}

	[Fact]
	public void MissionEventsReachTheirListenersOnceAtTheirTimeOrAfterTheConversation()
	{
		StartMission();
		Assert.True(MissionManager.get.EventFired("s_MissionStart"));
		Assert.False(MissionManager.get.EventFired("e_checkpoint_patients"));
		MissionManager.get.FireMissionEvent("flashNotebook");
		Assert.True(OverlayGUI.flashNotebook);
		// Firing the same event twice scores it once: 1 from the start plus 1 gives 2 of 3.
		MissionManager.get.FireMissionEvent("e_checkpoint_patients");
		MissionManager.get.FireMissionEvent("e_checkpoint_patients");
		Assert.True(MissionManager.get.EventFired("e_checkpoint_patients"));
		Assert.Equal(2, MissionScoreKeeper.get.currentScore);
		Assert.Equal(3, MissionScoreKeeper.get.totalScore);

		// A timed event waits its time, and the time stands still in the notebook.
		MissionManager.get.FireTimedMissionEvent("flashMap", 2);
		// At 1.5 seconds e_soon (due at 1) has fired and flashMap (due at 2) has not; two seconds
		// in the frozen notebook add no game time, and one more second reaches 2.5, so flashMap
		// then fires.
		MissionManager.get.FireTimedMissionEvent("e_soon", 1);
		Run(1.5f);
		Assert.True(MissionManager.get.EventFired("e_soon"));
		Key("n");
		Run(2);
		Assert.False(OverlayGUI.flashMap);
		Key("escape");
		Run(1);
		Assert.True(OverlayGUI.flashMap);

		// A listener of a due timed event schedules the next one; the other due event still fires.
		int firsts = 0;
		// The counter makes the listener schedule e_second only once, although it stays subscribed
		// for the rest of the test; e_second then waits its own second after e_first.
		MissionManager.get.MissionEvent += delegate (object sender, string name) { if (name == "e_first" && ++firsts == 1) MissionManager.get.FireTimedMissionEvent("e_second", 1); };
		MissionManager.get.FireTimedMissionEvent("e_first", 1);
		MissionManager.get.FireTimedMissionEvent("e_other", 1);
		Run(1.5f);
		Assert.Equal(1, firsts);
		Assert.True(MissionManager.get.EventFired("e_other"));
		Run(1);
		Assert.True(MissionManager.get.EventFired("e_second"));

		// A delayed event waits for the end of the conversation.
		TalkToSamira();
		// A delayed event is held while talking and fires only after the goodbye and the three
		// seconds that end the talk.
		MissionManager.get.FireMissionEventDelayed("e_later");
		Run(1);
		Assert.False(MissionManager.get.EventFired("e_later"));
		Click("Goodbye. I will come back when the line has moved.");
		Run(3);
		Assert.True(MissionManager.get.EventFired("e_later"));
	}

	[Fact]
	public void TheMapShowsTheContactsTheMissionsPlacesAndThePlayerUntilClosed()
	{
		StartMission();
		Key("m");
		Assert.Contains(GUIHost.controls, c => c.image == "City map");
		Assert.True(OnScreen("You"));
		Assert.True(OnScreen("Samira"));
		Assert.True(OnScreen("Karim"), "a dealer with a conversation is on the map");
		// The place names are read from the localized table, so these checks do not depend on the
		// English text.
		Assert.True(OnScreen(Local.STR["MAPHotel"]));
		Assert.False(OnScreen(Local.STR["MAPCheckpoint"]), "an entry hidden in this mission");
		// The player's label sits where the player stands on the map: the middle of the screen, 4 units
		// (of the map's 80 across 1024 pixels) below it.
		Rect you = Control("You").rect;
		Assert.Equal(512, you.x, 1);
		// The label is 4 × 1024 / 80 = 51.2 pixels below the middle, so y is 384 − 51.2 = 332.8,
		// checked to one decimal.
		Assert.Equal(384 - 4 * 1024 / 80f, you.y, 1);
		Click("Close");
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.False(OnScreen("You"));

		((ConversationAgent)GameObject.Find("Samira").GetComponent(typeof(ConversationAgent))).isAvailableForConversation = false;
		Click("MAP");
		Assert.False(OnScreen("Samira"));
		Assert.True(OnScreen("You"));
	}

	[Fact]
	public void HoveringAPropTintsItAndAClickSetsItsGlobalAndFiresItsSignal()
	{
		StartMission();
		GameObject prop = GameObject.Find("Notice board");
		Assert.Equal(2, GUIHost.controls.FindAll(c => c.text == Local.STR["PropNoticeBoard"]).Count);
		Material material = prop.renderer.material;
		Color before = material.GetColor("_Color");
		// The mouse is placed on the screen point one unit above the prop's position.
		Vector3 p = Camera.main.WorldToScreenPoint(prop.transform.position + Vector3.up);
		Input.SetMouse(new Vector2(p.x, p.y));
		Run(0.5f);
		Assert.True(material.GetColor("_Color").g < before.g, "the hovered prop is tinted");
		Input.SetMouse(new Vector2(900, 100));
		Run(0.1f);
		Assert.Equal(before, material.GetColor("_Color"));

		Vector3 player = PersPlayer.get.transform.position;
		GUIHost.Click(new Vector2(p.x, p.y));
		Run(1);
		// The stored value must be a float 1, because it is compared as an object.
		Assert.Equal(1f, Globals["g_read_notices"]);
		Assert.True(MissionManager.get.EventFired("e_read_notices"));
		// The click on the prop must not move the player.
		Assert.Equal(player, PersPlayer.get.transform.position);
	}

	[Fact]
	public void TheRepeatedMissionGivesTheDealersTheirScriptsAndPlacesAndStartsItsObjects()
	{
		StartMission();
		GrindingManager grinding = Find<GrindingManager>();
		ConversationAgent dealer = (ConversationAgent)GameObject.Find("PalestinianDealer").GetComponent(typeof(ConversationAgent));
		// The dealers hold the same script instances as the repeated mission's second entry.
		Assert.Same(grinding.mission2.palestinianScript, dealer.dialogue);
		Assert.True(dealer.dialogueActive);
		Assert.Same(grinding.mission2.israeliScript, ((ConversationAgent)GameObject.Find("IsraeliDealer").GetComponent(typeof(ConversationAgent))).dialogue);

		string[] events = { "gr_palestine1", "gr_palestine2", "gr_israeli1", "gr_israeli2", "gr_serial[1][2]" };
		// Each event instantiates its clone at once, but the clone's start event fires only after
		// a frame.
		string[] names = { "CheckpointPalestine1", "CheckpointPalestine2", "CheckpointIsraeli1", "CheckpointIsraeli2", "Serial1b" };
		for (int i = 0; i < events.Length; i++)
		{
			MissionManager.get.FireMissionEvent(events[i]);
			Assert.NotNull(GameObject.Find(names[i] + "(Clone)"));
			Assert.False(MissionManager.get.EventFired("s_" + names[i] + "Start"));
			Run(0.1f);
			Assert.True(MissionManager.get.EventFired("s_" + names[i] + "Start"), names[i]);
		}
		MissionManager.get.FireMissionEvent("gr_serial[1][3]");
		MissionManager.get.FireMissionEvent("gr_serial[7][1]");
		MissionManager.get.FireMissionEvent("gr_serial1");
		// The count covers every message logged so far that contains serial, so the five events
		// above must have logged none and these three must give three in all.
		Assert.Equal(3, Debug.messages.FindAll(m => m.Contains("serial")).Count);
	}

	[Fact]
	public void TheRadarShowsTheTalkableAgentsWhilePlaying()
	{
		StartMission();
		// The radar is built by hand: a mouse manager, a camera, and a child screen with the
		// radar, a renderer and a particle emitter with one dot per agent shown, three at the
		// start.
		new GameObject("MouseManager").AddComponent(typeof(MouseManager));
		GameObject radarCamera = new GameObject("Radar camera");
		radarCamera.AddComponent(typeof(Camera));
		GameObject screen = new GameObject("Radar screen");
		screen.transform.parent = radarCamera.transform;
		screen.AddComponent(typeof(Radar));
		screen.AddComponent(typeof(MeshRenderer));
		ParticleEmitter dots = (ParticleEmitter)screen.AddComponent(typeof(ParticleEmitter));
		Run(0.1f);
		Assert.Equal(3, dots.particleCount);

		// A dealer left without a conversation drops off the radar once the talk ends.
		ConversationAgent dealer = (ConversationAgent)GameObject.Find("IsraeliDealer").GetComponent(typeof(ConversationAgent));
		dealer.conversationPartI.conversationScript = null;
		// After the dealer's script is removed and its conversations are rebuilt, it disappears
		// from the radar only once the talk ends, going from 3 dots to 2.
		dealer.BuildConversationArray();
		TalkToSamira();
		Assert.False(radarCamera.active, "the radar is hidden in a conversation");
		Click("Goodbye. I will come back when the line has moved.");
		Run(3);
		Assert.True(radarCamera.active);
		Assert.Equal(2, dots.particleCount);
		NoErrors();
	}

	[Fact]
	public void TheTrustMeterShowsTheTemperatureEachGuiPass()
	{
		StartMission();
		GameObject meter = new GameObject("Trust meter");
		meter.AddComponent(typeof(GUIText));
		meter.AddComponent(typeof(TrustMeter));
		Run(0.1f);
		// Before g_temp is set the meter shows 0, and each later frame shows the current value.
		Assert.Equal("Temp: 0", meter.guiText.text);
		Globals["g_temp"] = 3f;
		Run(0.1f);
		Assert.Equal("Temp: 3", meter.guiText.text);

		TalkToSamira();
		// During a talk a second line shows the talk's value, 0 at first and 1 after the question;
		// after the talk only the first line remains.
		Assert.Equal("Temp: 3\nTillid: 0", meter.guiText.text);
		Click("What does a morning at the checkpoint look like for you?");
		Assert.Equal("Temp: 3\nTillid: 1", meter.guiText.text);
		Click("Let me ask something else.");
		Click("Goodbye. I will come back when the line has moved.");
		Run(3);
		Assert.Equal("Temp: 3", meter.guiText.text);
		NoErrors();
	}
}
