/*
 * Spawns characters in a started mission and checks how they are built and animated: the mesh and
 * prop hierarchy under each walker, the sprite picked for the player and for random walkers, and
 * clips on the body, face and emotion layers. Each test starts a mission first, because Spawn goes
 * through the running NPC manager. Face checks advance one frame at a time with Player.Step and
 * read which clips are playing after each step.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Characters: sprites, their meshes and props, body and face animation.
public class CharacterTests : GameTest
{
	/// A single mission started through the menu with the default (female) profile.
	/// A walker of that sprite spawned by the NPC manager, as a spawn area spawns it.
	static NPC Spawn(SpriteName sprite)
	{
		// Spawns at (3, 0, 3) and advances 0.1 s before the caller inspects the walker.
		NPC npc = NPCManager.get.SpawnCustomNPC(sprite, new Vector3(3, 0, 3));
		Run(0.1f);
		return npc;
	}

	static Transform Bone(NPC npc, string path) { return npc.AnimationController.transform.Find(path); }

	/// The mouth shapes a text is spoken with, one entry each time the shape changes.
	static List<string> Visemes(AnimationController ac, float seconds)
	{
		List<string> shapes = new List<string>();
		// Steps seconds / FrameTime frames. A shape is added only when it differs from the last
		// one added, so a shape held over many frames counts once.
		for (int i = 0; i < seconds / Player.FrameTime; i++)
		{
			Player.Step();
			foreach (string shape in new string[] { "BlankMouth", "A", "E_I", "O", "F", "M_P" })
				if (ac.IsPlaying(shape) && (shapes.Count == 0 || shapes[shapes.Count - 1] != shape)) shapes.Add(shape);
		}
		return shapes;
	}

	[Fact]
	public void TheMissionsCharactersSpawnFromTheirSpritesWithClipsPropsAndWalkingValues()
	{
		StartMission();
		PersPlayer player = Find<PersPlayer>();
		// The controller's parent is the mesh, which hangs directly under the player at zero local
		// offset.
		Transform mesh = player.AnimationController.transform.parent;
		Assert.True(mesh.parent == player.transform && mesh.localPosition == Vector3.zero);
		Assert.True(((Rigidbody)player.GetComponent(typeof(Rigidbody))).isKinematic);
		Assert.True(player.AnimationController.HasAnimation("Walk") && player.AnimationController.HasAnimation("Blink"));
		Assert.NotNull(((NPC)Find<ConversationAgent>()).AnimationController);
		// playerStandIn resolves by profile: female by default, and male once the profile's male
		// flag is set.
		Assert.Equal(SpriteName.femalePlayer, SpriteManager.get.GetSprite(SpriteName.playerStandIn).spriteName);
		MissionLoader.get.currentProfile.male = true;
		Assert.Equal(SpriteName.malePlayer, SpriteManager.get.GetSprite(SpriteName.playerStandIn).spriteName);
		NoErrors();

		NPC oldMan = Spawn(SpriteName.oldMan);
		Assert.Equal(PersonAttributes.MALE | PersonAttributes.ADULT, oldMan.attributes);
		Assert.Equal(1.5f, oldMan.walkSpeed);
		Assert.Equal(new Vector4(5, 1, 3, 3), oldMan.pathScoreFactor);
		CharacterProp cigarette = (CharacterProp)oldMan.GetComponentInChildren(typeof(CharacterProp));
		Assert.False(((Renderer)cigarette.GetComponent(typeof(Renderer))).enabled);
		oldMan.transform.position = new Vector3(-5, 0, 2);
		Run(0.1f);
		// Once a frame has run, the prop sits on the right hand locator, and after ChangeLocator
		// on the left one.
		Assert.True(Bone(oldMan, "Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3/R_Hand_Loc").position == cigarette.transform.position);
		cigarette.ChangeLocator("L_Hand_Loc", oldMan);
		Run(0.1f);
		Assert.True(Bone(oldMan, "Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3/L_Hand_Loc").position == cigarette.transform.position);
		NoErrors();

		// None of thirty random draws may be special, and each female draw must be womanBlue.
		for (int i = 0; i < 30; i++)
		{
			Assert.False(SpriteManager.get.GetRandomSprite().isSpecial);
			Assert.Equal(SpriteName.womanBlue, SpriteManager.get.GetRandomSprite(PersonAttributes.FEMALE).spriteName);
		}
		// A child request gives null, and the error count then reads one.
		Assert.Null(SpriteManager.get.GetRandomSprite(PersonAttributes.CHILD));
		Assert.Equal(1, Debug.errorCount);
	}

	[Fact]
	public void BodyClipsPlayBlendAndStopByLayerAndAreLoadedOnlyWhenPlayed()
	{
		StartMission();
		AnimationController ac = Spawn(SpriteName.averageMan).AnimationController;
		Animation animation = ac.animation;
		// Two clips are loaded right after spawning; after 28 more names are played, the count is
		// checked to stay under 32.
		Assert.Equal(2, animation.GetClipCount());

		ac.Play("Walk", true);
		AnimationState walk = animation["Walk"];
		Assert.True(ac.IsPlaying("Walk") && walk.weight == 1 && walk.layer == (int)LAYER.BODY && walk.wrapMode == WrapMode.Loop);
		// Blending to Run_Fast over 0.2 s: at 0.1 s Walk no longer counts as playing, yet its
		// state is still enabled at a partial weight. By 0.3 s it is disabled.
		ac.Blend("Run_Fast", 0.2f, true);
		Run(0.1f);
		Assert.True(ac.IsPlaying("Run_Fast") && !ac.IsPlaying("Walk"));
		Assert.True(walk.enabled && walk.weight > 0 && walk.weight < 1);
		Run(0.2f);
		Assert.False(walk.enabled);
		Assert.True(ac.IsPlaying("BlankFace"));

		ac.Play("TakeNotes");
		Run(3);
		Assert.True(ac.IsPlaying("TakeNotes"));
		// After 3 s the clip still counts as playing, with its time at 2.5.
		Assert.Equal(2.5f, animation["TakeNotes"].time);
		ac.PlayOnly("GivePlayer");
		Assert.True(ac.IsPlaying("GivePlayer") && !ac.IsPlaying("BlankFace") && !ac.IsPlaying("Run_Fast"));
		ac.Stop();
		Assert.False(animation.isPlaying);

		foreach (string clip in new string[] { "Idle1", "Idle2", "Talk", "Talk1", "Talk2", "Talk3", "Talk4", "Talk5", "Talk6", "SmokeStart", "Smoke", "SmokeStop",
			"lookingAtWatch", "TakeNotesIdle", "A", "E_I", "O", "F", "M_P", "BlankMouth", "Blink", "BlankEyes", "Anger", "Sadness", "Joy", "Worry", "Disgust", "Surprise" })
		{
			ac.Play(clip);
			Assert.True(ac.IsPlaying(clip));
		}
		Assert.True(animation.GetClipCount() < 32);
		ac.Play("Walk");
		// Playing a body clip leaves the emotion clip Surprise running.
		Assert.True(ac.IsPlaying("Walk") && ac.IsPlaying("Surprise"));
		NoErrors();
	}

	[Fact]
	public void InCutscenesTheFaceSpeaksTheTextBlinksAndCrossFadesToEmotions()
	{
		StartMission();
		AnimationController ac = Spawn(SpriteName.womanBlue).AnimationController;
		// Outside a cutscene the text gets a 0.9 s speak length, but no mouth shapes play.
		ac.Speak("Bob, fa!");
		Assert.Equal(0.9f, ac.GetSpeakLength(), 3);
		Assert.Empty(Visemes(ac, 1));

		MissionManager.gameMode = GameMode.CUTSCENE;
		// In cutscene mode the same text is mouthed as this sequence within 0.6 s.
		Assert.Equal(new string[] { "M_P", "O", "M_P", "BlankMouth", "F", "A", "BlankMouth" }, Visemes(ac, 0.6f).ToArray());

		List<float> blinks = new List<float>();
		for (int i = 0; i < 1000; i++)
		{
			bool closed = ac.IsPlaying("Blink");
			Player.Step();
			// Records each blink onset: a step where Blink plays after a step where it did not.
			if (!closed && ac.IsPlaying("Blink")) blinks.Add(Time.time);
		}
		Assert.True(blinks.Count >= 3);
		// Consecutive onsets must be either under 0.25 s apart or 3 to 5.05 s apart.
		for (int i = 1; i < blinks.Count; i++)
			Assert.True(blinks[i] - blinks[i - 1] < 0.25f || blinks[i] - blinks[i - 1] >= 3 && blinks[i] - blinks[i - 1] <= 5.05f, "blinks at " + string.Join(", ", blinks));
		for (int i = 0; i < 10 && ac.IsPlaying("Blink"); i++) Player.Step();
		Assert.True(ac.IsPlaying("BlankEyes"));

		ac.PlayEmotion("angry");
		// At 0.2 s Anger plays while BlankEmotion is still enabled; by 0.6 s BlankEmotion is off.
		Run(0.2f);
		Assert.True(ac.IsPlaying("Anger") && ac.animation["BlankEmotion"].enabled);
		Run(0.4f);
		Assert.False(ac.animation["BlankEmotion"].enabled);
		// In edit mode each emotion name maps to its clip and disables the previous clip within
		// 0.6 s.
		MissionManager.gameMode = GameMode.EDITMODE;
		string[][] emotions = { new[] { "sad", "Sadness" }, new[] { "joy", "Joy" }, new[] { "fear", "Worry" }, new[] { "disgusted", "Disgust" }, new[] { "surprised", "Surprise" }, new[] { "neutral", "BlankEmotion" } };
		string previous = "Anger";
		foreach (string[] e in emotions)
		{
			ac.PlayEmotion(e[0]);
			Run(0.6f);
			Assert.True(ac.IsPlaying(e[1]) && !ac.animation[previous].enabled, e[0]);
			previous = e[1];
		}
		NoErrors();
		ac.PlayEmotion("bored");
		Assert.Equal(1, Debug.errorCount);
	}

	[Fact]
	public void TheFaceFollowsTheBodysNeckAndHeadEachFrame()
	{
		StartMission();
		// A high poly head beside a face head that is turned another way.
		Transform prefab = ((GameObject)Resources.Load("Characters/Mesh", typeof(GameObject))).transform;
		Quaternion face = Quaternion.Euler(0, 90, 0), high = Quaternion.Euler(30, 0, 0);
		prefab.Find("MasterMover/Face_Neck/Face_Head").localRotation = face;
		GameObject highHead = new GameObject("HighHead");
		highHead.tag = "HIGH_HEAD";
		highHead.transform.parent = prefab;
		highHead.transform.localRotation = high;
		NPC npc = Spawn(SpriteName.averageMan);
		Transform neck = Bone(npc, "Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3/Neck");
		neck.localPosition = new Vector3(0.1f, 0.2f, 0);
		neck.localRotation = Quaternion.Euler(20, 30, 0);
		Transform mouth = Bone(npc, "Face_Neck/Face_Head/Face_MouthGroup");
		Vector3 rest = mouth.localPosition;
		// The mouth is displaced to check that the next frame restores its rest position.
		mouth.localPosition = Vector3.one;
		Run(0.02f);
		Assert.True(neck.position == Bone(npc, "Face_Neck").position && Quaternion.Angle(neck.rotation, Bone(npc, "Face_Neck").rotation) < 0.01f);
		Assert.True(neck.Find("Head").position == Bone(npc, "Face_Neck/Face_Head").position);
		Assert.True(rest == mouth.localPosition);
		Transform head = Bone(npc, "Face_Neck/Face_Head");
		// After the face head follows the neck, the high head keeps its authored offset from it,
		// Inverse(face) * high.
		Assert.True(Quaternion.Angle(Quaternion.Inverse(face) * high, Quaternion.Inverse(head.rotation) * npc.AnimationController.transform.parent.Find("HighHead").rotation) < 0.01f);
	}
}
