/*
 * Exercises the game's audio in play mode: all but the movie test enter the menu or the Checkpoint
 * mission, add sounds, zones or timeline steps, advance game time with Run, and then check named
 * AudioSource children for their clips, volumes and loop flags. Sound is the lookup every check
 * goes through, so a sound counts as present only while a child tagged "Sound" with that name
 * exists under its owner. ClickGround moves the player with the same screen click a user would
 * make, and Add places bare components at world points. The last test drives movie playback and
 * frame capture on disk inside a temporary working folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The sound library, the city's ambience, sound zones, movies, and the soundtrack in a mission.
public class SoundTests : GameTest
{
	/// The menu's path into the Checkpoint mission (level 2).
	/// The sound object of that name under the caller, or null.
	static AudioSource Sound(Component caller, string name)
	{
		// Only direct children are searched, and both the name and the "Sound" tag must match; the
		// first match is returned. Null means no such sound exists right now, which several tests
		// use to check that a finished sound was removed.
		foreach (Transform t in caller.transform)
			if (t.gameObject.name == name && t.gameObject.tag == "Sound") return (AudioSource)t.GetComponent(typeof(AudioSource));
		return null;
	}

	/// A click on the ground there: the player runs to it (walks with shift held).
	static void ClickGround(Vector3 point)
	{
		// WorldToScreenPoint gives pixel coordinates plus a depth in z; only x and y go to the
		// click, as a mouse position would.
		Vector3 s = Camera.main.WorldToScreenPoint(point);
		GUIHost.Click(new Vector2(s.x, s.y));
		// The tenth of a second lets the click be handled before the caller goes on.
		Run(0.1f);
	}

	static T Add<T>(string name, Vector3 position) where T : Component
	{
		// The object has no parent, so the given position is also its world position.
		GameObject go = new GameObject(name);
		go.transform.position = position;
		return (T)go.AddComponent(typeof(T));
	}

	[Fact]
	public void TheMenuTrackFadesOutOverTwoSecondsWhenAMissionStarts()
	{
		StartAtMenu();
		AudioSource music = (AudioSource)SoundTrackManager.get.GetComponent(typeof(AudioSource));
		Click("Play a mission");
		Click("Create game");
		Click("The Checkpoint");
		Assert.True(music.isPlaying);
		Assert.Equal(1f, music.volume);
		Click("Start mission");
		// 0.9 s into a fade from 1 over two seconds the volume should be near 1 − 0.9/2 = 0.55,
		// which the 0.4–0.6 range brackets; the clip is still the menu music.
		Run(0.9f);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal("Menu music", music.clip.name);
		Assert.InRange(music.volume, 0.4f, 0.6f);
		// At 2.1 s the fade is over and the source has been stopped, not just muted.
		Run(1.2f);
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void ThePlayersFootstepsRunOrWalkWithItAndStopWhenItArrives()
	{
		StartMission();
		AudioSource walk = Sound(PersPlayer.get, "PlayerWalk"), run = Sound(PersPlayer.get, "PlayerRun");
		Assert.Equal("PlayerWalk", walk.clip.name);
		Assert.Equal(0.5f, walk.volume);
		Assert.Equal("PlayerRun", run.clip.name);
		Assert.Equal(0.6f, run.volume);
		Assert.True(walk.loop && run.loop);
		Assert.False(walk.isPlaying || run.isPlaying);

		ClickGround(new Vector3(-4, 0, -2));
		Run(1);
		// A plain click makes the player run, so only the run loop plays.
		Assert.True(run.isPlaying);
		Assert.False(walk.isPlaying);
		// Shift is held only around the click, and the walk loop still plays a second later, so
		// the choice is made when the click is handled.
		Input.HoldKey(KeyCode.LeftShift, true);
		ClickGround(new Vector3(4, 0, -4));
		Input.HoldKey(KeyCode.LeftShift, false);
		Run(1);
		Assert.True(walk.isPlaying);
		Assert.False(run.isPlaying);
		// Five more seconds let the player arrive, and both loops must then be stopped.
		Run(5);
		Assert.False(walk.isPlaying || run.isPlaying);
	}

	[Fact]
	public void TheAmbienceFollowsTheCameraFromTheDesertIntoEitherQuarter()
	{
		StartMission();
		AudioSource pal = Sound(SoundManager.get, "PalestinianCityAmbience"), desert = Sound(SoundManager.get, "DesertAmbience"), isr = Sound(SoundManager.get, "IsraeliCityAmbience");
		Assert.True(pal.isPlaying && desert.isPlaying && isr.isPlaying && pal.loop && desert.loop && isr.loop);
		// At the start only the desert ambience is heard, at 0.6.
		Assert.Equal(new float[] { 0, 0.6f, 0 }, new float[] { pal.volume, desert.volume, isr.volume });

		ClickGround(new Vector3(-5, 0, -4));
		Run(10);
		// The camera has followed the player to x = −5, where the Palestinian ambience rises to
		// 0.4 and the desert drops to 0.3.
		Assert.Equal(-5, Camera.main.transform.position.x, 2);
		Assert.Equal(0.4f, pal.volume, 3);
		Assert.Equal(0.3f, desert.volume, 3);
		Assert.Equal(0, isr.volume);

		ClickGround(new Vector3(15, 0, -4));
		Run(12);
		// At x = 15 only the Israeli ambience is heard, at 0.8.
		Assert.Equal(new float[] { 0, 0, 0.8f }, new float[] { pal.volume, desert.volume, isr.volume });
	}

	static PlaySoundAction Queue(NPC npc, SoundMode mode, string soundName)
	{
		// The step is a component on the NPC's own object; mode and name are set before it is
		// queued so they are in place when the queue reaches it.
		PlaySoundAction action = (PlaySoundAction)npc.gameObject.AddComponent(typeof(PlaySoundAction));
		action.soundMode = mode;
		action.soundName = soundName;
		npc.AddToQueue(action);
		return action;
	}

	[Fact]
	public void ATimelinePlaysOnceLoopsAndStopsSoundsOnItsCharacter()
	{
		StartMission();
		ConversationAgent npc = (ConversationAgent)GameObject.Find("Samira").GetComponent(typeof(ConversationAgent));
		Queue(npc, SoundMode.PLAY, "Carannoyed");
		Run(0.2f);
		// The one-shot child is named after the library entry, not after its clip.
		AudioSource once = Sound(npc, "Carannoyed");
		Assert.Equal("Horn short", once.clip.name);
		Assert.Equal(0.7f, once.volume);
		Assert.True(once.isPlaying);
		Assert.False(once.loop);
		Run(0.5f);
		// The child is gone within 0.7 s, once its clip has ended.
		Assert.Null(Sound(npc, "Carannoyed"));

		// A step that waits for its sound holds the next step until the clip's length has passed.
		Queue(npc, SoundMode.PLAY, "Carannoyed").waitForSound = true;
		Queue(npc, SoundMode.LOOP, "Carrage");
		Run(0.3f);
		// 0.3 s on, the waiting PLAY step still holds back the LOOP step.
		Assert.Null(Sound(npc, "Carrage"));
		Run(3);
		AudioSource loop = Sound(npc, "Carrage");
		Assert.True(loop.isPlaying && loop.loop);
		Queue(npc, SoundMode.STOP, "Carrage");
		Run(0.1f);
		// STOP both stops the loop and removes its child within a tenth of a second.
		Assert.False(loop.isPlaying);
		Assert.Null(Sound(npc, "Carrage"));

		// A loop of a sound the library does not have plays nothing and the step ends.
		Queue(npc, SoundMode.LOOP, "Bus horn");
		Run(0.1f);
		NoErrors();
	}

	[Fact]
	public void AMissingSoundIsNoneAndASoundWithoutAClipGetsTheDefaultClip()
	{
		StartMission();
		foreach (AUXAudioSource aas in SoundManager.get.GetComponents(typeof(AUXAudioSource)))
			if (aas.soundName == "Carrage") aas.clip = null;
		SoundManager.get.PlaySound("Carrage", PersPlayer.get);
		Run(0.1f);
		AudioSource s = Sound(PersPlayer.get, "Carrage");
		Assert.Equal("Default sound", s.clip.name);
		Assert.Equal(1f, s.volume);
		Run(1);
		Assert.Null(Sound(PersPlayer.get, "Carrage"));
		// An unknown name yields no source and a length of zero rather than an error.
		Assert.Null(SoundManager.get.GetSound("Bus horn", PersPlayer.get));
		Assert.Equal(0, SoundManager.get.GetSoundLength("Bus horn"));
	}

	[Fact]
	public void GoingToTheArticleFadesOutRemovesEverySoundAndSilencesTheZones()
	{
		StartMission();
		SoundZone zone = Add<SoundZone>("Traffic", Vector3.zero);
		// A zone that would retrigger every half second shows that zones are silenced, not only
		// their current sounds removed.
		zone.defaultMinTime = zone.defaultMaxTime = 0.5f;
		zone.sounds = new AudioElement[] { new AudioElement { soundName = "Carannoyed" } };
		MissionManager.get.FireMissionEvent("e_article");
		Run(1);
		// One second after the signal the listener volume is near half, while the ambience still
		// plays.
		Assert.InRange(AudioListener.volume, 0.4f, 0.6f);
		Assert.True(Sound(SoundManager.get, "DesertAmbience").isPlaying);
		Run(1.2f);
		// By 2.2 s every sound-tagged object is gone and the listener is back to full volume.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Sound"));
		Assert.Equal(1f, AudioListener.volume);
		// Three more seconds, six zone periods, and the zone has still added nothing.
		Run(3);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Sound"));
	}

	[Fact]
	public void AWalkingCharactersFootstepsAreHeardOnlyInCutscenesAndEndWithTheWalk()
	{
		StartMission();
		ConversationAgent npc = (ConversationAgent)GameObject.Find("Samira").GetComponent(typeof(ConversationAgent));
		npc.AddToQueue(new WalkAction(new Vector3(0, 0, -8)));
		Run(0.5f);
		AudioSource steps = Sound(npc, "");
		Assert.Equal("Footsteps", steps.clip.name);
		Assert.True(steps.isPlaying && steps.loop);
		// Outside a cutscene the NPC's footsteps loop at zero volume.
		Assert.Equal(0, steps.volume);
		// Setting the mode directly makes the same walk audible, at a low volume between 0.02 and
		// 0.4.
		MissionManager.gameMode = GameMode.CUTSCENE;
		Run(3);
		Assert.InRange(steps.volume, 0.02f, 0.4f);
		Run(8);
		// Once the walk has ended the footsteps child is removed.
		Assert.Null(Sound(npc, ""));
	}

	static SoundZone Zone(Vector3 at)
	{
		SoundZone z = Add<SoundZone>("Zone", at);
		z.defaultRadius = 5;
		// The test expects 0.8 at 3 units, 0.4 at 10 (halfway through the fade from radius 5 to
		// max radius 15) and silence at 16.
		z.defaultMaxRadius = 15;
		z.defaultMinTime = z.defaultMaxTime = 1;
		// Weight 0 keeps "Carannoyed" from being chosen, so each pick is "Carangry".
		z.sounds = new AudioElement[] { new AudioElement { soundName = "Carannoyed", probability = 0 }, new AudioElement { soundName = "Carangry", probability = 3 } };
		return z;
	}

	[Fact]
	public void SoundZonesPlayTheirWeightedSoundsWithPausesFadingWithThePlayersDistance()
	{
		StartMission();
		Vector3 p = PersPlayer.get.transform.position;
		SoundZone near = Zone(p + new Vector3(3, 0, 0)), half = Zone(p + new Vector3(0, 0, 10)), far = Zone(p + new Vector3(16, 0, 0));
		PlaySound radio = Add<PlaySound>("Radio", p + new Vector3(0, 0, 5));
		radio.soundName = "Carangry";
		Run(0.5f);
		// In the first half second no zone has played yet; each waits its one-second pause first.
		Assert.Equal(0, near.transform.childCount);
		AudioSource s = Sound(radio, "Carangry");
		Assert.True(s.isPlaying && s.loop);
		Assert.Equal(0.6f, s.volume, 3);

		Run(1);
		Assert.Equal(0.8f, Sound(near, "Carangry").volume);
		Assert.True(Sound(near, "Carangry").isPlaying);
		Assert.Equal(0.4f, Sound(half, "Carangry").volume, 3);
		Assert.Equal(0, Sound(far, "Carangry").volume, 3);
		Run(1);
		// At 2.5 s the near zone's sound has ended and its next pause has begun.
		Assert.Equal(0, near.transform.childCount);
		Run(2);
		// By 4.5 s a new pick plays, again not the zero-weight sound.
		Assert.True(Sound(near, "Carangry").isPlaying);
		Assert.Null(Sound(near, "Carannoyed"));
	}

	static SoundZoneRune Rune(Vector3 at, string mainSound, string sound)
	{
		SoundZoneRune r = Add<SoundZoneRune>("Rune", at);
		r.mainSoundName = mainSound;
		r.defaultMinTime = r.defaultMaxTime = 1;
		r.sounds = new AudioElementRune[] { new AudioElementRune { soundName = sound } };
		return r;
	}

	[Fact]
	public void ARuneLoopsItsMainSoundWithPausesBesideItsRandomSounds()
	{
		StartMission();
		Vector3 p = PersPlayer.get.transform.position;
		SoundZoneRune market = Rune(p + new Vector3(2, 0, 0), "Carannoyed", "Carangry");
		market.mainSoundVolume = 0.5f;
		market.mainSoundMinPause = market.mainSoundMaxPause = 1;
		market.masterVolume = 0.5f;
		SoundZoneRune quiet = Rune(p + new Vector3(15, 0, 0), "", "Carrage");
		// Only a main sound, no random ones.
		SoundZoneRune hum = Rune(p + new Vector3(0, 0, 4), "Carangry", "");
		// An empty array replaces the entry Rune made, leaving only the main sound.
		hum.sounds = new AudioElementRune[0];
		Run(0.3f);
		AudioSource main = Sound(market, "Carannoyed");
		Assert.True(main.isPlaying);
		Assert.True(Sound(hum, "Carangry").isPlaying);
		// With main and master volume at 0.5, the main sound is expected at 0.35 two units away.
		Assert.Equal(0.35f, main.volume, 3);
		// No main sound: the nameless footsteps are not one.
		Assert.Equal(0, quiet.transform.childCount);

		Run(1);
		// At 1.3 s the main sound is in its one-second pause, and the random sounds have started
		// after their one-second wait.
		Assert.False(main.isPlaying);
		Assert.Equal(0.4f, Sound(market, "Carangry").volume, 3);
		Assert.Equal(0.5f, Sound(quiet, "Carrage").volume, 3);
		Run(0.4f);
		// By 1.7 s the pause is over and the same source plays again rather than a new child.
		Assert.True(main.isPlaying);
		NoErrors();
	}

	[Fact]
	public void AMovieStartsPlayingAndACaptureWritesNumberedFramesIntoANewFolder()
	{
		MovieTexture movie = new MovieTexture(10, 320, 240);
		Add<PlayMovie>("Screen", Vector3.zero).tex = movie;
		_CaptureMovie capture = Add<_CaptureMovie>("Camera", Vector3.zero);
		// A fresh temporary folder becomes the working directory, so the capture's relative folder
		// names land there.
		string dir = Directory.CreateTempSubdirectory().FullName, cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			// ScreenshotFolder already exists, so the capture writes to ScreenshotFolder1 and
			// leaves this one empty.
			Directory.CreateDirectory("ScreenshotFolder");
			Player.Step();
			Assert.True(movie.isPlaying);
			capture.SendMessage("StartCapture");
			for (int i = 0; i < 3; i++) Player.Step();
			// While capturing each step advances time by 0.04 s; after StopCapture it is back to
			// 0.02 s.
			Assert.Equal(0.04f, Time.deltaTime, 5);
			capture.SendMessage("StopCapture");
			Player.Step();
			Assert.Equal(0.02f, Time.deltaTime, 5);
			Assert.Empty(Directory.GetFiles("ScreenshotFolder"));
			// Three captured steps give frames numbered from 0000; OrderBy keeps the check
			// independent of the order GetFiles returns.
			Assert.Equal(new[] { "0000 shot.png", "0001 shot.png", "0002 shot.png" }, Directory.GetFiles("ScreenshotFolder1").Select(Path.GetFileName).OrderBy(n => n));
		}
		finally
		{
			// The old directory is restored first, so the temporary folder is not the working
			// directory when it is deleted.
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(dir, true);
		}
	}
}
