/*
 * Builds small road networks of RoadNode chains under one CarSpawnManager and advances the game
 * with Run to check how its cars spawn, speed up, turn, queue, get removed and honk. The
 * constructor creates the camera, the spawn manager with a single taxi prefab, and the sound
 * manager holding that taxi's horn clips. Each test then lays its roads with Road, sets maxCars,
 * and aims the camera with Look or LookAway, because being in view decides both where cars may
 * spawn and whether a stuck car may be removed. Speed and Playing read a car's state by stepping
 * one short frame or by polling its audio sources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Traffic: cars spawned on a small road network built in code, driving node to node, queueing,
/// stopping for people and honking at the player.
public class TrafficTests : GameTest
{
	/// <summary>
	/// The main camera; where it points decides which spawn points and stuck cars the traffic
	/// counts as seen.
	/// </summary>
	readonly GameObject eye;
	readonly CarSpawnManager traffic;

	public TrafficTests()
	{
		eye = Placeholder.MainCamera();
		LookAway();
		GameObject go = new GameObject("Traffic");
		traffic = (CarSpawnManager)go.AddComponent(typeof(CarSpawnManager));
		traffic.spawnPool = new CarDriving[] { CarPrefab() };
		// A 1000 second wait between spawns means that, unless a test lowers it, only the cars
		// placed in the first frame take part.
		traffic.spawnTime = 1000;
		// The horn clips are named from "Taxi", the same name CarPrefab gives
		// PlayerBlocksCar.carName, so a blocked taxi finds its own horns.
		Placeholder.Activate(eye, Sounds("Taxi"));
	}

	/// A car: its body collider, a front sensor (the player blocks it there) and a back sensor, and
	/// a body drawn by a renderer on a child.
	static CarDriving CarPrefab()
	{
		GameObject car = Placeholder.Object("Taxi", typeof(CarDriving), typeof(BoxCollider));
		Resources.Register("Cars/Taxi", car);
		BoxCollider body = Placeholder.Get<BoxCollider>(car);
		// The body is 4 long, so its ends sit 2 from the centre; the sensors at z ±3.1, each 2
		// long, reach from 2.1 to 4.1 on either side, just clear of the body.
		body.center = new Vector3(0, 0.75f, 0);
		body.size = new Vector3(2, 1.5f, 4);
		Part(car, "CarCollisionSensor", 3.1f, typeof(BoxCollider), typeof(CollisionSensor), typeof(PlayerBlocksCar));
		Placeholder.Get<PlayerBlocksCar>(car.transform.Find("CarCollisionSensor").gameObject).carName = "Taxi";
		Part(car, "BackSensor", -3.1f, typeof(BoxCollider), typeof(CollisionSensor));
		Part(car, "Body", 0, typeof(MeshRenderer)).transform.localScale = new Vector3(2, 1.5f, 4);
		Placeholder.Prefab("Cars/Taxi", car);
		return Placeholder.Get<CarDriving>(car);
	}

	/// The sound manager with the city's ambience and the car's horns.
	static GameObject Sounds(string carName)
	{
		GameObject go = Placeholder.Object("SoundManager", typeof(SoundManager));
		Placeholder.Get<SoundManager>(go).defaultClip = Placeholder.Clip("Default sound", 1);
		// Each sound is its own AUXAudioSource told apart by soundName; the horns are carName plus
		// annoyed, angry and rage, the order the honk test expects them to escalate.
		foreach (string name in new string[] { "PalestinianCityAmbience", "DesertAmbience", "IsraeliCityAmbience", carName + "annoyed", carName + "angry", carName + "rage" })
		{
			AUXAudioSource s = (AUXAudioSource)go.AddComponent(typeof(AUXAudioSource));
			s.soundName = name;
			s.clip = Placeholder.Clip(name, name.EndsWith("Ambience") ? 30 : 1);
		}
		return go;
	}

	static GameObject Part(GameObject car, string name, float z, params Type[] components)
	{
		// Each part is a child at height 0.75 at local z; any BoxCollider on it becomes a 2 by 1.5
		// by 2 trigger, which reports overlaps without pushing anything.
		GameObject go = new GameObject(name);
		go.transform.parent = car.transform;
		go.transform.localPosition = new Vector3(0, 0.75f, z);
		foreach (Type t in components) go.AddComponent(t);
		BoxCollider box = Placeholder.Get<BoxCollider>(go);
		if (box != null) { box.isTrigger = true; box.size = new Vector3(2, 1.5f, 2); }
		return go;
	}

	/// Road nodes under the spawn manager, each joined to the next by nodeI; the first is a spawn point.
	RoadNode[] Road(params Vector3[] points)
	{
		RoadNode[] nodes = new RoadNode[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			GameObject go = new GameObject("Node");
			go.transform.parent = traffic.transform;
			go.transform.position = points[i];
			nodes[i] = (RoadNode)go.AddComponent(typeof(RoadNode));
			// Only nodeI is set, so each road is a single chain and its last node is a dead end,
			// where the tests expect a car to leave the road.
			if (i > 0) nodes[i - 1].nodeI = nodes[i];
		}
		nodes[0].spawnPoint = true;
		return nodes;
	}

	void Look(Vector3 at)
	{
		// The camera sits 20 up and 20 back from the point and looks down at it at 45 degrees.
		eye.transform.position = at + new Vector3(0, 20, -20);
		eye.transform.LookAt(at);
	}

	/// Far to the side, looking along the roads: nothing of them is in view.
	void LookAway()
	{
		eye.transform.position = new Vector3(1000, 10, 0);
		eye.transform.rotation = Quaternion.LookRotation(Vector3.forward);
	}

	static List<CarDriving> Cars()
	{
		// FindObjectsOfType returns live objects only, so destroyed cars drop out of the list.
		return new List<CarDriving>((CarDriving[])UnityEngine.Object.FindObjectsOfType(typeof(CarDriving)));
	}

	/// The speed along the heading over the next frame (negative when backing up).
	static float Speed(Component car)
	{
		Vector3 p = car.transform.position;
		Run(0.02f);
		// For example, a move of 0.12 straight ahead in the 0.02 s frame gives 6; moving sideways
		// adds nothing.
		return Vector3.Dot(car.transform.position - p, car.transform.forward) / 0.02f;
	}

	/// Someone standing in the road: the player's body (its walking is not traffic's) or a pedestrian.
	static GameObject Person(Type type, Vector3 at)
	{
		GameObject go = new GameObject(type.Name);
		go.transform.position = at;
		((Behaviour)go.AddComponent(type)).enabled = false;
		// The NPC capsule spans y 0 to 2, so it overlaps the front sensor at 0.75 ± 0.75; the
		// player gets no collider here.
		if (type == typeof(NPC))
		{
			CapsuleCollider c = (CapsuleCollider)go.AddComponent(typeof(CapsuleCollider));
			c.center = new Vector3(0, 1, 0);
			c.height = 2;
		}
		return go;
	}

	[Fact]
	public void TheDeactivatorSwitchesOffNodesInItsBoxAndNodesKeepTheirAvailableEdges()
	{
		// The closed pair sits at z 10 from x 10 to 12, inside the deactivator box centred at (11,
		// 0, 10) with size 6 by 2 by 2, which spans x 8 to 14 and z 9 to 11; road[1] at x 20 lies
		// outside it.
		RoadNode[] road = Road(Vector3.zero, new Vector3(20, 0, 0));
		RoadNode[] closed = Road(new Vector3(10, 0, 10), new Vector3(12, 0, 10));
		closed[0].nodeI = null;
		road[1].nodeI = closed[1];
		road[0].nodeI = closed[0];
		road[0].nodeII = closed[1];
		// road[0] gets three edges: two into the closed pair and a soft turn to road[1] in the
		// third slot.
		road[0].nodeIII = road[1];
		road[0].softTurnIII = true;
		GameObject box = new GameObject("Closed street");
		box.transform.position = new Vector3(11, 0, 10);
		((BoxCollider)box.AddComponent(typeof(BoxCollider))).size = new Vector3(6, 2, 2);
		box.AddComponent(typeof(RoadNodeDeactivator));
		traffic.maxCars = 3;

		Run(0.02f);
		// The edges into closed nodes are dropped and the one left over moves into the first slot,
		// keeping its soft-turn flag.
		Assert.Equal(1, road[0].GetNrOfEdges());
		Assert.Same(road[1], road[0].nodeI);
		Assert.True(road[0].softTurnI);
		Assert.Null(road[0].nodeII);
		Assert.True(closed[0].unavailable && closed[1].unavailable && !road[1].unavailable);
		Assert.False(closed[0].spawnPoint);
		// road[1]'s only edge led into the box, so it has none left, though the node itself stays
		// available.
		Assert.Equal(0, closed[1].GetNrOfEdges());
		Assert.Equal(0, road[1].GetNrOfEdges());

		// The one car is at the only node with an available edge and heads for it; the way on from
		// there is closed, so the car leaves the road there.
		CarDriving car = Assert.Single(Cars());
		Assert.True(car.transform.position.magnitude < 0.01f);
		Run(2);
		// After 2 s the car is past x 2 on z 0, heading for road[1] and not towards the closed
		// nodes.
		Assert.True(car.transform.position.x > 2 && Math.Abs(car.transform.position.z) < 0.01f);
		Run(5);
		Assert.True(car == null);
		Assert.Equal(0, traffic.currentCars);
	}

	[Fact]
	public void CarsFillTheNetworkAtStartThenOneAFrameAtAnIdleFreePointOutOfView()
	{
		Road(Vector3.zero, new Vector3(60, 0, 0));
		Road(new Vector3(0, 0, 10), new Vector3(60, 0, 10));
		traffic.maxCars = 3;
		traffic.spawnTime = 3;
		// The camera at (0, 20, -15) looks at (0, 0, 5), with both spawn points at z 0 and z 10 in
		// view.
		Look(new Vector3(0, 0, 5));

		Run(0.02f);
		// At the start both spawn points are filled even though in view; there are only two spawn
		// points, so maxCars 3 is not reached.
		Assert.Equal(2, traffic.currentCars);
		Assert.Equal(2, Cars().Count);
		Run(5);
		// While both spawn points stay in view, no car spawns in five seconds.
		Assert.Equal(2, Cars().Count);

		LookAway();
		HashSet<CarDriving> seen = new HashSet<CarDriving>(Cars());
		Dictionary<float, float> lastSpawnAt = new Dictionary<float, float>();
		int destroyed = 0;
		// 1000 frames of 0.02 s are 20 seconds of traffic with the spawn points out of view.
		for (int frame = 0; frame < 1000; frame++)
		{
			Run(0.02f);
			destroyed += seen.RemoveWhere(c => c == null);
			List<CarDriving> cars = Cars(), added = cars.FindAll(c => !seen.Contains(c));
			Assert.True(added.Count <= 1);
			Assert.Equal(cars.Count, traffic.currentCars);
			Assert.True(cars.Count <= 3);
			foreach (CarDriving car in added)
			{
				float z = car.transform.position.z, last;
				Assert.True(car.transform.position.x == 0 && (z == 0 || z == 10));
				// A spawn point is reused only after more than spawnTime, 3 s, has passed.
				Assert.True(!lastSpawnAt.TryGetValue(z, out last) || Time.time - last > 3);
				Assert.True(cars.TrueForAll(c => c == car || Vector3.Distance(c.transform.position, car.transform.position) > 3));
				Assert.Same(traffic.transform, car.transform.parent);
				Assert.Equal(15, car.gameObject.layer);
				lastSpawnAt[z] = Time.time;
				seen.Add(car);
			}
		}
		// Cars reaching the ends of the 60 long roads are destroyed and replaced, at least three
		// over the 20 seconds.
		Assert.True(destroyed >= 3);
	}

	[Fact]
	public void ACarSpeedsUpToItsTopSpeedTurnsAtANodeAndLeavesTheRoadAtADeadEnd()
	{
		// An L-shaped road: 30 along x, then 40 along z.
		Road(Vector3.zero, new Vector3(30, 0, 0), new Vector3(30, 0, 40));
		traffic.maxCars = 1;
		Run(0.02f);
		CarDriving car = Assert.Single(Cars());
		Assert.InRange(Speed(car), 0, 0.1f);
		Run(0.94f);
		// About a second after starting the speed is 1.8 to one decimal; three seconds later it
		// has settled at the top speed of 6.
		Assert.Equal(1.8f, Speed(car), 1);
		Run(3);
		Assert.Equal(6, Speed(car), 2);

		Run(3.5f);
		// By now the car has turned at the corner at x 30 and heads along +z.
		Assert.True(car.transform.forward.z > 0.99f, "heading " + car.transform.forward);
		Assert.True(Math.Abs(car.transform.position.x - 30) < 3, "at " + car.transform.position);
		Assert.Equal(6, Speed(car), 2);
		// Within the next five seconds the car reaches the dead end and is destroyed.
		Run(5);
		Assert.True(car == null);
		Assert.Equal(0, traffic.currentCars);
	}

	[Fact]
	public void ACarStuckForAMinuteIsRemovedOnlyOutOfView()
	{
		Road(Vector3.zero, new Vector3(60, 0, 0));
		traffic.maxCars = 1;
		Person(typeof(PersPlayer), new Vector3(10, 0, 0));
		Run(1);
		// The camera comes to the car after it has set off, as when the player walks up to it.
		Look(new Vector3(5, 0, 0));
		Run(70);
		CarDriving car = Assert.Single(Cars());
		// The front sensor reaches 4.1 ahead of the centre, so a car touching the player at x 10
		// stops with its centre near 5.9; seventy seconds in view do not remove it.
		Assert.InRange(car.transform.position.x, 5.5f, 6.6f);

		LookAway();
		// Out of view, the stuck car is first dropped to y -100 and destroyed a frame later.
		Run(0.04f);
		Assert.Equal(-100, car.transform.position.y);
		Run(0.04f);
		Assert.True(car == null);
		Assert.Equal(0, traffic.currentCars);
	}

	[Fact]
	public void ACarBrakesForWhoIsInFrontAndBacksAwayFromACar()
	{
		Road(Vector3.zero, new Vector3(10, 0, 0), new Vector3(100, 0, 0));
		traffic.maxCars = 2;
		Person(typeof(NPC), new Vector3(30, 0, 0));
		Run(0.02f);
		List<CarDriving> cars = Cars();
		cars.Sort((p, q) => p.transform.position.x.CompareTo(q.transform.position.x));
		CarDriving back = cars[0], front = cars[1];

		Run(8);
		Assert.InRange(front.transform.position.x, 25.4f, 26.6f);
		Assert.Equal(0, Speed(front));
		float gap = front.transform.position.x - back.transform.position.x;
		// Bodies are 4 long, so a gap of 4 is bumper to bumper.
		Assert.InRange(gap, 4, 6.2f);
		float slowest = 0;
		// Over 300 frames (6 s) the back car reverses at between 0.5 and 1 while the front car
		// stays still.
		for (int i = 0; i < 300; i++) slowest = Math.Min(slowest, Speed(back));
		Assert.InRange(slowest, -1.001f, -0.5f);
		Assert.Equal(0, Speed(front));
	}

	static List<string> Playing(Component car)
	{
		List<string> names = new List<string>();
		// Only sources under the car are read, so horns from another car or the sound manager are
		// not counted.
		foreach (AudioSource s in car.GetComponentsInChildren(typeof(AudioSource))) if (s.isPlaying) names.Add(s.clip.name);
		return names;
	}

	[Fact]
	public void ACarBlockedByThePlayerHonksLouderAndLouderUntilThePlayerLeaves()
	{
		Road(Vector3.zero, new Vector3(100, 0, 0));
		// The second road is 2.5 to the side and starts 5 further back, so the player at z 1.25
		// stands between the lanes and the car at x 0 leads the one at -5.
		Road(new Vector3(-5, 0, 2.5f), new Vector3(100, 0, 2.5f));
		traffic.maxCars = 2;
		GameObject player = Person(typeof(PersPlayer), new Vector3(15, 0, 1.25f));
		Run(0.02f);
		List<CarDriving> cars = Cars();
		cars.Sort((p, q) => p.transform.position.x.CompareTo(q.transform.position.x));
		CarDriving second = cars[0], first = cars[1];

		List<string> horns = new List<string>();
		List<string> before = new List<string>();
		for (int i = 0; i < 1000; i++)
		{
			Run(0.02f);
			List<string> now = Playing(first);
			horns.AddRange(now.FindAll(n => !before.Contains(n)));
			before = now;
			Assert.Empty(Playing(second));
		}
		// The first five horn starts escalate: annoyed twice, angry once, then rage.
		Assert.Equal(new string[] { "Taxiannoyed", "Taxiannoyed", "Taxiangry", "Taxirage", "Taxirage" }, horns.GetRange(0, 5));
		Assert.Equal(0, Speed(first));
		Assert.Equal(0, Speed(second));

		// With the player gone from the road, both cars move off within a second and no horn plays
		// for twenty more.
		player.transform.position = new Vector3(15, 0, 20);
		Run(1);
		Assert.Empty(Playing(first));
		Assert.True(Speed(first) > 1 && Speed(second) > 1);
		Run(20);
		Assert.Empty(Playing(first));
	}

	[Fact]
	public void AScriptedCarDrivesItsDistanceInItsTimeFromRestOrToAStop()
	{
		// Both cars face +x with time 4; only the Bus has speedup set, and the Truck starts at z
		// 10.
		GameObject go = Placeholder.Object("Bus", typeof(CarDriver)), go2 = Placeholder.Object("Truck", typeof(CarDriver));
		go2.transform.position = new Vector3(0, 0, 10);
		foreach (GameObject car in new GameObject[] { go, go2 })
		{
			car.transform.rotation = Quaternion.LookRotation(Vector3.right);
			Placeholder.Get<CarDriver>(car).time = 4;
		}
		Placeholder.Get<CarDriver>(go).speedup = true;
		Placeholder.Activate(go, go2);

		Run(0.02f);
		// The Truck is moved back about 20 along its heading, so that it ends at its starting
		// place.
		Assert.InRange(go2.transform.position.x, -20, -19.7f);
		Assert.Equal(0, Speed(go.transform), 0);
		Assert.Equal(10, Speed(go2.transform), 0);
		Run(1.94f);
		// The values fit a constant acceleration of 2.5 over 20 in 4 s: from rest the Bus is at
		// 0.5 × 2.5 × 2² = 5 after 2 s, moving at 5; the Truck, slowing from 10, has covered 20 −
		// 5 = 15, so it is at -5, also moving at 5.
		Assert.Equal(5, go.transform.position.x, 1);
		Assert.Equal(-5, go2.transform.position.x, 1);
		Assert.Equal(5, Speed(go.transform), 0);
		Assert.Equal(5, Speed(go2.transform), 0);
		Run(2.5f);
		// At 4 s the Bus has driven its 20 and the Truck is back at its start, both stopped.
		Assert.True(Vector3.Distance(new Vector3(20, 0, 0), go.transform.position) < 1e-3f);
		Assert.Equal(0, Speed(go.transform));
		Assert.True(Vector3.Distance(new Vector3(0, 0, 10), go2.transform.position) < 1e-3f);
		Assert.Equal(0, Speed(go2.transform));
	}
}
