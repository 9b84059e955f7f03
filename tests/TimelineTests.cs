/*
 * Drives scripted actors in the Checkpoint scene: EnterMission loads it, Actor builds an inactive
 * NPC whose state list names the signal that starts it and whose step list begins with a
 * TimelineSetup, Add appends further steps, and Placeholder.Activate hands the finished actors to
 * the game. Tests add every step before activation, in the order the steps should run. Each test
 * then advances frames with Player.Step or Run and checks poses, fired signals, game mode, time
 * scale, camera and object state. Near, Fired, FadeAlpha and small builders keep the checks short.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// Scripted actors: states started by mission signals and the steps they run.
public class TimelineTests : GameTest
{
	/// The Checkpoint mission started through the menu, stopped on the frame its scene is loaded,
	/// before the player's first frame.
	static void EnterMission()
	{
		StartAtMenu();
		Click("Play a mission");
		Click("Create game");
		Click("The Checkpoint");
		GUIHost.ClickText("Start mission");
		// At most 100 steps are tried, so a scene that never loads fails on the assertion below
		// instead of looping forever.
		for (int i = 0; i < 100 && Application.loadedLevel != 2; i++) Player.Step();
		Assert.Equal(2, Application.loadedLevel);
	}

	/// An inactive actor placed at a point, with one state whose setup pose is that point.
	static T Actor<T>(string name, Vector3 at, string state = "s_MissionStart") where T : NPC
	{
		GameObject go = Placeholder.Object(name, typeof(T), typeof(TimelineSetup));
		go.transform.position = at;
		T npc = Placeholder.Get<T>(go);
		npc.spriteName = SpriteName.averageMan;
		TimelineSetup setup = Placeholder.Get<TimelineSetup>(go);
		// The setup pose equals the placement, so the actor stays put when its state starts unless
		// a test changes the setup.
		setup.startPosition = at;
		// One state, named after the signal that starts it: the mission start by default, while
		// "e_call", "e_cut" or "e_never" hold the actor until that signal.
		npc._states = new string[] { state };
		// The setup is the first step, which is what puts the actor at its pose before the steps
		// Add appends.
		npc._actionList0 = new MonoBehaviourExt[] { setup };
		return npc;
	}

	static NPC Actor(string name, Vector3 at, string state = "s_MissionStart") { return Actor<NPC>(name, at, state); }

	/// A step added to the end of the actor's state.
	static T Add<T>(NPC npc) where T : MonoBehaviourExt
	{
		T step = (T)npc.gameObject.AddComponent(typeof(T));
		MonoBehaviourExt[] list = npc._actionList0;
		// Array.Resize puts a longer copy into the local; only writing it back to _actionList0
		// makes the new step part of the state.
		Array.Resize(ref list, list.Length + 1);
		list[list.Length - 1] = step;
		npc._actionList0 = list;
		return step;
	}

	static bool Fired(string signal) { return MissionManager.get.EventFired(signal); }

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		// The distance between the vectors is checked rather than each axis, and both vectors go
		// into the failure message.
		Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", is " + actual);
	}

	[Fact]
	public void TheMissionStartPutsAnActorAtItsStartPoseAndRunsItsStepsInOrder()
	{
		EnterMission();
		NPC guard = Actor("Guard", new Vector3(5, 0, 5));
		TimelineSetup setup = Placeholder.Get<TimelineSetup>(guard.gameObject);
		// The setup pose (3, 0, 2) facing +x differs from the placement (5, 0, 5), so the checks
		// below show the setup decides where the actor starts.
		setup.startPosition = new Vector3(3, 0, 2);
		setup.startDirection = Vector3.right;
		Add<WaitAction>(guard).time = 1;
		Add<SendSignalAction>(guard).signal = "e_guard_ready";
		Placeholder.Activate(guard.gameObject);

		Player.Step();
		Assert.True(Fired("s_MissionStart"));
		Assert.Equal("s_MissionStart", guard.currentState);
		Near(new Vector3(3, 0, 2), guard.transform.position);
		Near(Vector3.right, guard.transform.forward);
		// The one-second wait is bracketed: no signal at 0.9 s, sent by 1.1 s.
		Run(0.9f);
		Assert.False(Fired("e_guard_ready"));
		Run(0.2f);
		Assert.True(Fired("e_guard_ready"));
		NoErrors();
	}

	[Fact]
	public void AWaitingActorGoesOnInTheFrameAnotherActorSendsItsSignal()
	{
		EnterMission();
		GameObject flag = new GameObject("Flag");
		flag.transform.position = new Vector3(-6, 0, 3);
		NPC sentry = Actor("Sentry", new Vector3(0, 0, 3));
		Add<WaitForSignalAction>(sentry).signal = "e_go";
		Add<TeleportAction>(sentry).newPosition = new Vector3(1, 0, 0);
		NPC gunner = Actor("Gunner", new Vector3(-3, 0, 3));
		AimAction aim = Add<AimAction>(gunner);
		aim.signal = "e_go";
		// From (−3, 0, 3) the flag at (−6, 0, 3) lies in −x, so aiming turns the gunner to face
		// −x.
		aim.lookAtObject = flag;
		Add<TeleportAction>(gunner).newPosition = new Vector3(0, 0, 1);
		NPC officer = Actor("Officer", new Vector3(3, 0, 3));
		Add<WaitAction>(officer).time = 0.5f;
		Add<SendSignalAction>(officer).signal = "e_go";
		Placeholder.Activate(sentry.gameObject, gunner.gameObject, officer.gameObject);

		Run(0.2f);
		Near(-Vector3.right, gunner.transform.forward);
		// The flag moves straight +z of the gunner, to check that the aim follows its target each
		// frame rather than once.
		flag.transform.position = new Vector3(-3, 0, 8);
		Player.Step();
		Near(Vector3.forward, gunner.transform.forward);
		while (!Fired("e_go")) Player.Step();
		// The loop stops in the frame the officer's signal fired, and both waiting actors have
		// already teleported: (1, 0, 0) added to (0, 0, 3) and (0, 0, 1) added to (−3, 0, 3).
		Near(new Vector3(1, 0, 3), sentry.transform.position);
		Near(new Vector3(-3, 0, 4), gunner.transform.position);
		NoErrors();
	}

	[Fact]
	public void ASignalThatEndsAWaitBehindAStepPutInFrontFinishesTheWaitNotThatStep()
	{
		EnterMission();
		NPC guard = Actor("Guard", new Vector3(0, 0, 3));
		Add<WaitForSignalAction>(guard).signal = "e_go";
		Add<SendSignalAction>(guard).signal = "e_gone";
		Placeholder.Activate(guard.gameObject);
		Run(0.1f);
		// A turn put in front, as a talk or a walk's animation is: it plays Idle1 (1 s), then turns.
		guard.AddToQueue(new TurnAction(), true);
		Run(0.5f);
		// The signal arrives half a second into the turn's one-second idle.
		MissionManager.get.FireMissionEvent("e_go");
		Run(0.1f);
		Near(Vector3.forward, guard.transform.forward);
		// A tenth later the turn is still idling and the wait behind it has not let e_gone
		// through.
		Assert.False(Fired("e_gone"));
		Run(0.5f);
		Near(Vector3.right, guard.transform.forward);
		// At 1.1 s the turn has ended facing +x, and the remembered signal has ended the wait.
		Assert.True(Fired("e_gone"));
		NoErrors();
	}

	[Fact]
	public void ASignalAnActorNoLongerWaitsForLeavesItsNextStepAlone()
	{
		EnterMission();
		NPC runner = Actor("Runner", new Vector3(0, 0, 3));
		Add<WaitForSignalAction>(runner).signal = "e_go";
		Add<WalkAction>(runner).points = new Vector3[] { new Vector3(0, 0, 20) };
		Placeholder.Activate(runner.gameObject);
		Run(0.1f);
		MissionManager.get.FireMissionEvent("e_go");
		Run(1);
		Vector3 at = runner.transform.position;
		// Past z = 4 after a second of walking, so the first e_go ended the wait.
		Assert.True(at.z > 4);
		MissionManager.get.FireMissionEvent("e_go");
		// A second e_go, with the wait already done, must not move the runner; the position is
		// read back before any frame runs.
		Assert.Equal(at, runner.transform.position);
		NoErrors();
	}

	static GameObject Thing(string name, Vector3 at)
	{
		GameObject go = new GameObject(name);
		// The renderer gives the object bounds; the crate created below is lifted by half their
		// height.
		go.AddComponent(typeof(MeshRenderer));
		go.transform.position = at;
		return go;
	}

	static void Manipulate(NPC npc, ObjectActionType type, GameObject go, Vector3 at, CoordinateSystem system)
	{
		ObjectAction step = Add<ObjectAction>(npc);
		step.actionType = type;
		step.objectInQuestion = go;
		step.newPosition = at;
		step.coordinateSystem = system;
	}

	/// <summary>
	/// For steps that need only the object, zero and GLOBAL fill the position arguments.
	/// </summary>
	static void Manipulate(NPC npc, ObjectActionType type, GameObject go) { Manipulate(npc, type, go, Vector3.zero, CoordinateSystem.GLOBAL); }

	[Fact]
	public void ObjectStepsCreateMoveDestroyActivateAndHideObjects()
	{
		EnterMission();
		GameObject crate = Thing("Crate", new Vector3(0, 0, 10));
		GameObject barrel = Thing("Barrel", new Vector3(0, 0, 12));
		GameObject sign = Thing("Sign", new Vector3(0, 0, 14));
		MonoBehaviour signScript = (MonoBehaviour)sign.AddComponent(typeof(ExplosionObject));
		GameObject statue = new GameObject("Statue");
		GameObject body = Thing("Statue body", Vector3.zero);
		body.transform.parent = statue.transform;
		GameObject lamp = Thing("Lamp", new Vector3(0, 0, 16));

		// Placed facing +x: its local points turn with it.
		NPC stagehand = Actor("Stagehand", new Vector3(4, 0, 4));
		stagehand.transform.rotation = Quaternion.LookRotation(Vector3.right);
		// The setup direction is +x too, so applying the start pose keeps that heading.
		Placeholder.Get<TimelineSetup>(stagehand.gameObject).startDirection = Vector3.right;
		// Local (0, 0, 2) for an actor at (4, 0, 4) facing +x is two units ahead of it, (6, 0, 4)
		// in world space.
		Manipulate(stagehand, ObjectActionType.CREATE, crate, new Vector3(0, 0, 2), CoordinateSystem.LOCAL);
		Manipulate(stagehand, ObjectActionType.MOVE, crate, new Vector3(1, 0, 1), CoordinateSystem.GLOBAL);
		Manipulate(stagehand, ObjectActionType.DESTROY, barrel);
		// Deactivating the sign also disables its ExplosionObject script; activating restores
		// both.
		Manipulate(stagehand, ObjectActionType.DEACTIVATE, sign);
		// Hiding the statue, which has no renderer itself, deactivates its child body.
		Manipulate(stagehand, ObjectActionType.HIDE, statue);
		InstantiatePrefabAction put = Add<InstantiatePrefabAction>(stagehand);
		put.prefab = lamp;
		put.position = new Vector3(-2, 0, 6);
		Add<WaitAction>(stagehand).time = 1;
		Manipulate(stagehand, ObjectActionType.ACTIVATE, sign);
		Manipulate(stagehand, ObjectActionType.SHOW, statue);
		Placeholder.Activate(stagehand.gameObject);

		// Every step up to the wait has run by the end of the first frame.
		Player.Step();
		// Lifted by half the height of the unit-box renderer, to stand on the point.
		Near(new Vector3(6, 0.5f, 4), GameObject.Find("Crate(Clone)").transform.position);
		Near(new Vector3(1, 0.5f, 1), crate.transform.position);
		// A destroyed object compares equal to null through Unity's equality.
		Assert.True(barrel == null);
		Assert.False(sign.active);
		Assert.False(signScript.enabled);
		Assert.False(body.active);
		Near(new Vector3(-2, 0, 6), GameObject.Find("Lamp(Clone)").transform.position);
		// After the one-second wait the sign and the statue's body come back.
		Run(1.1f);
		Assert.True(sign.active);
		Assert.True(signScript.enabled);
		Assert.True(body.active);
		NoErrors();
	}

	static void Visibility(NPC npc, VisibilityActionType type, string objectName = "", string locator = "")
	{
		VisibilityAction step = Add<VisibilityAction>(npc);
		step.actionType = type;
		step.objectName = objectName;
		step.newLocator = locator;
	}

	[Fact]
	public void VisibilityStepsFadeTheActorSwitchItsPropsAndItsTalkAndChangeATexture()
	{
		EnterMission();
		NPC vendor = Actor("Vendor", new Vector3(2, 0, 4));
		GameObject hat = Thing("Hat", Vector3.zero);
		// The MeshOne tag is what the texture step's objectTag selects.
		hat.tag = "MeshOne";
		hat.transform.parent = vendor.transform;
		GameObject notebook = Thing("Notebook", Vector3.zero);
		notebook.AddComponent(typeof(CharacterProp));
		notebook.transform.parent = vendor.transform;
		Texture2D striped = Placeholder.Texture("Striped hat");

		Visibility(vendor, VisibilityActionType.HIDE_PROP, "Hat");
		Visibility(vendor, VisibilityActionType.DISABLE_TALK);
		Visibility(vendor, VisibilityActionType.CHANGE_LOCATOR, "Notebook", "Head");
		ChangeTextureAction paint = Add<ChangeTextureAction>(vendor);
		paint.objectTag = ChangeTextureAction.TextureTag.MeshOne;
		paint.newTexture = striped;
		Visibility(vendor, VisibilityActionType.FADE_OUT);
		Add<WaitAction>(vendor).time = 1;
		Visibility(vendor, VisibilityActionType.FADE_IN);
		Visibility(vendor, VisibilityActionType.SHOW_PROP, "Hat");
		Visibility(vendor, VisibilityActionType.ENABLE_TALK);
		Placeholder.Activate(vendor.gameObject);
		// Talk is switched on before any frame runs, so DISABLE_TALK has something to switch off.
		vendor.isAvailableForConversation = true;

		Player.Step();
		Assert.False(vendor.IsVisible());
		Assert.False(notebook.renderer.enabled);
		Assert.False(vendor.isAvailableForConversation);
		// Assert.Same: the given texture object itself is put on the hat's material.
		Assert.Same(striped, hat.renderer.material.mainTexture);
		Near(Utilities.FindTransformByName(vendor.transform, "Head").position, notebook.transform.position, 0.001f);
		Run(0.5f);
		Assert.False(hat.renderer.enabled);
		// At 1.1 s the wait is over: the actor, its props and its talk are back.
		Run(0.6f);
		Assert.True(vendor.IsVisible());
		Assert.True(notebook.renderer.enabled);
		Assert.True(hat.renderer.enabled);
		Assert.True(vendor.isAvailableForConversation);
		NoErrors();
	}

	/// Three resting body parts under the actor, as a rigged character has.
	static Rigidbody[] BodyParts(NPC npc)
	{
		Rigidbody[] parts = new Rigidbody[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject part = new GameObject("Part " + i);
			part.transform.parent = npc.transform;
			part.transform.localPosition = new Vector3(0, 0.5f * i, 0);
			parts[i] = (Rigidbody)part.AddComponent(typeof(Rigidbody));
			// Kinematic and without gravity, the parts stay still until an explosion wakes them.
			parts[i].isKinematic = true;
			parts[i].useGravity = false;
		}
		return parts;
	}

	[Fact]
	public void PhysicsStepsThrowAnObjectAndAnExplosionThrowsTheNPCsAndObjectsInItsRadius()
	{
		EnterMission();
		GameObject stone = new GameObject("Stone");
		stone.AddComponent(typeof(Rigidbody));
		// Registering the stone as the prefab at Props/Stone is what the throw step instantiates,
		// found below as "Stone(Clone)".
		Placeholder.Prefab("Props/Stone", stone);
		GameObject cart = Placeholder.Object("Cart", typeof(ExplosionObject), typeof(Rigidbody));
		cart.transform.position = new Vector3(2, 0, 10);
		Rigidbody cartBody = Placeholder.Get<Rigidbody>(cart);
		cartBody.isKinematic = true;
		cartBody.useGravity = false;

		NPC sapper = Actor("Sapper", new Vector3(0, 0, 6));
		CreatePhysicsObjectAction toss = Add<CreatePhysicsObjectAction>(sapper);
		toss.objectPrefab = (Rigidbody)stone.GetComponent(typeof(Rigidbody));
		toss.locator = "R_Hand_Loc";
		toss.direction = Vector3.up;
		toss.force = 500;
		toss.lifetime = 1;
		Add<WaitAction>(sapper).time = 2.5f;
		ExplosionAction blast = Add<ExplosionAction>(sapper);
		blast.position = new Vector3(0, 0, 10);
		blast.radius = 5;
		// This flag lets the blast turn the victim's kinematic parts into moving bodies.
		blast.wakeLatentRigidBodies = true;
		// The victim is 2 units from the blast centre (0, 0, 10), inside radius 5; Far away is 8
		// units off; the cart is 2 units away on the +x side.
		NPC victim = Actor("Victim", new Vector3(-2, 0, 10));
		Rigidbody[] parts = BodyParts(victim);
		NPC farAway = Actor("Far away", new Vector3(0, 0, 18));
		BodyParts(farAway);
		Placeholder.Activate(cart, sapper.gameObject, victim.gameObject, farAway.gameObject);

		Player.Step();
		Transform thrown = GameObject.Find("Stone(Clone)").transform;
		Near(Utilities.FindTransformByName(sapper.transform, "R_Hand_Loc").position, thrown.position, 0.25f);
		float height = thrown.position.y;
		Run(0.2f);
		Assert.True(thrown.position.y > height + 1);
		Run(1);
		// A lifetime of 1 is why the stone is gone by 1.2 s.
		Assert.True(thrown == null);

		// 2.6 s in all, past the 2.5 s wait, so the blast has gone off.
		Run(1.4f);
		Assert.False(victim.enabled);
		Assert.DoesNotContain(victim, NPCManager.get.GetNPCs().ToArray());
		Assert.True(farAway.enabled);
		// The victim stood on the −x side of the blast, so at least one woken part moves in −x,
		// while the cart on the +x side moves in +x.
		Assert.Contains(parts, p => !p.isKinematic && p.velocity.x < 0);
		Assert.True(cartBody.velocity.x > 0);
		NoErrors();
	}

	[Fact]
	public void AnExplosionAtTheMissionStartThrowsTheObjectsInItsRadiusToo()
	{
		EnterMission();
		GameObject cart = Placeholder.Object("Cart", typeof(ExplosionObject), typeof(Rigidbody));
		cart.transform.position = new Vector3(2, 0, 10);
		Rigidbody cartBody = Placeholder.Get<Rigidbody>(cart);
		// Here the cart stays non-kinematic, only without gravity, and the blast is the actor's
		// first step.
		cartBody.useGravity = false;
		NPC sapper = Actor("Sapper", new Vector3(0, 0, 6));
		ExplosionAction blast = Add<ExplosionAction>(sapper);
		blast.position = new Vector3(0, 0, 10);
		blast.radius = 5;
		Placeholder.Activate(cart, sapper.gameObject);
		Run(0.5f);
		Assert.True(cartBody.velocity.x > 0);
		NoErrors();
	}

	[Fact]
	public void AnActorHumsWhileItWalksItsLegsThenFacesAPointPlaysAClipToItsEndAndTurns()
	{
		EnterMission();
		NPC walker = Actor("Walker", new Vector3(0, 0, 4));
		PlaySoundAction hum = Add<PlaySoundAction>(walker);
		hum.soundMode = SoundMode.LOOP;
		hum.soundName = "PlayerRun";
		// The walk points are offsets from the start pose: from (0, 0, 4) to (0, 0, 6), then to
		// (2, 0, 6).
		Add<WalkAction>(walker).points = new Vector3[] { new Vector3(0, 0, 2), new Vector3(2, 0, 2) };
		PlaySoundAction hush = Add<PlaySoundAction>(walker);
		hush.soundMode = SoundMode.STOP;
		hush.soundName = "PlayerRun";
		FacePointAction face = Add<FacePointAction>(walker);
		face.LookAtPlayer = false;
		face.point = Vector3.right;
		Add<AnimationAction>(walker).animationName = "Talk";
		Add<TurnAction>(walker).degrees = 90;
		Add<SendSignalAction>(walker).signal = "e_done";
		Placeholder.Activate(walker.gameObject);

		// 1.5 units a second, from the start pose along the first leg, then the second.
		Run(1);
		Near(new Vector3(0, 0, 5.5f), walker.transform.position, 0.1f);
		Near(Vector3.forward, walker.transform.forward);
		Assert.True(((AudioSource)walker.transform.Find("PlayerRun").GetComponent(typeof(AudioSource))).isPlaying);
		Run(1);
		Near(new Vector3(1.2f, 0, 6), walker.transform.position, 0.1f);
		Run(1);
		Near(new Vector3(2, 0, 6), walker.transform.position, 0.2f);
		Near(Vector3.right, walker.transform.forward);
		// The STOP step has removed the PlayerRun child, not just silenced it.
		Assert.Null(walker.transform.Find("PlayerRun"));
		Assert.True(walker.AnimationController.IsPlaying("Talk"));
		Run(1.5f);
		// At 4.5 s the Talk clip is still playing, so the turn and the signal wait.
		Assert.False(Fired("e_done"));
		Run(1.7f);
		// Turning +x by 90 degrees about y gives −z, the final heading.
		Near(-Vector3.forward, walker.transform.forward);
		Assert.True(Fired("e_done"));
		NoErrors();
	}

	static ManipulatePlayerAction PlayerStep(NPC npc, PlayerManipulationType type)
	{
		ManipulatePlayerAction step = Add<ManipulatePlayerAction>(npc);
		step.actionType = type;
		return step;
	}

	[Fact]
	public void PlayerStepsMoveHideStillDressAndWalkThePlayer()
	{
		EnterMission();
		Texture2D male = Placeholder.Texture("Male coat"), female = Placeholder.Texture("Female coat");
		NPC director = Actor("Director", new Vector3(-4, 0, 0));
		ManipulatePlayerAction teleport = PlayerStep(director, PlayerManipulationType.TELEPORT);
		teleport.point = new Vector3(5, 0, 0);
		teleport.applyRotation = true;
		// Facing (5, 0, 5) from (5, 0, 0) is +z.
		teleport.facePoint = new Vector3(5, 0, 5);
		PlayerStep(director, PlayerManipulationType.DEACTIVATE);
		PlayerStep(director, PlayerManipulationType.HIDE);
		Add<PlayerAnimationAction>(director).animationName = "TakeNotes";
		PlayerStep(director, PlayerManipulationType.SHOW);
		PlayerStep(director, PlayerManipulationType.ACTIVATE);
		ManipulatePlayerAction dress = PlayerStep(director, PlayerManipulationType.CHANGE_TEXTURE);
		dress.objectTag = TextureTag.BODY;
		dress.newTextureMale = male;
		dress.newTextureFemale = female;
		PlayerStep(director, PlayerManipulationType.WALK_TO).point = new Vector3(5, 0, 3);
		Placeholder.Activate(director.gameObject);
		PersPlayer player = PersPlayer.get;

		Player.Step();
		GameObject body = Utilities.FindTransformByName(player.transform, "Body").gameObject;
		// The body is tagged after the first frame but before the CHANGE_TEXTURE step runs, so
		// that step can find it by tag.
		body.tag = "BODY";
		Near(new Vector3(5, 0, 0), player.transform.position);
		Near(Vector3.forward, player.transform.forward);
		Assert.True(player.Disabled);
		Assert.False(player.IsVisible());
		Assert.False(body.active);
		Assert.True(player.AnimationController.IsPlaying("TakeNotes"));
		// The animation step holds SHOW and ACTIVATE until TakeNotes ends, which is within 2.5 s.
		Run(2.5f);
		Assert.True(body.active);
		Assert.True(player.IsVisible());
		Assert.False(player.Disabled);
		Assert.Same(female, body.renderer.material.mainTexture);
		Run(0.5f);
		// By 3 s the walk to (5, 0, 3) has begun.
		Assert.True(player.AnimationController.IsPlaying("Walk"));
		Run(4);
		Near(new Vector3(5, 0, 3), player.transform.position, 0.2f);
		NoErrors();
	}

	[Fact]
	public void AContactsTalkStepDrawsThePlayerIntoItsConversation()
	{
		EnterMission();
		ConversationAgent rami = Actor<ConversationAgent>("Rami", new Vector3(-3, 0, 2), "e_call");
		rami.npcName = "Rami";
		rami.conversationPartI.conversationScript = (Script)Resources.Load("English/Conversations/Checkpoint", typeof(Script));
		Add<TalkToPlayerAction>(rami);
		Placeholder.Activate(rami.gameObject);
		Run(1);
		// With no "e_call" yet the actor's state has not started and the mode stays PLAYING.
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);

		MissionManager.get.FireMissionEvent("e_call");
		Run(0.5f);
		// Half a second after the signal the talk step has opened the conversation from the loaded
		// script.
		Assert.Equal(GameMode.TALKING, MissionManager.gameMode);
		Assert.True(PersPlayer.get.IsTalking());
		Assert.True(OnScreen("Rami"));
		Assert.True(OnScreen("Goodbye. I will come back when the line has moved."));
		NoErrors();
	}

	[Fact]
	public void TimeStepsSlowFadeAndStopTheTimeAndCarStepsHideAndShowTheCars()
	{
		EnterMission();
		GameObject car = Placeholder.Object("Car", typeof(CarDriving));
		car.transform.position = new Vector3(-15, 0, -10);
		foreach (string name in new string[] { "CarCollisionSensor", "CarBackSensor" })
			new GameObject(name).AddComponent(typeof(CollisionSensor)).transform.parent = car.transform;
		GameObject carBody = Thing("Car body", car.transform.position);
		carBody.transform.parent = car.transform;
		RoadNode roadEnd = (RoadNode)new GameObject("Road end").AddComponent(typeof(RoadNode));
		roadEnd.transform.position = new Vector3(30, 0, -10);
		Placeholder.Get<CarDriving>(car).SetTargetNode(roadEnd);

		NPC keeper = Actor("Timekeeper", new Vector3(-4, 0, 0));
		Add<ManipulateCarsAction>(keeper).actionType = ManipulateCarsActionType.HIDE;
		// Without a time frame the scale is set at once: 0.5 on the first frame.
		Add<ManipulateTimeAction>(keeper).timeScale = 0.5f;
		Add<WaitAction>(keeper).time = 1;
		ManipulateTimeAction fade = Add<ManipulateTimeAction>(keeper);
		fade.timeScale = 1;
		fade.timeFrame = 1;
		fade.waitForAction = true;
		Add<ManipulateCarsAction>(keeper).actionType = ManipulateCarsActionType.SHOW;
		Add<WaitAction>(keeper).time = 2;
		ManipulateTimeAction stop = Add<ManipulateTimeAction>(keeper);
		stop.timeScale = 0;
		stop.timeFrame = 1;
		stop.waitForAction = true;
		Add<SendSignalAction>(keeper).signal = "e_stopped";
		Placeholder.Activate(car, keeper.gameObject);

		Player.Step();
		Assert.Equal(0.5f, Time.timeScale);
		Assert.False(carBody.renderer.enabled);
		Vector3 parked = car.transform.position;
		// At half speed the one-second wait is not over at 1.9 s, and the hidden car has not
		// moved.
		Run(1.9f);
		Assert.Equal(parked, car.transform.position);
		Assert.Equal(0.5f, Time.timeScale);
		Run(0.6f);
		// At 2.5 s the one-second fade back to 1 is under way, and the cars stay hidden because
		// the fade waits before SHOW runs.
		Assert.InRange(Time.timeScale, 0.55f, 0.95f);
		Assert.False(carBody.renderer.enabled);
		Run(1.5f);
		Assert.Equal(1, Time.timeScale);
		Assert.True(carBody.renderer.enabled);
		Run(0.5f);
		// Shown again at normal speed, the car drives off in +x.
		Assert.True(car.transform.position.x > parked.x + 0.1f);
		// A fade to a stop ends after its time frame, though the scaled time slows with it.
		Run(3);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Fired("e_stopped"));
		NoErrors();
	}

	[Fact]
	public void CarStepsRampTheActorsSpeedUpAlongItsLineAndDownToAStop()
	{
		EnterMission();
		NPC truck = Actor("Truck", new Vector3(-6, 0, 0));
		CarAccelerationAction speedUp = Add<CarAccelerationAction>(truck);
		speedUp.destination = new Vector3(-6, 0, 20);
		speedUp.speed = 10;
		CarBrakeAction brake = Add<CarBrakeAction>(truck);
		brake.destination = new Vector3(-6, 0, 40);
		brake.speed = 10;
		Placeholder.Activate(truck.gameObject);

		// 2.5 units/s² for 4 s: 5 units after 2 s, 20 after 4; then 10 units/s down to 0 in 4 s more.
		Run(2);
		Near(new Vector3(-6, 0, 5), truck.transform.position, 0.15f);
		Run(2);
		Near(new Vector3(-6, 0, 20), truck.transform.position, 0.4f);
		Run(2);
		// Braking from 10 units/s over 4 s: after 2 s, 10·2 − ½·2.5·2² = 15 units past z = 20, so
		// z = 35.
		Near(new Vector3(-6, 0, 35), truck.transform.position, 0.3f);
		Run(2.5f);
		Near(new Vector3(-6, 0, 40), truck.transform.position, 0.3f);
		NoErrors();
	}

	static float FadeAlpha()
	{
		// alpha is a private instance field of PersCamera read by reflection; GetField returns
		// null if no such field exists, and the call then throws.
		return (float)typeof(PersCamera).GetField("alpha", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PersCamera.get);
	}

	static void Shot(CameraController director, Vector3 at, float fieldOfView)
	{
		// Each shot is named by its index before it is appended.
		GameObject shot = new GameObject("Shot " + director.cameras.Length);
		shot.AddComponent(typeof(CameraPosition));
		shot.transform.position = at;
		shot.camera.fieldOfView = fieldOfView;
		Transform[] cameras = director.cameras;
		Array.Resize(ref cameras, cameras.Length + 1);
		cameras[cameras.Length - 1] = shot.transform;
		// Written back as in Add: Resize replaced only the local array.
		director.cameras = cameras;
	}

	[Fact]
	public void ACutSceneFadesOutAndInAtNightThenHoldsTheCameraOnItsShotsUntilTheLastIsDone()
	{
		EnterMission();
		CubeLightManager lights = (CubeLightManager)Placeholder.Object("Lights", typeof(CubeLightManager)).GetComponent(typeof(CubeLightManager));
		lights.night.lightMap0 = Placeholder.Texture("Night lightmap");
		CameraController director = Actor<CameraController>("Cut-scene", Vector3.zero, "e_cut");
		director.cameras = new Transform[0];
		Shot(director, new Vector3(0, 5, -10), 30);
		Shot(director, new Vector3(10, 5, -10), 30);
		Shot(director, new Vector3(0, 10, 0), 50);
		CameraFadeAction fadeOut = Add<CameraFadeAction>(director);
		fadeOut.fadeTime = 0.5f;
		fadeOut.waitForFade = true;
		fadeOut.changeLight = true;
		// The fade-out switches the lights to night and waits for the fade before the next step
		// starts.
		fadeOut.lightSetting = CubeLightManager.Lighting.NIGHT;
		CameraFadeAction fadeIn = Add<CameraFadeAction>(director);
		fadeIn.fadeType = FadeType.FADE_IN;
		fadeIn.fadeTime = 0.5f;
		CameraAction pan = Add<CameraAction>(director);
		pan.camera2 = 1;
		pan.time = 2;
		CameraAction top = Add<CameraAction>(director);
		top.cameraNo = 2;
		top.camera2 = 3;
		top.time = 1;
		Add<SendSignalAction>(director).signal = "e_cut_done";
		Placeholder.Activate(lights.gameObject, director.gameObject);
		Run(0.5f);
		Camera main = Camera.main;

		MissionManager.get.FireMissionEvent("e_cut");
		Run(0.25f);
		// 0.25 s into the 0.5 s fade-out alpha is near half, and the night lightmap is already in
		// place.
		Assert.InRange(FadeAlpha(), 0.3f, 0.7f);
		Assert.Equal(CubeLightManager.Lighting.NIGHT, lights.lighting);
		Assert.Same(lights.night.lightMap0, lights.lightMaps[0]);
		// Fades alone leave the mode at PLAYING.
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Run(1.25f);
		Assert.Equal(0, FadeAlpha());
		Assert.Equal(GameMode.CUTSCENE, MissionManager.gameMode);
		// At 1.5 s the fades are done, the mode is CUTSCENE and the pan is midway between the
		// first two shots, at (5, 5, −10).
		Near(new Vector3(5, 5, -10), main.transform.position, 0.3f);
		Assert.Equal(30, main.fieldOfView);
		Run(1.1f);
		Assert.Equal(GameMode.CUTSCENE, MissionManager.gameMode);
		// At 2.6 s the last camera step shows the top shot at (0, 10, 0) with its field of view of
		// 50.
		Near(new Vector3(0, 10, 0), main.transform.position, 0.3f);
		Assert.Equal(50, main.fieldOfView);
		Assert.False(Fired("e_cut_done"));
		Run(1);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.True(Fired("e_cut_done"));
		// Once that step's second is up, play resumes: mode PLAYING, signal sent, camera away from
		// the top shot.
		Assert.True((main.transform.position - new Vector3(0, 10, 0)).magnitude > 1);
		NoErrors();
	}

	[Fact]
	public void AZoneSendsAWalkerToItsPointStartsItsIdleAndStopsTheWholeGroupAfterItsTime()
	{
		EnterMission();
		GameObject corner = Placeholder.Object("Corner", typeof(ActionZone), typeof(AUXActionPoint));
		corner.transform.position = new Vector3(3, 0, 0);
		BoxCollider box = Placeholder.Get<BoxCollider>(corner);
		box.center = new Vector3(0, 1, 0);
		// The box is 4 by 4 around x = 3, so the smoker at x = 2.5 starts inside it.
		box.size = new Vector3(4, 2, 4);
		AUXActionPoint point = Placeholder.Get<AUXActionPoint>(corner);
		// The point's position is an offset: (1, 0, 0) from the zone at (3, 0, 0) gives (4, 0, 0),
		// where the smoker ends up.
		point.position = new Vector3(1, 0, 0);
		point.action = ActionSequence.IDLE;
		point.probability = 1;
		point.averageTime = 1;
		ActionZone zone = Placeholder.Get<ActionZone>(corner);
		// Its state waits for "e_never", so only the zone moves it.
		NPC smoker = Actor("Smoker", new Vector3(2.5f, 0, 0), "e_never");
		smoker.randomWalker = true;
		// Facing −z at the start, so the +z heading checked later is a change the zone made.
		smoker.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		Placeholder.Activate(corner, smoker.gameObject);

		Run(1.5f);
		Near(new Vector3(4, 0, 0), smoker.transform.position, 0.2f);
		Near(Vector3.forward, smoker.transform.forward);
		Assert.Same(zone, smoker.currentZone);
		Assert.True(smoker.isCutsceneCritical);
		Assert.True(smoker.AnimationController.IsPlaying("Idle2"));
		Run(1.5f);
		// With averageTime 1 the idle is over by 3 s, and the smoker has left the zone and is no
		// longer cutscene-critical.
		Assert.Null(smoker.currentZone);
		Assert.False(smoker.isCutsceneCritical);
		NoErrors();
	}
}
