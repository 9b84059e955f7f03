using System;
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
		setup.startPosition = at;
		npc._states = new string[] { state };
		npc._actionList0 = new MonoBehaviourExt[] { setup };
		return npc;
	}

	static NPC Actor(string name, Vector3 at, string state = "s_MissionStart") { return Actor<NPC>(name, at, state); }

	/// A step added to the end of the actor's state.
	static T Add<T>(NPC npc) where T : MonoBehaviourExt
	{
		T step = (T)npc.gameObject.AddComponent(typeof(T));
		MonoBehaviourExt[] list = npc._actionList0;
		Array.Resize(ref list, list.Length + 1);
		list[list.Length - 1] = step;
		npc._actionList0 = list;
		return step;
	}

	static bool Fired(string signal) { return MissionManager.get.EventFired(signal); }

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", is " + actual);
	}

	[Fact]
	public void TheMissionStartPutsAnActorAtItsStartPoseAndRunsItsStepsInOrder()
	{
		EnterMission();
		NPC guard = Actor("Guard", new Vector3(5, 0, 5));
		TimelineSetup setup = Placeholder.Get<TimelineSetup>(guard.gameObject);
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
		aim.lookAtObject = flag;
		Add<TeleportAction>(gunner).newPosition = new Vector3(0, 0, 1);
		NPC officer = Actor("Officer", new Vector3(3, 0, 3));
		Add<WaitAction>(officer).time = 0.5f;
		Add<SendSignalAction>(officer).signal = "e_go";
		Placeholder.Activate(sentry.gameObject, gunner.gameObject, officer.gameObject);

		Run(0.2f);
		Near(-Vector3.right, gunner.transform.forward);
		flag.transform.position = new Vector3(-3, 0, 8);
		Player.Step();
		Near(Vector3.forward, gunner.transform.forward);
		while (!Fired("e_go")) Player.Step();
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
		MissionManager.get.FireMissionEvent("e_go");
		Run(0.1f);
		Near(Vector3.forward, guard.transform.forward);
		Assert.False(Fired("e_gone"));
		Run(0.5f);
		Near(Vector3.right, guard.transform.forward);
		Assert.True(Fired("e_gone"));
		NoErrors();
	}
}
