/*
 * Builds level 2 and the assets it needs, in two stages. Register runs once at startup: it names
 * Build as level 2's builder and puts the mission prefabs, the character mesh, the cigarette prop
 * and the GUI and article settings into Resources under fixed paths. Build runs when level 2 loads
 * and creates the scene's objects, reading the mesh and the cigarette back from those paths, so
 * Register must have run first. Contacts feeds both stages, giving the mission prefabs and the
 * special sprites. Objects are made inactive, filled in and then woken, and Build wakes all of its
 * own at its end.
 */
using System;
using System.Reflection;
using UnityEngine;

/// Level 2, the mission scene, and the assets it uses: the six mission prefabs with their
/// contacts, the character meshes, the paper layouts and the HUD's look.
public static class MissionScene
{
	/// A mission's contact: who the journalist talks to, and where they stand.
	public class Contact
	{
		/// <summary>
		/// mission names both the prefab path Missions/&lt;mission&gt; and the script path
		/// English/Conversations/&lt;mission&gt;; objectName names the contact's object, and
		/// npcName is handed to its ConversationAgent.
		/// </summary>
		public string mission, objectName, npcName;
		/// <summary>
		/// Sprites adds a special sprite for each contact's sprite, and MissionPrefab gives the
		/// same value to the contact's agent.
		/// </summary>
		public SpriteName sprite;
		/// <summary>
		/// Local to the mission root; the contact is turned to look at the root's origin, so this
		/// needs to be a non-zero vector for LookRotation to have a direction.
		/// </summary>
		public Vector3 position;
		/// <summary>
		/// Each name becomes a MissionEventScore worth 1 on the mission root, added after the two
		/// that every mission gets.
		/// </summary>
		public string[] scoredEvents;
	}

	/// <summary>
	/// The mission names match Scenes.MissionIds in the same order, and the menu loads
	/// Missions/&lt;id&gt; only for those ids. All six contacts stand at (2,0,1) in their own
	/// prefab.
	/// </summary>
	public static readonly Contact[] Contacts =
	{
		new Contact { mission = "Embedded", objectName = "Omri", npcName = "Omri", sprite = SpriteName.omri, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_embedded_soldiers" } },
		new Contact { mission = "Checkpoint", objectName = "Samira", npcName = "Samira", sprite = SpriteName.youngPalestinianWoman1, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_checkpoint_patients" } },
		new Contact { mission = "Muhammed", objectName = "Muhammed", npcName = "Muhammed", sprite = SpriteName.muhammed, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_muhammed_checked" } },
		new Contact { mission = "Martyr", objectName = "Yusuf", npcName = "Yusuf", sprite = SpriteName.khaled, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_martyr_condolences" } },
		new Contact { mission = "KidnapMission", objectName = "Ingrid", npcName = "Ingrid", sprite = SpriteName.womanGreen, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_kidnap_appeal" } },
		new Contact { mission = "EndGame", objectName = "Miriam", npcName = "Miriam", sprite = SpriteName.israeliWoman2, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_endgame_room" } },
	};

	/// The random walkers of the city and who they are.
	static readonly SpriteName[] Walkers = { SpriteName.averageMan, SpriteName.womanBlue, SpriteName.oldMan };
	/// <summary>
	/// Parallel to Walkers: entry i describes Walkers[i], so both arrays must keep the same length
	/// and order. Here the woman in blue is the only female walker.
	/// </summary>
	static readonly PersonAttributes[] WalkerAttributes = { PersonAttributes.MALE | PersonAttributes.ADULT, PersonAttributes.FEMALE | PersonAttributes.ADULT, PersonAttributes.MALE | PersonAttributes.ADULT };

	/// Half the width of the walkable square around the origin.
	public const float Extent = 20;

	/// <summary>
	/// Body-layer clip names. The nine that also appear in LongClips last 2.5 seconds, and the
	/// other nine last 1 second.
	/// </summary>
	static readonly string[] BodyClips = { "Idle1", "Idle2", "Walk", "Run_Fast", "TakeNotesIdle", "TakeNotes", "Talk", "Talk1", "Talk2", "Talk3", "Talk4", "Talk5", "Talk6", "SmokeStart", "Smoke", "SmokeStop", "lookingAtWatch", "GivePlayer" };
	/// <summary>
	/// Clips checks every layer's names against this list, but only the body list shares names with
	/// it.
	/// </summary>
	static readonly string[] LongClips = { "TakeNotes", "Talk", "Talk1", "Talk2", "Talk3", "Talk4", "Talk5", "Talk6", "GivePlayer" };
	/// <summary>
	/// The head, mouth, eye and emotion clips get 1, 0.2, 0.1 and 0.5 seconds from Sprites, since
	/// none of their names is in LongClips.
	/// </summary>
	static readonly string[] HeadClips = { "BlankFace" };
	static readonly string[] MouthClips = { "BlankMouth", "A", "E_I", "O", "F", "M_P" };
	static readonly string[] EyeClips = { "Blink", "BlankEyes" };
	static readonly string[] EmotionClips = { "BlankEmotion", "Anger", "Sadness", "Joy", "Worry", "Disgust", "Surprise" };

	/// <summary>
	/// Only registers; Build does not run here, and it reads Characters/Mesh and
	/// Characters/Cigarette back later, when level 2 loads.
	/// </summary>
	public static void Register()
	{
		Player.RegisterLevel(2, "mission", Build);

		// One prefab per contact, registered as Missions/<mission>.
		foreach (Contact c in Contacts) MissionPrefab(c);
		CharacterMesh();
		// The cigarette is a single box centred on its own origin, 0.08 long along z and 0.01
		// across.
		GameObject cigarette = Placeholder.Object("Cigarette", typeof(CharacterProp));
		Box(cigarette, Vector3.zero, new Vector3(0.01f, 0.01f, 0.08f));
		// Set while the object is still inactive; Prefab below then activates it.
		Placeholder.Get<CharacterProp>(cigarette).startActive = false;
		// Sprites loads this path again and gives this same prop to every walker.
		Placeholder.Prefab("Characters/Cigarette", cigarette);

		GameObject serious = Placeholder.Object("SeriousGUI", typeof(SeriousGUI));
		// Both alignment icons are 16 by 16, and the two thumbs below are 8 wide by 16 high.
		Placeholder.Get<SeriousGUI>(serious).alignment1Icon = Placeholder.Texture("Israeli alignment", 16, 16);
		Placeholder.Get<SeriousGUI>(serious).alignment2Icon = Placeholder.Texture("Palestinian alignment", 16, 16);
		Placeholder.Get<SeriousGUI>(serious).alignmentThumb.normal.background = Placeholder.Texture("Alignment mark", 8, 16);
		Placeholder.Get<SeriousGUI>(serious).levelThumb.normal.background = Placeholder.Texture("Level mark", 8, 16);
		Placeholder.Prefab("Settings/SeriousGUI", serious);

		GameObject paper = Placeholder.Object("Writearticle", typeof(WriteArticle));
		WriteArticle layouts = Placeholder.Get<WriteArticle>(paper);
		// The component stays disabled even after Prefab activates its object. The three paper
		// layouts share a width of 478, with a top 60 high and a bottom 40 high.
		layouts.enabled = false;
		layouts.thumb = Placeholder.Texture("Thumb", 16, 16);
		layouts.paper1.topImage = Placeholder.Texture("Paper 1 top", 478, 60); layouts.paper1.bottomImage = Placeholder.Texture("Paper 1 bottom", 478, 40);
		layouts.paper2.topImage = Placeholder.Texture("Paper 2 top", 478, 60); layouts.paper2.bottomImage = Placeholder.Texture("Paper 2 bottom", 478, 40);
		layouts.paper3.topImage = Placeholder.Texture("Paper 3 top", 478, 60); layouts.paper3.bottomImage = Placeholder.Texture("Paper 3 bottom", 478, 40);
		Placeholder.Prefab("Settings/Writearticle", paper);
	}

	/// A mission: its root tagged MissionPrefab, its contact, and the events its score counts.
	static void MissionPrefab(Contact c)
	{
		// Prefab registers and activates the root before its scores and contact are added, so the
		// contact below is woken explicitly once its fields are set.
		GameObject root = Placeholder.Object(c.mission);
		root.tag = "MissionPrefab";
		Placeholder.Prefab("Missions/" + c.mission, root);
		// Every mission gets _MissionStart and e_article, then its own events. Each contact lists
		// exactly one event, so each mission root ends up with three MissionEventScore components.
		AddScore(root, "_MissionStart");
		AddScore(root, "e_article");
		foreach (string e in c.scoredEvents) AddScore(root, e);

		GameObject contact = Placeholder.Object(c.objectName, typeof(ConversationAgent));
		contact.transform.parent = root.transform;
		contact.transform.position = c.position;
		// Looks at the root's origin: for the position (2,0,1) the look direction is (-2,0,-1).
		contact.transform.rotation = Quaternion.LookRotation(-c.position);
		ConversationAgent agent = Placeholder.Get<ConversationAgent>(contact);
		agent.spriteName = c.sprite;
		agent.npcName = c.npcName;
		agent.isAvailableForConversation = true;
		// The script is looked up by the same mission name that forms the prefab path.
		agent.conversationPartI.conversationScript = (Script)Resources.Load("English/Conversations/" + c.mission, typeof(Script));
		contact.active = true;
	}

	/// <summary>
	/// Adds a new component on each call rather than reusing one, so an event name given twice
	/// would carry two scores.
	/// </summary>
	static void AddScore(GameObject root, string eventName)
	{
		MissionEventScore score = (MissionEventScore)root.AddComponent(typeof(MissionEventScore));
		score.eventName = eventName;
		score.score = 1;
	}

	/// A character's placeholder mesh: the master mover with its Animation, AnimationController and
	/// HeadToBody, the body's and the face's bones the scripts look up, the hand locators, a body and
	/// the notebook and pen.
	static void CharacterMesh()
	{
		// The root is registered and activated at once. Its children are built inactive by Child
		// and woken only by ActivateAll at the end, after their components and positions are set.
		GameObject root = Placeholder.Object("CharacterMesh");
		Placeholder.Prefab("Characters/Mesh", root);
		GameObject mover = Child(root, "MasterMover");
		mover.AddComponent(typeof(Animation));
		mover.AddComponent(typeof(AnimationController));
		mover.AddComponent(typeof(HeadToBody));
		// The face groups hang off MasterMover/Face_Neck/Face_Head, and both of those stay at the
		// mover's origin. Each group then sits 0.1 up and 0.1 along z from the head object.
		GameObject face = Child(Child(mover, "Face_Neck"), "Face_Head");
		foreach (string name in new string[] { "Face_MouthGroup", "Face_FaceGroup", "Face_L_EyeGroup", "Face_R_EyeGroup" })
			Child(face, name).transform.localPosition = new Vector3(0, 0.1f, 0.1f);
		// Builds a chain in which each bone is a child of the previous one. Root sits 0.9 up and
		// the six bones after it are 0.15 apart, so Head ends at 0.9 + 6 × 0.15 = 1.8, the top of
		// the Body box.
		GameObject bone = mover;
		foreach (string name in new string[] { "Root", "Root_ncl1_1", "Spine_1", "Spine_2", "Spine_3", "Neck", "Head" })
		{
			bone = Child(bone, name);
			bone.transform.localPosition = new Vector3(0, name == "Root" ? 0.9f : 0.15f, 0);
		}
		// The path must name the chain's bones in order; if it did not match, Find would return
		// null and this line would throw. Spine_3 sits at 1.5, so the hand locators end 1.2 high,
		// 0.3 to the side and 0.2 along z.
		GameObject hand = Child(mover.transform.Find("Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3").gameObject, "R_Hand_Loc");
		hand.transform.localPosition = new Vector3(0.3f, -0.3f, 0.2f);
		// hand's parent is Spine_3, so the left locator is its sibling, mirrored in x.
		Child(hand.transform.parent.gameObject, "L_Hand_Loc").transform.localPosition = new Vector3(-0.3f, -0.3f, 0.2f);
		// The box is centred 0.9 up and is 1.8 high, so it spans from the mover's origin up to the
		// Head bone.
		Box(Child(mover, "Body"), new Vector3(0, 0.9f, 0), new Vector3(0.5f, 1.8f, 0.3f));
		Box(Child(mover, "NoteBlock"), new Vector3(0.2f, 1.1f, 0.2f), new Vector3(0.1f, 0.15f, 0.02f));
		Box(Child(mover, "Pen"), new Vector3(0.25f, 1.1f, 0.2f), new Vector3(0.01f, 0.12f, 0.01f));
		// Wakes the mover and all its descendants; the root was already activated by Prefab.
		ActivateAll(mover.transform);
	}

	/// <summary>
	/// Depth first: each parent is activated before its children, down the whole hierarchy.
	/// </summary>
	static void ActivateAll(Transform t)
	{
		t.gameObject.active = true;
		foreach (Transform child in t) ActivateAll(child);
	}

	/// <summary>
	/// Every bone, locator and box starts inactive at its parent's origin; callers set
	/// localPosition afterwards where it should differ.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// A box mesh on the object, drawn by a renderer.
	static void Box(GameObject go, Vector3 center, Vector3 size)
	{
		// Corners 0 to 3 form the face at -z and corners 4 to 7 the face at +z, each going round
		// -x-y, +x-y, +x+y, -x+y. center moves the whole box off the object's origin, so a center
		// of (0,0.9,0) with height 1.8 puts its bottom on the origin.
		Mesh mesh = new Mesh();
		Vector3 h = size * 0.5f;
		mesh.vertices = new Vector3[] {
			center + new Vector3(-h.x, -h.y, -h.z), center + new Vector3(h.x, -h.y, -h.z), center + new Vector3(h.x, h.y, -h.z), center + new Vector3(-h.x, h.y, -h.z),
			center + new Vector3(-h.x, -h.y, h.z), center + new Vector3(h.x, -h.y, h.z), center + new Vector3(h.x, h.y, h.z), center + new Vector3(-h.x, h.y, h.z) };
		// Twelve triangles, two for each of the six faces, make 36 indices into the eight corners.
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
		((MeshFilter)go.AddComponent(typeof(MeshFilter))).mesh = mesh;
		go.AddComponent(typeof(MeshRenderer));
	}

	/// Clips of a layer, each with the given length; the talking and giving clips last longer.
	static AnimationCollection Clips(string[] names, LAYER layer, float length)
	{
		AnimationCollection c = new AnimationCollection();
		c.animations = new AnimationClip[names.Length];
		for (int i = 0; i < names.Length; i++)
			c.animations[i] = Placeholder.Animation(names[i], Array.IndexOf(LongClips, names[i]) >= 0 ? 2.5f : length);
		c.layer = layer;
		return c;
	}

	/// The walkable ground: a grid of quads with a ground box under it.
	static GameObject WalkMesh()
	{
		// The ground collider is 80 by 80 (four times Extent) and 1 deep. It is centred half a
		// unit down, so its top face lies at y 0, under the walk grid.
		GameObject ground = new GameObject("Ground");
		ground.layer = 8;
		BoxCollider box = (BoxCollider)ground.AddComponent(typeof(BoxCollider));
		box.center = new Vector3(0, -0.5f, 0);
		box.size = new Vector3(Extent * 4, 1, Extent * 4);

		GameObject walk = Placeholder.Object("WalkMesh", typeof(MeshCollider), typeof(PathFinder));
		walk.layer = 11;
		// Ten cells over a side of 2 × Extent = 40 make each cell 4 units wide. The grid has 11 ×
		// 11 = 121 vertices, running from -20 to 20 in x and z.
		int cells = 10;
		float cell = Extent * 2 / cells;
		Vector3[] vertices = new Vector3[(cells + 1) * (cells + 1)];
		for (int z = 0; z <= cells; z++)
			for (int x = 0; x <= cells; x++)
				vertices[z * (cells + 1) + x] = new Vector3(-Extent + x * cell, 0, -Extent + z * cell);
		// Six indices per cell: 10 × 10 × 6 = 600.
		int[] triangles = new int[cells * cells * 6];
		int t = 0;
		for (int z = 0; z < cells; z++)
			for (int x = 0; x < cells; x++)
			{
				// i is the cell's corner with the lowest x and z; i + cells + 1 is the next vertex
				// along z and i + 1 the next along x. For the first cell this gives the triangles
				// 0, 11, 1 and 1, 11, 12.
				int i = z * (cells + 1) + x;
				triangles[t++] = i; triangles[t++] = i + cells + 1; triangles[t++] = i + 1;
				triangles[t++] = i + 1; triangles[t++] = i + cells + 1; triangles[t++] = i + cells + 2;
			}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		((MeshCollider)walk.GetComponent(typeof(MeshCollider))).sharedMesh = mesh;
		// The cost table the editor saved when the component was added (its Reset).
		PathFinder pathFinder = Placeholder.Get<PathFinder>(walk);
		// Reset is non-public, so it is reached by reflection. It runs on the still-inactive
		// object after the collider has its mesh, and it would throw if PathFinder had no such
		// method.
		typeof(PathFinder).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pathFinder, null);
		return walk;
	}

	static GameObject Sprites()
	{
		// The mesh prefab is read back from Resources, so MissionScene.Register must have run
		// first. Every sprite, whether player, contact or walker, shares this one mesh Transform.
		GameObject go = Placeholder.Object("SpriteManager", typeof(SpriteManager));
		SpriteManager sm = Placeholder.Get<SpriteManager>(go);
		Transform mesh = ((GameObject)Resources.Load("Characters/Mesh", typeof(GameObject))).transform;
		sm.defaultMesh = mesh;
		// Each layer gets its own AnimationCollection; Sounds later looks up the Walk clip in
		// adultAnimations.
		sm.adultAnimations = Clips(BodyClips, LAYER.BODY, 1);
		sm.headAnimations = Clips(HeadClips, LAYER.HEAD, 1);
		sm.mouthAnimations = Clips(MouthClips, LAYER.MOUTH, 0.2f);
		sm.eyeAnimations = Clips(EyeClips, LAYER.EYES, 0.1f);
		sm.emotionAnimations = Clips(EmotionClips, LAYER.EYE_REGION, 0.5f);
		// The two players and the six contacts are added as special; the three walkers below are
		// not.
		AddSprite(go, SpriteName.malePlayer, mesh, true);
		AddSprite(go, SpriteName.femalePlayer, mesh, true);
		// Every sprite that Build's grinding objects and dealers use (khaled, womanBlue,
		// israeliWoman2, averageMan, oldMan) is among the contacts' or walkers' sprites added
		// here.
		foreach (Contact c in Contacts) AddSprite(go, c.sprite, mesh, true);
		// This is the prefab made in Register, so every walker's props array holds this same
		// object.
		CharacterProp cigarette = Placeholder.Get<CharacterProp>((GameObject)Resources.Load("Characters/Cigarette", typeof(GameObject)));
		for (int i = 0; i < Walkers.Length; i++)
		{
			SpriteManagerMesh walker = AddSprite(go, Walkers[i], mesh, false);
			walker.attributes.attribute1 = WalkerAttributes[i];
			walker.CharacterProps = new CharacterProp[] { cigarette };
		}
		return go;
	}

	static SpriteManagerMesh AddSprite(GameObject go, SpriteName name, Transform mesh, bool special)
	{
		// Adds a new SpriteManagerMesh on each call, so the manager object carries one per sprite.
		// Every sprite gets both the adult and the facial animations; only special differs between
		// them.
		SpriteManagerMesh smm = (SpriteManagerMesh)go.AddComponent(typeof(SpriteManagerMesh));
		smm.spriteName = name;
		smm.mesh = mesh;
		smm.includeAdultAnimations = true;
		smm.includeFacialAnimations = true;
		smm.isSpecial = special;
		return smm;
	}

	static GameObject Sounds(SpriteManager sprites)
	{
		// Takes the SpriteManager that Sprites built, so Build must call Sprites before Sounds.
		GameObject go = Placeholder.Object("SoundManager", typeof(SoundManager));
		SoundManager sm = Placeholder.Get<SoundManager>(go);
		sm.defaultClip = Placeholder.Clip("Default sound", 1);
		// The city's quarters: Palestinian west of x -5, Israeli east of x 5, the desert between.
		sm.palestinianDesertLine = -5;
		sm.israeliDesertLine = 5;
		sm.mixingZone = 2;
		// The three ambiences run 30 seconds each. The player's walk and run clips are 0.6 and 0.4
		// seconds long, and the horns below are 0.5, 1 and 2.
		AddSound(go, "PalestinianCityAmbience", 30, 0.8f);
		AddSound(go, "DesertAmbience", 30, 0.6f);
		AddSound(go, "IsraeliCityAmbience", 30, 0.8f);
		AddSound(go, "PlayerWalk", 0.6f, 0.5f);
		AddSound(go, "PlayerRun", 0.4f, 0.6f);
		// The horns of a blocked car (PlayerBlocksCar with carName "Car").
		AddSound(go, "Carannoyed", 0.5f, 0.7f, "Horn short");
		AddSound(go, "Carangry", 1, 0.8f, "Horn long");
		AddSound(go, "Carrage", 2, 1, "Horn rage");
		// The walkers' footsteps, found by their walk animation, not by a name.
		AddSound(go, "", 0.6f, 0.4f, "Footsteps").correspondingAnimation = Array.Find(sprites.adultAnimations.animations, c => c.name == "Walk");
		return go;
	}

	static AUXAudioSource AddSound(GameObject go, string soundName, float length, float volume, string clipName = null)
	{
		AUXAudioSource s = (AUXAudioSource)go.AddComponent(typeof(AUXAudioSource));
		s.soundName = soundName;
		// Without a clipName, the clip takes the sound's name. The footsteps pass an empty
		// soundName, so they rely on Footsteps as the clipName.
		s.clip = Placeholder.Clip(clipName ?? soundName, length);
		s.volume = volume;
		return s;
	}

	static GameObject MainCamera()
	{
		// Placeholder.MainCamera gives an inactive, tagged camera, so both camera scripts are
		// added and set before Build wakes it.
		GameObject go = Placeholder.MainCamera();
		go.AddComponent(typeof(PersCamera));
		go.AddComponent(typeof(DialogueCamera));
		PersCamera pc = Placeholder.Get<PersCamera>(go);
		// Zoom starts at 15, within the range 5 to 20. Tilt goes from 35 at the nearest zoom to 60
		// at the farthest.
		pc.zoom = pc.targetZoom = 15;
		pc.minZoom = 5;
		pc.maxZoom = 20;
		pc.tiltAtMinZoom = 35;
		pc.tiltAtMaxZoom = 60;
		pc.canZoom = pc.canRotate = pc.canTrack = true;
		// The tracking bounds are the same ±Extent square that the walk grid covers.
		pc.minBounds = new Vector3(-Extent, 0, -Extent);
		pc.maxBounds = new Vector3(Extent, 0, Extent);
		DialogueCamera dc = Placeholder.Get<DialogueCamera>(go);
		// Each reverse shot mirrors its forward shot in z, in both position and target. For
		// example, ots at z 1.6 looks toward z -1, and revOts at z -1.6 looks toward z 1.
		dc.establish = Shot(new Vector3(4, 1.2f, 0), new Vector3(0, 0, 0));
		dc.ots = Shot(new Vector3(0.4f, 0.2f, 1.6f), new Vector3(0, 0, -1));
		dc.revOts = Shot(new Vector3(0.4f, 0.2f, -1.6f), new Vector3(0, 0, 1));
		dc.ots2 = Shot(new Vector3(-0.4f, 0.2f, 1.4f), new Vector3(0, 0, -1));
		dc.revOts2 = Shot(new Vector3(-0.4f, 0.2f, -1.4f), new Vector3(0, 0, 1));
		dc.medium = Shot(new Vector3(0.5f, 0.1f, 1), new Vector3(0, 0, -1));
		dc.revMedium = Shot(new Vector3(0.5f, 0.1f, -1), new Vector3(0, 0, 1));
		dc.close = Shot(new Vector3(0.2f, 0.05f, 0.6f), new Vector3(0, 0, -1));
		dc.revClose = Shot(new Vector3(0.2f, 0.05f, -0.6f), new Vector3(0, 0, 1));
		return go;
	}

	static DialogueCamera.PositionAndTarget Shot(Vector3 position, Vector3 lookAt)
	{
		return new DialogueCamera.PositionAndTarget(position, lookAt);
	}

	/// Level 2: the city square the chosen mission is played in.
	static void Build()
	{
		// The order matters: Sprites reads the prefabs that Register made, and Sounds reads the
		// Walk clip that Sprites made.
		GameObject walk = WalkMesh();
		GameObject sprites = Sprites();
		GameObject sounds = Sounds(Placeholder.Get<SpriteManager>(sprites));
		GameObject camera = MainCamera();

		GameObject managers = Placeholder.Object("Managers", typeof(ConversationManager), typeof(MissionManager), typeof(NPCManager), typeof(MissionScoreKeeper));

		GameObject gui = Placeholder.Object("GUI", typeof(IngameGUI), typeof(OverlayGUI), typeof(ConversationGUI));
		// This WriteArticle is disabled and gets only a thumb; the paper layouts are on the
		// Settings/Writearticle prefab instead.
		GameObject quotes = Placeholder.Object("QuoteManager", typeof(QuoteManager), typeof(WriteArticle));
		WriteArticle article = Placeholder.Get<WriteArticle>(quotes);
		article.enabled = false;
		article.thumb = Placeholder.Texture("Thumb", 16, 16);

		GameObject map = Placeholder.Object("MiniMap", typeof(MiniMap));
		MiniMap miniMap = Placeholder.Get<MiniMap>(map);
		miniMap.map = Placeholder.Texture("City map", 512, 512);
		miniMap.bottomLeft = new GameObject("Map bottom left").transform;
		// The map shows the square and the streets beside it, twice as wide as deep, so that it
		// leaves room on screen for its Close button.
		miniMap.bottomLeft.position = new Vector3(-Extent * 2, 0, -Extent);
		// Both corner objects are plain new objects, active from creation and not in the Activate
		// list. Together they span x -40 to 40 and z -20 to 20, an area 80 by 40.
		miniMap.topRight = new GameObject("Map top right").transform;
		miniMap.topRight.position = new Vector3(Extent * 2, 0, Extent);

		GameObject player = Placeholder.Object("Player", typeof(PersPlayer));
		// The player starts at z -4, inside the ±Extent walk grid.
		player.transform.position = new Vector3(0, 0, -4);

		// A text in the corner of the screen that ends a talk when clicked.
		GameObject endTalk = Placeholder.Object("End conversation", typeof(GUIText), typeof(EndConversationButton));
		Placeholder.Get<GUIText>(endTalk).text = "End conversation";
		// A GUIText is placed in viewport units, so this sits 80% of the way across and 6% of the
		// way up the screen.
		endTalk.transform.position = new Vector3(0.8f, 0.06f, 0);

		GameObject failed = Placeholder.Object("FailedScreen", typeof(FailedScreen));
		Placeholder.Get<FailedScreen>(failed).background = Placeholder.Texture("Failed background", 1024, 768);


		// The HUD's skin, a prop the journalist can click, the map's own places and the repeated missions' dealers.
		Placeholder.Get<IngameGUI>(gui).skin = Placeholder.Skin("Ingame skin");
		Placeholder.Get<OverlayGUI>(gui).rotateLeft = Placeholder.Texture("Rotate left", 32, 16);
		Placeholder.Get<OverlayGUI>(gui).rotateRight = Placeholder.Texture("Rotate right", 32, 16);
		GameObject prop = Placeholder.Object("Notice board", typeof(InteractiveProp), typeof(BoxCollider));
		prop.layer = 9;
		// The board stands at x -2. The mesh and the collider share the center (0,1,0) and the
		// size 1 by 2 by 0.2, so it reaches from y 0 to y 2.
		prop.transform.position = new Vector3(-2, 0, 0);
		Box(prop, new Vector3(0, 1, 0), new Vector3(1, 2, 0.2f));
		((BoxCollider)prop.GetComponent(typeof(BoxCollider))).center = new Vector3(0, 1, 0);
		((BoxCollider)prop.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 2, 0.2f);
		InteractiveProp notices = Placeholder.Get<InteractiveProp>(prop);
		notices.helpText = "PropNoticeBoard";
		notices.setVariable = "read_notices";
		notices.signal = "e_read_notices";
		// The hotel entry passes no hideIn, so params gives it an empty array; only the checkpoint
		// entry lists a mission to hide in.
		miniMap.customMapEntries = new MiniMap.CustomMapEntry[] { MapEntry("MAPHotel", new Vector3(-15, 0, -15)), MapEntry("MAPCheckpoint", new Vector3(15, 0, 15), "Checkpoint") };

		GameObject grinding = Placeholder.Object("GrindingManager", typeof(GrindingManager));
		GrindingManager repeated = Placeholder.Get<GrindingManager>(grinding);
		// Each Grinding call registers four prefabs named with its mission, so EmbeddedPalestine1
		// and CheckpointPalestine1 stay apart in Resources.
		repeated.mission1 = Grinding("Embedded");
		repeated.mission2 = Grinding("Checkpoint");
		repeated.serial1 = new GameObject[] { GrindingObject("Serial1a", "Salim", SpriteName.khaled, new Vector3(-1, 0, 2)), GrindingObject("Serial1b", "Noa", SpriteName.womanBlue, new Vector3(1, 0, -2)) };
		// The dealers stand at x -5 and x 5, on the two desert lines that Sounds sets.
		GameObject palestinianDealer = Dealer("PalestinianDealer", "Karim", SpriteName.averageMan, new Vector3(-5, 0, 2));
		GameObject israeliDealer = Dealer("IsraeliDealer", "Avi", SpriteName.oldMan, new Vector3(5, 0, 3));

		// Wakes these objects in this order. The contacts inside the grinding prefabs were already
		// woken as they were built.
		Placeholder.Activate(walk, sprites, sounds, camera, managers, gui, quotes, map, player, endTalk, failed, prop, grinding, palestinianDealer, israeliDealer);
	}

	static MiniMap.CustomMapEntry MapEntry(string textID, Vector3 position, params string[] hideIn)
	{
		MiniMap.CustomMapEntry entry = new MiniMap.CustomMapEntry();
		entry.textID = textID;
		entry.worldPosition = position;
		entry.hideIn = hideIn;
		return entry;
	}

	/// A repeated mission: the objects its events place and the dealers' conversations.
	static GrindingManager.GrindingMissions Grinding(string mission)
	{
		// Both missions get the same four people at the same positions, and the same two dealer
		// scripts; only the prefab names carry the mission.
		GrindingManager.GrindingMissions g = new GrindingManager.GrindingMissions();
		g.missionName = mission;
		g.palestine1 = GrindingObject(mission + "Palestine1", "Nabil", SpriteName.averageMan, new Vector3(-3, 0, -1));
		g.palestine2 = GrindingObject(mission + "Palestine2", "Leila", SpriteName.womanBlue, new Vector3(-4, 0, 1));
		g.israeli1 = GrindingObject(mission + "Israeli1", "Yael", SpriteName.israeliWoman2, new Vector3(3, 0, -1));
		g.israeli2 = GrindingObject(mission + "Israeli2", "Moshe", SpriteName.oldMan, new Vector3(4, 0, -3));
		g.palestinianScript = (Script)Resources.Load("English/Conversations/PalestinianDealer", typeof(Script));
		g.israeliScript = (Script)Resources.Load("English/Conversations/IsraeliDealer", typeof(Script));
		return g;
	}

	/// A repeated mission's object: a contact who talks from the repeated missions' own conversation.
	static GameObject GrindingObject(string name, string npcName, SpriteName sprite, Vector3 position)
	{
		// Prefab registers and activates the root before the contact exists. The contact, built
		// inactive by Dealer, is parented, given the shared Grinding script and then woken.
		GameObject root = Placeholder.Prefab("Grinding/" + name, Placeholder.Object(name));
		GameObject contact = Dealer(npcName, npcName, sprite, position);
		contact.transform.parent = root.transform;
		Placeholder.Get<ConversationAgent>(contact).conversationPartI.conversationScript = (Script)Resources.Load("English/Conversations/Grinding", typeof(Script));
		contact.active = true;
		return root;
	}

	/// A contact at a place: a dealer has nothing to say until a repeated mission gives them a conversation.
	static GameObject Dealer(string name, string npcName, SpriteName sprite, Vector3 position)
	{
		// Returns the object still inactive and with no conversation script. GrindingObject wakes
		// it itself, and Build passes the two dealers to Activate.
		GameObject go = Placeholder.Object(name, typeof(ConversationAgent));
		go.transform.position = position;
		ConversationAgent agent = Placeholder.Get<ConversationAgent>(go);
		agent.spriteName = sprite;
		agent.npcName = npcName;
		agent.isAvailableForConversation = true;
		return go;
	}
}
