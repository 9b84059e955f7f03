/*
 * Builds small walkmeshes in code, or enters the Checkpoint mission through the menu and swaps in
 * such a mesh, then steps frames and checks paths, the player's walking, NPC movement, pedestrian
 * spawning, action zones and area triggers. Scene helpers configure each object before setting its
 * active flag to true. Gates asks the PathFinder.get singleton for a path and post-processes it,
 * so a test that builds a second walkmesh first destroys the old one. ClickWorld turns a world
 * point into a screen click, and WalkSpeed and WalkTo step frames until the player stops. Mission
 * runs its setup only after the level has loaded and any replacement mesh exists.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// Walking: paths on small walkmeshes built in code, the player's click-to-walk, NPCs on paths,
/// pedestrians, action zones and area triggers in the mission scene.
public class WalkingTests : GameTest
{
	/// <summary>
	/// Twelve rows of twelve sidewalk quads; Mission places them at (-6, 0, -6), so they cover x
	/// and z from -6 to 6.
	/// </summary>
	static readonly string[] Square = { "............", "............", "............", "............", "............", "............",
		"............", "............", "............", "............", "............", "............" };
	/// The square without its top left quarter: its inner corner is at (0, -2) around the origin.
	static readonly string[] L = { "............", "............", "............", "............", "      ......", "      ......",
		"      ......", "      ......", "      ......", "      ......", "      ......", "      ......" };

	/// A walkmesh of 1x1 quads at y 0 from origin, a character of the rows a quad (the first row at
	/// the lowest z): '.' sidewalk (submesh 1), 'x' road (submesh 2), ' ' none; a ground box under it.
	static PathFinder WalkMesh(Vector3 origin, params string[] rows)
	{
		// The box is 100 by 1 by 100 and centred at y -0.5, so its top face lies at y 0, level
		// with the walkmesh.
		GameObject ground = new GameObject("Ground");
		ground.layer = 8;
		BoxCollider box = (BoxCollider)ground.AddComponent(typeof(BoxCollider));
		box.center = new Vector3(0, -0.5f, 0);
		box.size = new Vector3(100, 1, 100);

		List<Vector3> vertices = new List<Vector3>();
		List<int>[] submeshes = { new List<int>(), new List<int>(), new List<int>() };
		// Rows run along z and characters along x, so rows[z][x] becomes the quad from (x, z) to
		// (x + 1, z + 1) in local space.
		for (int z = 0; z < rows.Length; z++)
			for (int x = 0; x < rows[z].Length; x++)
			{
				if (rows[z][x] == ' ') continue;
				// Each quad gets four vertices of its own, with none shared between neighbours; i
				// is the index of its first vertex.
				int i = vertices.Count;
				vertices.AddRange(new Vector3[] { new Vector3(x, 0, z), new Vector3(x + 1, 0, z), new Vector3(x, 0, z + 1), new Vector3(x + 1, 0, z + 1) });
				// Any character other than ' ' and 'x' becomes sidewalk, and submesh 0 stays
				// empty. For x = 0, z = 0, the first triangle (0,0,0), (0,0,1), (1,0,0) runs
				// clockwise seen from above, so its face points up.
				submeshes[rows[z][x] == 'x' ? 2 : 1].AddRange(new int[] { i, i + 2, i + 1, i + 1, i + 2, i + 3 });
			}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		for (int s = 0; s < submeshes.Length; s++) mesh.SetTriangles(submeshes[s].ToArray(), s);
		GameObject walk = Placeholder.Object("WalkMesh", typeof(MeshCollider), typeof(PathFinder));
		walk.layer = 11;
		// The vertices are local, so the origin shifts the whole grid; at (-6, 0, -6) a 12-wide
		// row spans x from -6 to 6.
		walk.transform.position = origin;
		((MeshCollider)walk.GetComponent(typeof(MeshCollider))).sharedMesh = mesh;
		PathFinder pathFinder = Placeholder.Get<PathFinder>(walk);
		// The private Reset is invoked by reflection only after sharedMesh is set, so anything it
		// reads from the collider sees the new mesh.
		typeof(PathFinder).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pathFinder, null);
		walk.active = true;
		return pathFinder;
	}

	/// <summary>
	/// The returned list holds the turning points and then the target, without from; the tests
	/// compare it whole.
	/// </summary>
	static List<Vector3> Gates(Vector3 from, Vector3 to, Vector4 costFactor)
	{
		NavigationPath path = PathFinder.get.FindPath(from, to, costFactor);
		path.PostProcess(PathFinder.get, from);
		return new List<Vector3>((Vector3[])path.gatePoints.ToArray(typeof(Vector3)));
	}

	/// Whether the way from a along the points passes a point where inside holds.
	static bool Passes(Vector3 a, List<Vector3> points, System.Func<Vector3, bool> inside)
	{
		foreach (Vector3 b in points)
		{
			// Each segment is sampled a hundred times, so on a 5-unit leg the samples lie 0.05
			// apart. A leg's end point is tested as the start of the next leg, and the last point
			// is never tested.
			for (float t = 0; t < 1; t += 0.01f) if (inside(Vector3.Lerp(a, b, t))) return true;
			a = b;
		}
		return false;
	}

	/// The Checkpoint mission entered from the menu, stopped before its first frame; with rows on a
	/// small walkmesh of them around the origin in place of the start's; setup adds to the scene.
	static void Mission(System.Action setup, params string[] rows)
	{
		StartAtMenu();
		Click("Play a mission");
		Click("Create game");
		Click("The Checkpoint");
		GUIHost.ClickText("Start mission");
		while (Application.loadedLevel != 2) Player.Step();
		if (rows.Length > 0)
		{
			// DestroyImmediate removes the mission's walkmesh at once rather than at frame end, so
			// only the new mesh exists when setup runs.
			Object.DestroyImmediate(GameObject.Find("WalkMesh"));
			WalkMesh(new Vector3(-6, 0, -6), rows);
		}
		// Setup runs after the swap, so a setup that uses PathFinder.get, as the pedestrian test
		// does, reaches the new mesh. With no rows, the mission's own walkmesh stays.
		if (setup != null) setup();
	}

	static T Add<T>(string name, Vector3 position, Vector3 size, Transform parent) where T : Component
	{
		// The parent is set before the position, so position is in world space. T needs a public
		// field named size that takes a Vector3; otherwise GetField returns null and SetValue
		// throws.
		GameObject go = Placeholder.Object(name, typeof(T));
		go.transform.parent = parent;
		go.transform.position = position;
		T c = Placeholder.Get<T>(go);
		typeof(T).GetField("size").SetValue(c, size);
		go.active = true;
		return c;
	}

	static void ClickWorld(Vector3 point)
	{
		// Only the x and y of the screen point are clicked; z holds the depth and is dropped.
		Vector3 s = Camera.main.WorldToScreenPoint(point);
		GUIHost.Click(new Vector2(s.x, s.y));
	}

	/// Runs frames until the player has walked and stopped; the speed he kept on the way.
	static float WalkSpeed()
	{
		Transform player = PersPlayer.get.transform;
		float distance = 0, time = 0;
		// Distance and time count only from the first frame with movement, and the loop breaks on
		// the first still frame after that. Three moving frames of 0.1 each at a deltaTime of 0.02
		// give 0.3 / 0.06 = 5. If the player never moves within 3000 frames, the result is 0 / 0,
		// which is NaN.
		for (int i = 0; i < 3000; i++)
		{
			Vector3 last = player.position;
			Player.Step();
			float step = (player.position - last).magnitude;
			if (step == 0 && distance > 0) break;
			distance += step;
			// Time is added after the step, so the first moving frame's deltaTime counts with its
			// distance.
			if (distance > 0) time += Time.deltaTime;
		}
		return distance / time;
	}

	static float Distance(Component a, Component b) { return (a.transform.position - b.transform.position).magnitude; }

	[Fact]
	public void APathRunsStraightAcrossAConvexAreaAndTurnsAtTheInnerCornerOfAnL()
	{
		WalkMesh(Vector3.zero, "......", "......", "......", "......", "......", "......");
		// From a vertex of the walkmesh, as the player stands at the start of the mission.
		Vector3 target = new Vector3(5.7f, 0, 0.4f);
		// The square is convex, so the only gate is the target.
		Assert.Equal(new List<Vector3> { target }, Gates(new Vector3(1, 0, 1), target, Vector4.zero));

		Object.DestroyImmediate(PathFinder.get.gameObject);
		// The second mesh is an L whose inner corner is at (2, 0, 2). The line from (3.5, 1.2) to
		// (0.3, 3.3) reaches x 2 at z ≈ 2.18, which is off the mesh, so the path must turn at the
		// corner.
		WalkMesh(Vector3.zero, "......", "......", "..", "..", "..", "..");
		Vector3 corner = new Vector3(2, 0, 2);
		target = new Vector3(0.3f, 0, 3.3f);
		Assert.Equal(new List<Vector3> { corner, target }, Gates(new Vector3(3.5f, 0, 1.2f), target, Vector4.zero));
		target = new Vector3(5.5f, 0, 1.6f);
		// In reverse, from (1, 5) to (5.5, 1.6), the straight line reaches z 2 at x ≈ 4.97, which
		// is again off the mesh, so the same corner is expected.
		Assert.Equal(new List<Vector3> { corner, target }, Gates(new Vector3(1, 0, 5), target, Vector4.zero));
	}

	[Fact]
	public void AQueuedSearchSpreadOverFramesFindsItsWayThoughAPathIsFoundMeanwhile()
	{
		WalkMesh(Vector3.zero, "......", "......", "..", "..", "..", "..");
		// At four nodes per frame the queued search cannot finish in a single step, so its
		// callback is still pending when the synchronous FindPath runs in between.
		PathFinder.get.maxNodesPerFrame = 4;
		Vector3 start = new Vector3(3.5f, 0, 1.2f), target = new Vector3(0.3f, 0, 3.3f);
		NavigationPath queued = null;
		PathFinder.get.FindPathQueued(p => queued = p, start, target, Vector4.zero);
		Player.Step();
		Assert.Null(queued);
		PathFinder.get.FindPath(new Vector3(0.5f, 0, 0.5f), new Vector3(1.5f, 0, 0.5f), Vector4.zero);
		for (int i = 0; i < 100 && queued == null; i++) Player.Step();
		// If the callback has not fired within 100 steps, queued is null here and the test throws.
		queued.PostProcess(PathFinder.get, start);
		Assert.Equal(new List<Vector3> { new Vector3(2, 0, 2), target }, new List<Vector3>((Vector3[])queued.gatePoints.ToArray(typeof(Vector3))));
	}

	[Fact]
	public void AWalkFromAPointOnAnEdgeBetweenTwoTrianglesRunsStraight()
	{
		Mission(null);
		// (1, 0, 7) lies on the diagonal two triangles of the start's walkmesh share.
		Vector3 start = new Vector3(1, 0, 7), target = new Vector3(2, 0, 8), far = new Vector3(3, 0, 14);
		Assert.Equal(new List<Vector3> { target }, Gates(start, target, Vector4.zero));
		// The far point lies beyond the neighbouring triangles, yet it is still reached with no
		// turn.
		Assert.Equal(new List<Vector3> { far }, Gates(start, far, Vector4.zero));
	}

	[Fact]
	public void AWalkerKeepsOffARoadWhenTheDetourIsCheaperForItsCostFactors()
	{
		// Road fills x 0 to 4, z 2 to 5; the column at x 4 to 5 stays sidewalk, giving a detour
		// round the road. The check below tests exactly that road rectangle.
		WalkMesh(Vector3.zero, ".....", ".....", "xxxx.", "xxxx.", "xxxx.", ".....", ".....");
		Vector3 start = new Vector3(1.3f, 0, 0.4f), target = new Vector3(1.6f, 0, 6.3f);
		List<Vector3> gates = Gates(start, target, new WalkCostFactors());
		Assert.False(Passes(start, gates, p => p.x < 4 && p.z > 2 && p.z < 5), string.Join(" ", gates));
		Assert.Equal(target, gates[gates.Count - 1]);
		// Where every ground costs the same, the way runs straight over the road.
		Assert.Equal(new List<Vector3> { target }, Gates(start, target, Vector4.zero));
	}

	[Fact]
	public void APathGoesRoundAStaticObstacle()
	{
		WalkMesh(Vector3.zero, "......", "......", "......", "......", "......", "......");
		GameObject kiosk = new GameObject("Kiosk");
		kiosk.AddComponent(typeof(MeshRenderer));
		kiosk.tag = "StaticObstacles";
		kiosk.transform.position = new Vector3(3, 0.5f, 3);
		// A 2 by 2 footprint centred at (3, 3) covers x and z from 2 to 4, the rectangle the check
		// keeps the path out of. The straight line from start to target runs through it.
		kiosk.transform.localScale = new Vector3(2, 1, 2);
		Vector3 start = new Vector3(3.3f, 0, 0.5f), target = new Vector3(2.8f, 0, 5.5f);
		List<Vector3> gates = Gates(start, target, Vector4.zero);
		Assert.False(Passes(start, gates, p => p.x > 2 && p.x < 4 && p.z > 2 && p.z < 4), string.Join(" ", gates));
		Assert.Equal(target, gates[gates.Count - 1]);
	}

	[Fact]
	public void AClickOnTheGroundRunsThePlayerThereAndWithShiftHeWalks()
	{
		Mission(null);
		Run(1);
		PersPlayer player = PersPlayer.get;
		Vector3 point = new Vector3(-3.4f, 0, -1.3f);
		ClickWorld(point);
		// The average may fall a little below the top speed but must not exceed it.
		Assert.InRange(WalkSpeed(), player.kRunSpeed - 0.05f, player.kRunSpeed);
		Assert.True((player.transform.position - point).magnitude < 0.05f, "the player stopped at " + player.transform.position);
		Assert.True(player.AnimationController.IsPlaying("Idle2"));

		Run(1);
		// Shift is held for the second click, so the expected speed drops to kWalkSpeed.
		Input.HoldKey(KeyCode.LeftShift, true);
		point = new Vector3(-0.6f, 0, -3.2f);
		ClickWorld(point);
		Assert.InRange(WalkSpeed(), player.kWalkSpeed - 0.05f, player.kWalkSpeed);
		Assert.True((player.transform.position - point).magnitude < 0.05f, "the player stopped at " + player.transform.position);
		NoErrors();
	}

	[Fact]
	public void AClickOnATalkableNPCWalksThePlayerToHerAndStartsTheConversation()
	{
		Mission(null);
		Run(1);
		ConversationAgent samira = GameObject.Find("Samira").GetComponent<ConversationAgent>();
		Vector3 start = PersPlayer.get.transform.position;
		ClickWorld(Utilities.GetRendererBounds(samira.gameObject).center);
		Run(0.5f);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		// Half a second after the click the player is still playing, has moved 1.3 to 1.6 units,
		// and has not yet reached her.
		Assert.InRange((PersPlayer.get.transform.position - start).magnitude, 1.3f, 1.6f);
		Run(2);
		Assert.Equal(GameMode.TALKING, MissionManager.gameMode);
		Assert.True((PersPlayer.get.transform.position - samira.chatSpot).magnitude < 0.05f);
		Assert.Contains(GUIHost.controls, c => c.text.StartsWith("You are the reporter? I am Samira."));
	}

	[Fact]
	public void AnNPCWalksItsPathAlongTheWalkmeshToItsDestination()
	{
		Mission(null, L);
		Run(1);
		// On the L placed at (-6, 0, -6), the missing quarter is x < 0, z > -2. The walk runs from
		// the lower arm to the right column and is checked every half second for fifteen seconds.
		NPC npc = NPCManager.get.SpawnCustomNPC(SpriteName.oldMan, new Vector3(-4.6f, 0, -4.3f));
		Vector3 destination = new Vector3(4.4f, 0, 4.3f);
		npc.AddToQueue(new WalkAction(destination));
		for (int i = 0; i < 30; i++)
		{
			Run(0.5f);
			Vector3 p = npc.transform.position;
			Assert.False(p.x < 0 && p.z > -2, "off the walkmesh at " + p);
		}
		Assert.True((npc.transform.position - destination).magnitude < 0.01f, "the NPC stopped at " + npc.transform.position);
	}

	static List<NPC> Walkers()
	{
		List<NPC> walkers = new List<NPC>();
		// Only NPCs with randomWalker set count, so bystanders are left out.
		foreach (NPC npc in Object.FindObjectsOfType(typeof(NPC))) if (npc.randomWalker) walkers.Add(npc);
		return walkers;
	}

	[Fact]
	public void PedestriansFillTheSpawnAreasAroundThePlayerAndKeepUpWithHim()
	{
		NonSpawnableArea market = null;
		Mission(() =>
		{
			Add<SpawnArea>("Square", Vector3.zero, new Vector3(12.5f, 1, 12.5f), PathFinder.get.transform);
			// Market spans x and z from 2 to 6, inside the 12.5-wide spawn area that covers the
			// whole square.
			market = Add<NonSpawnableArea>("Market", new Vector3(4, 0, 4), new Vector3(4, 1, 4), null);
			NPCManager.get.minSpawnRange = 3;
			NPCManager.get.maxSpawnRange = 6;
			NPCManager.get.maxDistanceToPlayer = 7;
		}, Square);
		HashSet<NPC> seen = new HashSet<NPC>();
		for (float end = Time.time + 6; Time.time < end; )
		{
			Player.Step();
			foreach (NPC npc in Walkers())
				if (seen.Add(npc)) Assert.False(market.IsPointInside(npc.transform.position), npc.name + " came at " + npc.transform.position);
		}
		PersPlayer player = PersPlayer.get;
		// The expected count is the smaller of the player node's outer spawn nodes and the walker
		// cap.
		int count = Mathf.Min(player.currentNode.GetOuterSpawnNodes().Count, NPCManager.get.maxRandomWalkers);
		Assert.Equal(count, Walkers().Count);

		Vector3 corner = new Vector3(-4.6f, 0, 4.4f);
		ClickWorld(corner);
		Run(6);
		Assert.True((player.transform.position - corner).magnitude < 0.5f, "the player stopped at " + player.transform.position);
		List<NPC> walkers = Walkers();
		Assert.Equal(Mathf.Min(player.currentNode.GetOuterSpawnNodes().Count, NPCManager.get.maxRandomWalkers), walkers.Count);
		// After the player has crossed to the far corner, every walker must be within 8.5 units of
		// him.
		foreach (NPC npc in walkers) Assert.True(Distance(npc, player) < 8.5f, npc.name + " is left behind at " + npc.transform.position);

		NPC close = NPCManager.get.SpawnRandomNPC(player.transform.position + new Vector3(0.3f, 0, 0));
		Run(0.1f);
		// With its queue cleared, the walker spawned 0.3 units from the player must still move off
		// to beyond 0.9 within two seconds.
		close.ClearQueue();
		Run(2);
		Assert.True(Distance(close, player) > 0.9f, "a walker stands " + Distance(close, player) + " from the player");
	}

	/// A bystander prefab: an NPC where the mission places it.
	static Transform Bystander(string name, Vector3 position)
	{
		GameObject go = Placeholder.Object(name, typeof(NPC));
		Placeholder.Get<NPC>(go).spriteName = SpriteName.oldMan;
		go.transform.position = position;
		// The prefab is placed under Bystanders/ with the given name; copies of it take the usual
		// (Clone) suffix checked below.
		return Placeholder.Prefab("Bystanders/" + name, go).transform;
	}

	[Fact]
	public void TheBystanderSpawnerPlacesTheMissionsBystandersWhoStandTheirGround()
	{
		Mission(() =>
		{
			GameObject go = Placeholder.Object("Bystanders", typeof(BystanderSpawner));
			BystanderSpawner spawner = Placeholder.Get<BystanderSpawner>(go);
			spawner.always = new Transform[] { Bystander("Vendor", new Vector3(-3, 0, -5)) };
			spawner.mission1 = new Transform[] { Bystander("Soldier", new Vector3(3, 0, -3)) };
			spawner.mission2 = new Transform[] { Bystander("Guard", new Vector3(3, 0, -5)) };
			go.active = true;
		});
		Run(1);
		// The asserts expect the always and mission2 lists to be spawned and the mission1 list
		// not.
		Assert.Null(GameObject.Find("Soldier(Clone)"));
		Assert.NotNull(GameObject.Find("Vendor(Clone)"));
		NPC guard = GameObject.Find("Guard(Clone)").GetComponent<NPC>();
		Assert.True(guard.isBystander && !guard.randomWalker);

		ClickWorld(new Vector3(3.3f, 0, -4.8f));
		Run(4);
		// The click at (3.3, -4.8) is right beside the guard; he must not move from (3, 0, -5),
		// and the player must stop more than 0.9 away.
		Assert.Equal(new Vector3(3, 0, -5), guard.transform.position);
		Assert.True(Distance(guard, PersPlayer.get) > 0.9f, "the player stands " + Distance(guard, PersPlayer.get) + " from the guard");
	}

	/// An action zone with its points, the trigger box around it.
	static ActionZone Zone(Vector3 position, bool disbandIndividually, params AUXActionPoint[] points)
	{
		GameObject go = Placeholder.Object("Zone", typeof(BoxCollider), typeof(ActionZone));
		go.transform.position = position;
		go.GetComponent<BoxCollider>().size = new Vector3(3, 2, 3);
		Placeholder.Get<ActionZone>(go).disbandIndividually = disbandIndividually;
		// The templates are made with new, so they are not on any object; their public fields are
		// copied onto components added to the zone.
		foreach (AUXActionPoint p in points)
		{
			AUXActionPoint point = (AUXActionPoint)go.AddComponent(typeof(AUXActionPoint));
			foreach (FieldInfo f in typeof(AUXActionPoint).GetFields()) f.SetValue(point, f.GetValue(p));
		}
		go.active = true;
		return Placeholder.Get<ActionZone>(go);
	}

	static AUXActionPoint Point(Vector3 position, float rotation, ActionSequence action, int priority, PersonAttributes requirement)
	{
		AUXActionPoint p = new AUXActionPoint();
		// A probability of 1 keeps the point from being skipped. averageTime 4 matches the timings
		// below: still in the zone at 5 s, gone by 8 s.
		p.position = position; p.rotation = rotation; p.action = action; p.priority = priority; p.probability = 1; p.averageTime = 4;
		p.requirements = new Attributes(); p.requirements.attribute1 = requirement;
		p.restrictions = new Attributes();
		return p;
	}

	[Fact]
	public void AWalkerEnteringAnActionZoneTakesThePointItFitsDoesItsActivityThereAndLeaves()
	{
		ActionZone zone = null;
		Mission(() => zone = Zone(new Vector3(-3, 0, 3), true,
			Point(new Vector3(-1, 0, 0.5f), 0, ActionSequence.TALK, 0, PersonAttributes.FEMALE),
			Point(new Vector3(1, 0, 0.5f), Mathf.PI / 2, ActionSequence.SMOKE, 1, PersonAttributes.NONE)), Square);
		Run(1);
		NPC npc = NPCManager.get.SpawnRandomNPC(new Vector3(-3.4f, 0, 2.3f));
		Run(2.5f);
		Assert.Equal(zone, npc.currentZone);
		// The smoke point's offset (1, 0, 0.5) added to the zone's position (-3, 0, 3) gives (-2,
		// 0, 3.5). Its rotation of π/2 turns forward from +z to +x.
		Assert.True((npc.transform.position - new Vector3(-2, 0, 3.5f)).magnitude < 0.01f, "the walker stands at " + npc.transform.position);
		Assert.True((npc.transform.forward - Vector3.right).magnitude < 0.01f, "the walker faces " + npc.transform.forward);
		// The walker took the priority-1 SMOKE point, which has no requirement, and not the TALK
		// point that requires FEMALE.
		Assert.True(npc.AnimationController.IsPlaying("Smoke"));
		Run(2.5f);
		Assert.Equal(zone, npc.currentZone);
		Run(3);
		Assert.Null(npc.currentZone);
		Assert.True((npc.transform.position - new Vector3(-2, 0, 3.5f)).magnitude > 0.5f, "the walker stays at " + npc.transform.position);
	}

	[Fact]
	public void AGroupZoneFullOfWalkersDisbandsTogether()
	{
		ActionZone zone = null;
		Mission(() => zone = Zone(new Vector3(-3, 0, 3), false,
			Point(new Vector3(-0.5f, 0, 0), 0, ActionSequence.IDLE, 0, PersonAttributes.NONE),
			Point(new Vector3(0.5f, 0, 0), 0, ActionSequence.IDLE, 0, PersonAttributes.NONE)), Square);
		Run(1);
		NPC first = NPCManager.get.SpawnRandomNPC(new Vector3(-3.4f, 0, 2.3f));
		NPC second = NPCManager.get.SpawnRandomNPC(new Vector3(-2.6f, 0, 3.7f));
		Run(2);
		Assert.Equal(zone, first.currentZone);
		Assert.Equal(zone, second.currentZone);
		float filled = Time.time;
		while (Time.time < filled + 8 && (first.currentZone != null || second.currentZone != null)) Player.Step();
		Assert.Null(first.currentZone);
		Assert.Null(second.currentZone);
		Assert.InRange(Time.time - filled, 3, 5);
	}

	static AreaTrigger Trigger(Vector3 position, AREA_TRIGGER_TYPE type, string signal)
	{
		GameObject go = Placeholder.Object("Trigger", typeof(BoxCollider), typeof(AreaTrigger));
		go.transform.position = position;
		go.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		// The trigger box is 2 units wide and centred on the position; the player's click at (4,
		// 0, -4) lands at its centre.
		go.GetComponent<BoxCollider>().isTrigger = true;
		AreaTrigger trigger = Placeholder.Get<AreaTrigger>(go);
		trigger.triggerType = type;
		trigger.signal = signal;
		go.active = true;
		return trigger;
	}

	/// Clicks the point and runs till the player is there.
	static void WalkTo(Vector3 point)
	{
		ClickWorld(point);
		// WalkSpeed steps until the player stops, and the extra half second lets trigger handling
		// that follows the stop run.
		WalkSpeed();
		Run(0.5f);
	}

	[Fact]
	public void ThePlayerEnteringAnAreaTriggerSendsItsSignalAndStartsItsNPCsConversationOnce()
	{
		AreaTrigger trigger = null;
		Mission(() => trigger = Trigger(new Vector3(4, 0, -4), AREA_TRIGGER_TYPE.ENTER, "e_checkpoint_patients"));
		Run(1);
		// The NPC is set after the first second, when the mission's Samira exists.
		trigger.npc = GameObject.Find("Samira").GetComponent<ConversationAgent>();
		Assert.True(OnScreen("SCORE 01/03"));
		ClickWorld(new Vector3(4, 0, -4));
		Run(1.5f);
		Assert.Equal(GameMode.TALKING, MissionManager.gameMode);
		Assert.True(OnScreen("SCORE 02/03"));
		Click("Goodbye. I will come back when the line has moved.");
		Run(2);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);

		// The player walks out and back into the box; he ends up inside it, yet there is no second
		// conversation and no score change, so the trigger fires only once.
		WalkTo(new Vector3(-1.3f, 0, -4.3f));
		WalkTo(new Vector3(4.2f, 0, -3.7f));
		Assert.True(trigger.GetComponent<BoxCollider>().bounds.Contains(PersPlayer.get.transform.position));
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.True(OnScreen("SCORE 02/03"));
	}

	[Fact]
	public void AnExitTriggerWithAConditionFiresOnlyWhenItsVariableIsSet()
	{
		AreaTrigger trigger = null;
		Mission(() =>
		{
			trigger = Trigger(new Vector3(4, 0, -4), AREA_TRIGGER_TYPE.EXIT, "e_checkpoint_patients");
			trigger.condition = AREA_TRIGGER_CONDITION.IF;
			trigger.variable = "Queue_Moved";
		});
		Run(1);
		WalkTo(new Vector3(4.2f, 0, -3.7f));
		// The player leaves the box with the variable unset, so the exit trigger does not fire.
		WalkTo(new Vector3(1.3f, 0, -3.6f));
		Assert.True(OnScreen("SCORE 01/03"));
		// The test sets g_queue_moved directly in the conversation globals.
		ConversationManager.get.globalVariables["g_queue_moved"] = 1f;
		// Entering does not fire an EXIT trigger, so the score holds until the walk out that
		// follows.
		WalkTo(new Vector3(4.2f, 0, -3.7f));
		Assert.True(OnScreen("SCORE 01/03"));
		WalkTo(new Vector3(1.3f, 0, -3.6f));
		Assert.True(OnScreen("SCORE 02/03"));
	}
}
