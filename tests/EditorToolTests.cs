/*
 * Calls the editor tools and small helpers directly, reaching private members through reflection,
 * and checks the points, logs and gizmo colours they leave. Scene view input is faked by building
 * Event objects field by field. These are passed to the NPC editor's handle check in the order a
 * real drag arrives: press, drag, release.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The editor tools, called as the editor calls them (no editor runs here), and the small helpers.
public class EditorToolTests : GameTest
{
	static object Call(object target, string method, params object[] args)
	{
		// Finds a public or private instance method by name and invokes it. The name must be
		// unique on the type, or GetMethod throws.
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
	}

	static void Set(object o, string field, object value) { o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value); }

	/// A scene view event at a screen point.
	static Event Ev(EventType type, Vector3 at, Vector2 delta = default(Vector2), Modifiers modifiers = Modifiers.None)
	{
		// Writes the type, mouse position, delta and modifiers straight into the event's private
		// fields.
		Event e = new Event();
		Set(e, "m_Type", type);
		Set(e, "m_MousePosition", new Vector2(at.x, at.y));
		Set(e, "m_Delta", delta);
		Set(e, "m_Modifiers", modifiers);
		return e;
	}

	static WalkAction Walk(GameObject npc, params Vector3[] points)
	{
		// Each walk is a child of the NPC, so one NPC can carry several walks whose points are
		// edited together.
		GameObject go = new GameObject("Walk");
		go.transform.parent = npc.transform;
		WalkAction walk = (WalkAction)go.AddComponent(typeof(WalkAction));
		walk.points = points;
		return walk;
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", was " + actual); }

	[Fact]
	public void TheNpcEditorSelectsWalkPointsAndMovesTheSelectionWithTheHandles()
	{
		GameObject view = UtilityTests.MainCamera();
		view.transform.position = new Vector3(0, 0, -10);
		Camera cam = (Camera)view.GetComponent(typeof(Camera));
		// The scene view's camera is the current one while the editor sends its events.
		typeof(Camera).GetField("s_Current", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, cam);
		GameObject npc = new GameObject("Walker");
		npc.AddComponent(typeof(NPC));
		WalkAction first = Walk(npc, Vector3.zero, new Vector3(2, 0, 0));
		WalkAction second = Walk(npc, new Vector3(0, 2, 0));
		NPCEditor editor = (NPCEditor)new GameObject("Editor").AddComponent(typeof(NPCEditor));
		Call(editor, "SetTarget", npc);

		// A mouse-up over a point selects it and reports the event as used; with shift held, the
		// second walk's point is added to the selection.
		Assert.True((bool)Call(editor, "CheckMonoHandle", Ev(EventType.mouseUp, cam.WorldToScreenPoint(new Vector3(2, 0, 0)))));
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseUp, cam.WorldToScreenPoint(new Vector3(0, 2, 0)), default(Vector2), Modifiers.Shift));

		// The x arrow of the handle at the selection's centre (1, 1, 0), dragged 50 pixels right.
		float pixel = 2 * 10 * Mathf.Tan(30 * Mathf.Deg2Rad) / 768;
		// One pixel at depth 10 with a 60° vertical view is 2·10·tan 30° ≈ 11.55 units over 768
		// pixels ≈ 0.01504, so 50 pixels are about 0.752. The press lands half a unit right of the
		// centre, on the x arrow.
		Vector3 shaft = cam.WorldToScreenPoint(new Vector3(1.5f, 1, 0));
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseDown, shaft));
		Assert.True((bool)Call(editor, "CheckMonoHandle", Ev(EventType.mouseDrag, shaft + new Vector3(50, 0, 0), new Vector2(50, 0))));
		// Both selected points move by 50 pixels in x, while the unselected point at the origin
		// stays.
		Near(new Vector3(2 + 50 * pixel, 0, 0), first.points[1]);
		Near(new Vector3(50 * pixel, 2, 0), second.points[0]);
		Near(Vector3.zero, first.points[0]);

		// The free handle at the centre, dragged 30 pixels up.
		Vector3 centre = cam.WorldToScreenPoint(new Vector3(1 + 50 * pixel, 1, 0));
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseDown, centre));
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseDrag, centre + new Vector3(0, 30, 0), new Vector2(0, 30)));
		Near(new Vector3(2 + 50 * pixel, 30 * pixel, 0), first.points[1]);
		Near(new Vector3(50 * pixel, 2 + 30 * pixel, 0), second.points[0]);
		Near(Vector3.zero, first.points[0]);

		// Released, the handle lets go: a press away from every handle and a drag move nothing.
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseUp, centre + new Vector3(0, 30, 0)));
		// A press at (-3, -3, 0) hits no handle, so the drag after it leaves the points where they
		// were.
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseDown, cam.WorldToScreenPoint(new Vector3(-3, -3, 0))));
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseDrag, cam.WorldToScreenPoint(new Vector3(-3, -3, 0)) + new Vector3(0, 30, 0), new Vector2(0, 30)));
		Near(new Vector3(2 + 50 * pixel, 30 * pixel, 0), first.points[1]);

		// On an NPC turned a quarter round the view, the free handle still follows the mouse.
		npc.transform.rotation = Quaternion.Euler(0, 0, 90);
		centre = cam.WorldToScreenPoint(npc.transform.TransformPoint(new Vector3(1 + 50 * pixel, 1 + 30 * pixel, 0)));
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseDown, centre));
		Call(editor, "CheckMonoHandle", Ev(EventType.mouseDrag, centre + new Vector3(0, 30, 0), new Vector2(0, 30)));
		// Points are local to the NPC. With it turned 90° about z, a drag up the screen runs along
		// its local x, so the point's x grows by another 30 pixels while y stays at 30·pixel.
		Near(new Vector3(2 + 80 * pixel, 30 * pixel, 0), first.points[1]);
	}

	[Fact]
	public void TheDrawingToolsComputeTheBoundsAndTriggersTheyReport()
	{
		GameObject crate = new GameObject("Crate");
		crate.transform.position = new Vector3(3, 2, 0);
		crate.transform.localScale = new Vector3(2, 4, 2);
		crate.tag = "StaticObstacles";
		crate.AddComponent(typeof(MeshRenderer));
		Call(crate.AddComponent(typeof(DrawBounds)), "PrintBoundsInfo");
		// The logged bounds are the renderer's centre and size, here equal to the object's
		// position and scale.
		Assert.Contains("(3.0, 2.0, 0.0) (2.0, 4.0, 2.0)", Debug.messages);

		DrawBoundingBox box = (DrawBoundingBox)crate.AddComponent(typeof(DrawBoundingBox));
		box.color = Color.green;
		Call(box, "OnDrawGizmos");
		Assert.Equal(Color.green, Gizmos.color);
		DrawStaticObstacles obstacles = (DrawStaticObstacles)crate.AddComponent(typeof(DrawStaticObstacles));
		Call(obstacles, "ToggleDraw");
		Call(obstacles, "OnDrawGizmos");
		// After ToggleDraw the obstacle drawer leaves the gizmo colour black.
		Assert.Equal(Color.black, Gizmos.color);

		GameObject zone = new GameObject("Zone");
		((BoxCollider)zone.AddComponent(typeof(BoxCollider))).isTrigger = true;
		new GameObject("Wall").AddComponent(typeof(BoxCollider));
		Call(zone.AddComponent(typeof(FindCubes)), "ShowCubeTriggers");
		Assert.Contains("Zone", Debug.messages);
		// Only trigger colliders are reported: the zone is logged and the solid wall is not.
		Assert.DoesNotContain("Wall", Debug.messages);
		NoErrors();
	}

	[Fact]
	public void TheDictionaryMapsItsKeysAndTheGeneratorGivesEveryNumberBeforeAnyAgain()
	{
		Texture a = Placeholder.Texture("a"), b = Placeholder.Texture("b"), c = Placeholder.Texture("c");
		GameObject go = Placeholder.Object("Dictionary", typeof(ObjectDictionary), typeof(AnimationTester));
		ObjectDictionary dictionary = UtilityTests.Get<ObjectDictionary>(go);
		dictionary.key1 = "logo"; dictionary.value1 = a;
		dictionary.value2 = b;
		dictionary.key3 = "logo"; dictionary.value3 = c;
		Placeholder.Activate(go);
		Run(0.1f);
		// Keys 1 and 3 are both "logo", so one entry remains and the later value c wins. Value b,
		// with no key set, is not mapped.
		Assert.Single(dictionary.map);
		Assert.Same(c, dictionary.map["logo"]);

		UniqueRandomGenerator generator = new UniqueRandomGenerator(1, 4);
		for (int round = 0; round < 25; round++)
		{
			SortedSet<int> given = new SortedSet<int>();
			// In each of 25 rounds, four draws from 1..4 must give each number exactly once.
			for (int i = 0; i < 4; i++) given.Add(generator.getRandomNumber());
			Assert.Equal(new int[] { 1, 2, 3, 4 }, given);
		}
		NoErrors();
	}
}
