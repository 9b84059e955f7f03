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
		public string mission, objectName, npcName;
		public SpriteName sprite;
		public Vector3 position;
		public string[] scoredEvents;
	}

	public static readonly Contact[] Contacts =
	{
		new Contact { mission = "Embedded", objectName = "Omri", npcName = "Omri", sprite = SpriteName.omri, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_embedded_soldiers" } },
		new Contact { mission = "Checkpoint", objectName = "Samira", npcName = "Samira", sprite = SpriteName.youngPalestinianWoman1, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_checkpoint_patients" } },
		new Contact { mission = "Muhammed", objectName = "Muhammed", npcName = "Muhammed", sprite = SpriteName.muhammed, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_muhammed_checked" } },
		new Contact { mission = "Martyr", objectName = "Yusuf", npcName = "Yusuf", sprite = SpriteName.khaled, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_martyr_condolences" } },
		new Contact { mission = "KidnapMission", objectName = "Ingrid", npcName = "Ingrid", sprite = SpriteName.womanGreen, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_kidnap_appeal" } },
		new Contact { mission = "EndGame", objectName = "Miriam", npcName = "Miriam", sprite = SpriteName.israeliWoman2, position = new Vector3(2, 0, 1), scoredEvents = new string[] { "e_endgame_room" } },
	};

	/// The random walkers of the city.
	static readonly SpriteName[] Walkers = { SpriteName.averageMan, SpriteName.womanBlue, SpriteName.oldMan };

	/// Half the width of the walkable square around the origin.
	public const float Extent = 20;

	static readonly string[] BodyClips = { "Idle1", "Idle2", "Walk", "Run_Fast", "TakeNotesIdle", "TakeNotes", "Talk", "Talk1", "Talk2", "Talk3", "Talk4", "Talk5", "Talk6", "SmokeStart", "Smoke", "SmokeStop", "lookingAtWatch", "GivePlayer" };
	static readonly string[] HeadClips = { "BlankFace" };
	static readonly string[] MouthClips = { "BlankMouth", "A", "E_I", "O", "F", "M_P" };
	static readonly string[] EyeClips = { "Blink", "BlankEyes" };
	static readonly string[] EmotionClips = { "BlankEmotion", "Anger", "Sadness", "Joy", "Worry", "Disgust", "Surprise" };

	public static void Register()
	{
		Player.RegisterLevel(2, "mission", Build);

		foreach (Contact c in Contacts) Placeholder.Prefab("Missions/" + c.mission, MissionPrefab(c));
		Placeholder.Prefab("Characters/Mesh", CharacterMesh());

		GameObject serious = Placeholder.Object("SeriousGUI", typeof(SeriousGUI));
		Placeholder.Get<SeriousGUI>(serious).alignment1Icon = Placeholder.Texture("Israeli alignment", 16, 16);
		Placeholder.Get<SeriousGUI>(serious).alignment2Icon = Placeholder.Texture("Palestinian alignment", 16, 16);
		Placeholder.Prefab("Settings/SeriousGUI", serious);

		GameObject paper = Placeholder.Object("Writearticle", typeof(WriteArticle));
		WriteArticle layouts = Placeholder.Get<WriteArticle>(paper);
		layouts.enabled = false;
		layouts.thumb = Placeholder.Texture("Thumb", 16, 16);
		layouts.paper1.topImage = Placeholder.Texture("Paper 1 top", 478, 60); layouts.paper1.bottomImage = Placeholder.Texture("Paper 1 bottom", 478, 40);
		layouts.paper2.topImage = Placeholder.Texture("Paper 2 top", 478, 60); layouts.paper2.bottomImage = Placeholder.Texture("Paper 2 bottom", 478, 40);
		layouts.paper3.topImage = Placeholder.Texture("Paper 3 top", 478, 60); layouts.paper3.bottomImage = Placeholder.Texture("Paper 3 bottom", 478, 40);
		Placeholder.Prefab("Settings/Writearticle", paper);
	}

	/// A mission: its root tagged MissionPrefab, its contact, and the events its score counts.
	static GameObject MissionPrefab(Contact c)
	{
		GameObject root = Placeholder.Object(c.mission);
		root.tag = "MissionPrefab";
		Resources.Register("Missions/" + c.mission, root);
		AddScore(root, "_MissionStart");
		AddScore(root, "e_article");
		foreach (string e in c.scoredEvents) AddScore(root, e);

		GameObject contact = Placeholder.Object(c.objectName, typeof(ConversationAgent));
		contact.transform.parent = root.transform;
		contact.transform.position = c.position;
		contact.transform.rotation = Quaternion.LookRotation(-c.position);
		ConversationAgent agent = Placeholder.Get<ConversationAgent>(contact);
		agent.spriteName = c.sprite;
		agent.npcName = c.npcName;
		agent.isAvailableForConversation = true;
		agent.conversationPartI.conversationScript = (Script)Resources.Load("English/Conversations/" + c.mission, typeof(Script));
		contact.active = true;
		return root;
	}

	static void AddScore(GameObject root, string eventName)
	{
		MissionEventScore score = (MissionEventScore)root.AddComponent(typeof(MissionEventScore));
		score.eventName = eventName;
		score.score = 1;
	}

	/// A character's placeholder mesh: the master mover with its Animation and AnimationController,
	/// the bones the scripts look up, the hand locator, a body and the notebook and pen.
	static GameObject CharacterMesh()
	{
		GameObject root = Placeholder.Object("CharacterMesh");
		Resources.Register("Characters/Mesh", root);
		GameObject mover = Child(root, "MasterMover");
		mover.AddComponent(typeof(Animation));
		mover.AddComponent(typeof(AnimationController));
		GameObject bone = mover;
		foreach (string name in new string[] { "Root", "Root_ncl1_1", "Spine_1", "Spine_2", "Spine_3", "Neck", "Head" })
		{
			bone = Child(bone, name);
			bone.transform.localPosition = new Vector3(0, name == "Root" ? 0.9f : 0.15f, 0);
		}
		GameObject hand = Child(mover.transform.Find("Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3").gameObject, "R_Hand_Loc");
		hand.transform.localPosition = new Vector3(0.3f, -0.3f, 0.2f);
		Box(Child(mover, "Body"), new Vector3(0, 0.9f, 0), new Vector3(0.5f, 1.8f, 0.3f));
		Box(Child(mover, "NoteBlock"), new Vector3(0.2f, 1.1f, 0.2f), new Vector3(0.1f, 0.15f, 0.02f));
		Box(Child(mover, "Pen"), new Vector3(0.25f, 1.1f, 0.2f), new Vector3(0.01f, 0.12f, 0.01f));
		ActivateAll(mover.transform);
		return root;
	}

	static void ActivateAll(Transform t)
	{
		t.gameObject.active = true;
		foreach (Transform child in t) ActivateAll(child);
	}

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
		Mesh mesh = new Mesh();
		Vector3 h = size * 0.5f;
		mesh.vertices = new Vector3[] {
			center + new Vector3(-h.x, -h.y, -h.z), center + new Vector3(h.x, -h.y, -h.z), center + new Vector3(h.x, h.y, -h.z), center + new Vector3(-h.x, h.y, -h.z),
			center + new Vector3(-h.x, -h.y, h.z), center + new Vector3(h.x, -h.y, h.z), center + new Vector3(h.x, h.y, h.z), center + new Vector3(-h.x, h.y, h.z) };
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
		((MeshFilter)go.AddComponent(typeof(MeshFilter))).mesh = mesh;
		go.AddComponent(typeof(MeshRenderer));
	}

	static AnimationCollection Clips(string[] names, LAYER layer, WrapMode wrapMode, float length)
	{
		AnimationCollection c = new AnimationCollection();
		c.animations = new AnimationClip[names.Length];
		for (int i = 0; i < names.Length; i++) c.animations[i] = Placeholder.Animation(names[i], length);
		c.layer = layer;
		c.wrapMode = wrapMode;
		return c;
	}

	static AnimationCollection Clips(string[] names, LAYER layer, WrapMode wrapMode)
	{
		AnimationCollection c = Clips(names, layer, wrapMode, 1);
		foreach (AnimationClip clip in c.animations)
			if (clip.name.StartsWith("Talk") || clip.name == "TakeNotes" || clip.name == "GivePlayer") c.animations[Array.IndexOf(c.animations, clip)] = Placeholder.Animation(clip.name, 2.5f);
		return c;
	}

	/// The walkable ground: a grid of quads with a ground box under it.
	static GameObject WalkMesh()
	{
		GameObject ground = new GameObject("Ground");
		ground.layer = 8;
		BoxCollider box = (BoxCollider)ground.AddComponent(typeof(BoxCollider));
		box.center = new Vector3(0, -0.5f, 0);
		box.size = new Vector3(Extent * 4, 1, Extent * 4);

		GameObject walk = Placeholder.Object("WalkMesh", typeof(MeshCollider), typeof(PathFinder));
		walk.layer = 11;
		int cells = 10;
		float cell = Extent * 2 / cells;
		Vector3[] vertices = new Vector3[(cells + 1) * (cells + 1)];
		for (int z = 0; z <= cells; z++)
			for (int x = 0; x <= cells; x++)
				vertices[z * (cells + 1) + x] = new Vector3(-Extent + x * cell, 0, -Extent + z * cell);
		int[] triangles = new int[cells * cells * 6];
		int t = 0;
		for (int z = 0; z < cells; z++)
			for (int x = 0; x < cells; x++)
			{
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
		typeof(PathFinder).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pathFinder, null);
		return walk;
	}

	static GameObject Sprites()
	{
		GameObject go = Placeholder.Object("SpriteManager", typeof(SpriteManager));
		SpriteManager sm = Placeholder.Get<SpriteManager>(go);
		Transform mesh = ((GameObject)Resources.Load("Characters/Mesh", typeof(GameObject))).transform;
		sm.defaultMesh = mesh;
		sm.adultAnimations = Clips(BodyClips, LAYER.BODY, WrapMode.ClampForever);
		sm.headAnimations = Clips(HeadClips, LAYER.HEAD, WrapMode.ClampForever, 1);
		sm.mouthAnimations = Clips(MouthClips, LAYER.MOUTH, WrapMode.ClampForever, 0.2f);
		sm.eyeAnimations = Clips(EyeClips, LAYER.EYES, WrapMode.ClampForever, 0.1f);
		sm.emotionAnimations = Clips(EmotionClips, LAYER.EYE_REGION, WrapMode.ClampForever, 0.5f);
		AddSprite(go, SpriteName.malePlayer, mesh, true);
		AddSprite(go, SpriteName.femalePlayer, mesh, true);
		foreach (Contact c in Contacts) AddSprite(go, c.sprite, mesh, true);
		foreach (SpriteName walker in Walkers) AddSprite(go, walker, mesh, false);
		return go;
	}

	static void AddSprite(GameObject go, SpriteName name, Transform mesh, bool special)
	{
		SpriteManagerMesh smm = (SpriteManagerMesh)go.AddComponent(typeof(SpriteManagerMesh));
		smm.spriteName = name;
		smm.mesh = mesh;
		smm.includeAdultAnimations = true;
		smm.includeFacialAnimations = true;
		smm.isSpecial = special;
	}

	static GameObject Sounds()
	{
		GameObject go = Placeholder.Object("SoundManager", typeof(SoundManager));
		SoundManager sm = Placeholder.Get<SoundManager>(go);
		sm.defaultClip = Placeholder.Clip("Default sound", 1);
		AddSound(go, "PalestinianCityAmbience", 30, 0.8f);
		AddSound(go, "DesertAmbience", 30, 0.6f);
		AddSound(go, "IsraeliCityAmbience", 30, 0.8f);
		AddSound(go, "PlayerWalk", 0.6f, 0.5f);
		AddSound(go, "PlayerRun", 0.4f, 0.6f);
		return go;
	}

	static void AddSound(GameObject go, string soundName, float length, float volume)
	{
		AUXAudioSource s = (AUXAudioSource)go.AddComponent(typeof(AUXAudioSource));
		s.soundName = soundName;
		s.clip = Placeholder.Clip(soundName, length);
		s.volume = volume;
	}

	static GameObject MainCamera()
	{
		GameObject go = Placeholder.MainCamera();
		go.AddComponent(typeof(PersCamera));
		go.AddComponent(typeof(DialogueCamera));
		PersCamera pc = Placeholder.Get<PersCamera>(go);
		pc.zoom = pc.targetZoom = 15;
		pc.minZoom = 5;
		pc.maxZoom = 20;
		pc.tiltAtMinZoom = 35;
		pc.tiltAtMaxZoom = 60;
		pc.canZoom = pc.canRotate = pc.canTrack = true;
		pc.minBounds = new Vector3(-Extent, 0, -Extent);
		pc.maxBounds = new Vector3(Extent, 0, Extent);
		DialogueCamera dc = Placeholder.Get<DialogueCamera>(go);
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
		GameObject walk = WalkMesh();
		GameObject sprites = Sprites();
		GameObject sounds = Sounds();
		GameObject camera = MainCamera();

		GameObject managers = Placeholder.Object("Managers", typeof(ConversationManager), typeof(MissionManager), typeof(NPCManager), typeof(MissionScoreKeeper));

		GameObject gui = Placeholder.Object("GUI", typeof(IngameGUI), typeof(OverlayGUI), typeof(ConversationGUI));
		GameObject quotes = Placeholder.Object("QuoteManager", typeof(QuoteManager), typeof(WriteArticle));
		WriteArticle article = Placeholder.Get<WriteArticle>(quotes);
		article.enabled = false;
		article.thumb = Placeholder.Texture("Thumb", 16, 16);

		GameObject map = Placeholder.Object("MiniMap", typeof(MiniMap));
		MiniMap miniMap = Placeholder.Get<MiniMap>(map);
		miniMap.map = Placeholder.Texture("City map", 512, 512);
		miniMap.bottomLeft = new GameObject("Map bottom left").transform;
		miniMap.bottomLeft.position = new Vector3(-Extent, 0, -Extent);
		miniMap.topRight = new GameObject("Map top right").transform;
		miniMap.topRight.position = new Vector3(Extent, 0, Extent);

		GameObject player = Placeholder.Object("Player", typeof(PersPlayer));
		player.transform.position = new Vector3(0, 0, -4);

		// The HUD's skin, a prop the journalist can click, the map's own places and the repeated missions' dealers.
		Placeholder.Get<IngameGUI>(gui).skin = Placeholder.Skin("Ingame skin");
		GameObject prop = Placeholder.Object("Notice board", typeof(InteractiveProp), typeof(BoxCollider));
		prop.layer = 9;
		prop.transform.position = new Vector3(-2, 0, 0);
		Box(prop, new Vector3(0, 1, 0), new Vector3(1, 2, 0.2f));
		((BoxCollider)prop.GetComponent(typeof(BoxCollider))).center = new Vector3(0, 1, 0);
		((BoxCollider)prop.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 2, 0.2f);
		InteractiveProp notices = Placeholder.Get<InteractiveProp>(prop);
		notices.helpText = "PropNoticeBoard";
		notices.setVariable = "read_notices";
		notices.signal = "e_read_notices";
		miniMap.customMapEntries = new MiniMap.CustomMapEntry[] { MapEntry("MAPHotel", new Vector3(-15, 0, -15)), MapEntry("MAPCheckpoint", new Vector3(15, 0, 15), "Checkpoint") };

		GameObject grinding = Placeholder.Object("GrindingManager", typeof(GrindingManager));
		GrindingManager repeated = Placeholder.Get<GrindingManager>(grinding);
		repeated.mission1 = Grinding("Embedded", "Martyr", "EndGame");
		repeated.mission2 = Grinding("Checkpoint", "Muhammed", "Embedded");
		repeated.serial1 = new GameObject[] { GrindingObject("Serial1a"), GrindingObject("Serial1b") };
		GameObject palestinianDealer = Dealer("PalestinianDealer", "Karim", SpriteName.averageMan, new Vector3(-5, 0, 2));
		GameObject israeliDealer = Dealer("IsraeliDealer", "Avi", SpriteName.oldMan, new Vector3(5, 0, 3));

		Placeholder.Activate(walk, sprites, sounds, camera, managers, gui, quotes, map, player, prop, grinding, palestinianDealer, israeliDealer);
	}

	static MiniMap.CustomMapEntry MapEntry(string textID, Vector3 position, params string[] hideIn)
	{
		MiniMap.CustomMapEntry entry = new MiniMap.CustomMapEntry();
		entry.textID = textID;
		entry.worldPosition = position;
		entry.hideIn = hideIn;
		return entry;
	}

	/// A repeated mission: the objects its events place and the dealers' conversations (stand-ins: other contacts' ones).
	static GrindingManager.GrindingMissions Grinding(string mission, string palestinianScript, string israeliScript)
	{
		GrindingManager.GrindingMissions g = new GrindingManager.GrindingMissions();
		g.missionName = mission;
		g.palestine1 = GrindingObject(mission + "Palestine1");
		g.palestine2 = GrindingObject(mission + "Palestine2");
		g.israeli1 = GrindingObject(mission + "Israeli1");
		g.israeli2 = GrindingObject(mission + "Israeli2");
		g.palestinianScript = (Script)Resources.Load("English/Conversations/" + palestinianScript, typeof(Script));
		g.israeliScript = (Script)Resources.Load("English/Conversations/" + israeliScript, typeof(Script));
		return g;
	}

	static GameObject GrindingObject(string name)
	{
		return Placeholder.Prefab("Grinding/" + name, Placeholder.Object(name));
	}

	/// A dealer: a contact with nothing to say until a repeated mission gives them a conversation.
	static GameObject Dealer(string name, string npcName, SpriteName sprite, Vector3 position)
	{
		GameObject go = Placeholder.Object(name, typeof(ConversationAgent));
		go.transform.position = position;
		ConversationAgent agent = Placeholder.Get<ConversationAgent>(go);
		agent.spriteName = sprite;
		agent.npcName = npcName;
		agent.isAvailableForConversation = true;
		return go;
	}
}
