/*
 * Tests a set of helper scripts by building their scenes in code and advancing the game with Run.
 * The mission menu turns an XML mission list into HTML pages across three registered levels. Other
 * tests cover the debug runner stepping through an HTML dialogue, the GUI text widgets, objects
 * kept or destroyed across level loads, real time under a time scale, mouse blocking and
 * forwarding, and TestAction's two-step pick. Small static helpers make objects, move or press the
 * mouse, click world points and read HTML pages, each running a short time so the scripts react
 * before the asserts.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// The HTML mission menu, the debug conversation runner, the GUI text widgets, object lifetime,
/// the mouse helpers and TestAction: scripts that no scene of the start holds, built here in code.
public class UtilityTests : GameTest
{
	/// <summary>
	/// Counts Ping messages, so a test can tell how often SendMessageOnMouseDown reached it.
	/// </summary>
	public class Pinged : MonoBehaviour { public int count; void Ping() { count++; } }

	/// <summary>
	/// A Script asset holding text, used for the HTML templates, the mission source and the
	/// dialogue.
	/// </summary>
	internal static Script Text(string name, string text) { Script s = new Script(); s.name = name; s.text = text; return s; }

	internal static GameObject Make(string name, Vector3 position, params Type[] components)
	{
		GameObject go = Placeholder.Object(name, components);
		go.transform.position = position;
		return go;
	}

	internal static T Get<T>(GameObject go) where T : Component { return Placeholder.Get<T>(go); }

	internal static GameObject MainCamera()
	{
		GameObject cam = Placeholder.MainCamera();
		Placeholder.Activate(cam);
		return cam;
	}

	/// <summary>
	/// Running 0.04 s after setting the input lets the scripts see it in their updates before the
	/// next assert.
	/// </summary>
	static void Mouse(float x, float y) { Input.SetMouse(new Vector2(x, y)); Run(0.04f); }

	static void Press(bool down) { Input.SetMouseButton(0, down); Run(0.04f); }

	/// <summary>
	/// Projects a world point through the main camera into screen pixels and clicks there, as a
	/// user clicking that object would.
	/// </summary>
	static void ClickWorld(Vector3 p) { Vector3 s = UnityEngine.Camera.main.WorldToScreenPoint(p); GUIHost.Click(new Vector2(s.x, s.y)); Run(0.1f); }

	static HTMLTexture Page(string name) { return (HTMLTexture)Get<GUITexture>(GameObject.Find(name)).texture; }

	/// Follows the link of the page drawn with that text, as a click on it would.
	static void Follow(HTMLTexture page, string linkText)
	{
		// Finds the first anchor whose text is exactly linkText; it is escaped so characters such
		// as brackets match literally, and the single-quoted href is captured.
		Match m = Regex.Match(page.html, "<a href='([^']*)'>" + Regex.Escape(linkText) + "</a>");
		Assert.True(m.Success, "no link " + linkText + " in " + page.html);
		page.FollowLink(m.Groups[1].Value);
		Run(0.1f);
	}

	// The first mission is written without spaces between its elements, the second with them.
	const string MissionSource = "<missionlist>\n<mission id=\"Checkpoint\"><title>The Checkpoint</title><p>Every morning the queue.</p><p>Then the gate.</p></mission>\n"
		+ "<mission id=\"Martyr\">\n<title>The <b>Martyr</b></title>\n<p>A funeral.</p>\n</mission>\n<playMissionButton>Begin</playMissionButton>\n</missionlist>\n";

	[Fact]
	public void TheHtmlMenuListsTheMissionsShowsOneAndStartsItFrozenUntilTheClick()
	{
		// The prefab is named after the mission id Checkpoint, and after the mission loads, its
		// clone is looked up as "Checkpoint(Clone)".
		GameObject prefab = Placeholder.Prefab("Test/Checkpoint", Placeholder.Object("Checkpoint"));
		Player.RegisterLevel(0, "start", () =>
		{
			GameObject menu = Placeholder.Object("GameMenu", typeof(GameMenu));
			GameMenu m = Get<GameMenu>(menu);
			m.missionSource = Text("Missions", MissionSource);
			m.missionListTemplate = Text("List", "<body>{{text}}</body>");
			m.missionInfoTemplate = Text("Info", "<body>{{text}}<a href='{{beginMissionURL}}'>{{beginMission}}</a></body>");
			m.missionPrefabs = new GameObject[] { prefab };
			Placeholder.Activate(menu);
		});
		Player.RegisterLevel(1, "menu", () =>
		{
			MainCamera();
			foreach (string page in new string[] { "MissionList", "MissionInfo", "MissionDescription", "FadeoutPlane" })
			{
				GameObject go = Make(page, new Vector3(0.5f, 0.5f, 0), typeof(GUITexture));
				Get<GUITexture>(go).texture = new HTMLTexture(512, 512);
				if (page == "MissionDescription") go.AddComponent(typeof(Animation));
				Placeholder.Activate(go);
			}
			// The prompt shows in front of the fade plane (z 999).
			GameObject click = Make("ClickToBegin", new Vector3(0.4f, 0.1f, 1000), typeof(GUIText), typeof(ClickToStart));
			Get<GUIText>(click).text = "Click to begin";
			Placeholder.Activate(click);
		});
		Player.RegisterLevel(2, "mission", () => MainCamera());

		// The start level only holds the menu; a tenth of a second later level 1 is loaded without
		// any click.
		Player.LoadLevelNow(0);
		Run(0.1f);
		Assert.Equal(1, Application.loadedLevel);
		// The title's markup stays inside the link text of the list.
		Assert.Contains(">The <b>Martyr</b></a>", Page("MissionList").html);
		// The info page is parked at x 100 until a mission is picked, then moved to the origin.
		Assert.Equal(100, GameObject.Find("MissionInfo").transform.position.x);

		Follow(Page("MissionList"), "The Checkpoint");
		HTMLTexture info = Page("MissionInfo");
		// The first mission's paragraphs appear exactly as written, with no whitespace added
		// between them.
		Assert.Contains("<p>Every morning the queue.</p><p>Then the gate.</p>", info.html);
		Assert.Equal(Vector3.zero, GameObject.Find("MissionInfo").transform.position);

		Follow(info, "Begin");
		Run(0.4f);
		// About half a second after Begin, the fade plane is partly faded in and the description
		// page points at the briefing named by the mission id.
		Assert.InRange(Get<GUITexture>(GameObject.Find("FadeoutPlane")).color.a, 0.4f, 0.5f);
		Assert.Equal("MissionBriefings/Checkpoint.html", Page("MissionDescription").url);
		Run(0.7f);
		// Level 2 is loaded and the mission prefab is placed, but time is frozen: Time.time does
		// not move over a full second.
		Assert.Equal(2, Application.loadedLevel);
		Assert.NotNull(GameObject.Find("Checkpoint(Clone)"));
		Assert.Equal(0, Time.timeScale);
		float frozen = Time.time;
		Run(1);
		Assert.Equal(frozen, Time.time);

		// Pointing at the prompt tints it red, and a click restores time and removes the prompt,
		// the description and the fade plane, which had lasted through the load.
		Mouse(420, 70);
		Assert.Equal(Color.red, Get<GUIText>(GameObject.Find("ClickToBegin")).material.color);
		GUIHost.Click(new Vector2(420, 70));
		Run(0.1f);
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find("ClickToBegin"));
		Assert.Null(GameObject.Find("MissionDescription"));
		Assert.Null(GameObject.Find("FadeoutPlane"));
		NoErrors();
	}

	[Fact]
	public void TheDebugRunnerGoesCardByCardAsTheReplyLinksSelect()
	{
		GameObject go = Placeholder.Object("Debug", typeof(DebugParser));
		DebugParser parser = Get<DebugParser>(go);
		// Each h1 is a card with its text; each h2 is a reply, with its command in the pre that
		// follows it.
		parser.dialogue = Text("Dialogue", "<html><body>\n<h1>start</h1>\n<p>Hello.</p>\n<h2>Wrong</h2>\n<pre>GOTO #missing</pre>\n<h2>Right</h2>\n<pre>GOTO #second</pre>\n"
			+ "<h1>second</h1>\n<p>Bye.</p>\n<h2>End</h2>\n<pre>END</pre>\n</body></html>\n");
		parser.template = Text("Template", "<body>{{question}}{{replies}}</body>");
		parser.gt = new HTMLTexture(256, 256);
		Placeholder.Activate(go);
		Run(0.1f);

		Assert.StartsWith("<body><p>Hello.</p>", parser.gt.html);
		MatchCollection links = Regex.Matches(parser.gt.html, "<a href='([^']*)'>([^<]*)</a>");
		Assert.Equal("Wrong Right", links[0].Groups[2].Value + " " + links[1].Groups[2].Value);
		// Following Right's link runs GOTO #second; the Wrong reply, whose target card does not
		// exist, is never followed.
		parser.gt.FollowLink(links[1].Groups[1].Value);
		Run(0.1f);
		Assert.Contains("<p>Bye.</p>", parser.gt.html);
		parser.gt.FollowLink(Regex.Match(parser.gt.html, "href='([^']*)'").Groups[1].Value);
		Run(0.1f);
		// The End reply's END command leaves the page empty.
		Assert.Equal("", parser.gt.html);
		Assert.Contains("Wait: Got reply #1", Debug.messages);
		Assert.DoesNotContain(Debug.messages, m => m.Contains("No card"));
		NoErrors();
	}

	[Fact]
	public void AReplyThatThrowsIsLoggedAndTheGameGoesOn()
	{
		GameObject go = Placeholder.Object("Debug", typeof(DebugParser));
		DebugParser parser = Get<DebugParser>(go);
		parser.dialogue = Text("Dialogue", "<html><body>\n<h1>start</h1>\n<p>Hello.</p>\n<h2>Go</h2>\n<pre>ANIMATE #Talk</pre>\n</body></html>\n");
		parser.template = Text("Template", "{{replies}}");
		parser.gt = new HTMLTexture(256, 256);
		Placeholder.Activate(go);
		Run(0.1f);
		// URLForMessage builds the link for reply 0 directly, without parsing the page.
		parser.gt.FollowLink(parser.URLForMessage("ReplyClicked", "0"));
		Run(0.1f);
		// ANIMATE #Talk with nothing to animate logs exactly one error, yet time keeps advancing
		// afterwards.
		Assert.Equal(1, Debug.errorCount);
		float time = Time.time;
		Run(0.1f);
		Assert.True(Time.time > time);
	}

	[Fact]
	public void TextWidgetsButtonTextInputScreenWidthAndFont()
	{
		GameObject cam = Placeholder.MainCamera();
		Get<Camera>(cam).rect = new Rect(0, 0, 1, 0.5f);
		GameObject wide = Make("Wide", Vector3.zero, typeof(HUDScreenWidth));
		wide.transform.parent = cam.transform;
		wide.transform.localPosition = new Vector3(1, 0, 0);
		Placeholder.Activate(cam, wide);
		// The camera covers half the height of a 1024 by 768 screen, 384 pixels, so x 1 becomes 1
		// / 1.33 × 1024 / 384 ≈ 2.005.
		Assert.Equal(1 / 1.33f * 1024 / 384, wide.transform.localPosition.x, 4);
		Get<Camera>(cam).rect = new Rect(0, 0, 1, 1);

		GameObject ok = Make("OK", new Vector3(0.5f, 0.5f, 0), typeof(GUIText), typeof(Button));
		Get<GUIText>(ok).text = "OK";
		Placeholder.Activate(ok);
		Button button = Get<Button>(ok);
		int clicks = 0;
		button.Click += (s, e) => clicks++;
		// The button sits at the screen centre, (512, 384); (520, 376) is over the OK text.
		Mouse(520, 376);
		Assert.Equal(ButtonState.hover, button.state);
		Assert.Equal(Color.red, Get<GUIText>(ok).material.color);
		Press(true);
		Assert.Equal(ButtonState.armed, button.state);
		Press(false);
		Assert.Equal(1, clicks);
		// Pressing, dragging off to (100, 100) and releasing there tints the text white and gives
		// no click.
		Press(true);
		Mouse(100, 100);
		Assert.Equal(Color.white, Get<GUIText>(ok).material.color);
		Press(false);
		Assert.Equal(1, clicks);

		GameObject field = Make("Field", new Vector3(0.1f, 0.9f, 0), typeof(GUIText), typeof(TextInput));
		Placeholder.Activate(field);
		Type("abc");
		Key("left"); Key("left");
		Assert.Equal("a|bc", Get<GUIText>(field).text);
		// Starting from "a|bc", the first backspace removes a and the second does nothing at the
		// start; right gives "b|c", x gives "bx|c", and the second right stops at the end, giving
		// "bxc|".
		Type("\b\b");
		Key("right");
		Type("x");
		Key("right"); Key("right");
		Assert.Equal("bxc|", Get<GUIText>(field).text);

		Placeholder.Activate(Make("Font", Vector3.zero, typeof(FontTest)));
		Run(0.04f);
		// FontTest draws "&" in a 200, 200, 500, 500 rectangle and logs it.
		Assert.Equal(new Rect(200, 200, 500, 500), Control("&").rect);
		Assert.Contains("&", Debug.messages);
	}

	[Fact]
	public void KeptObjectsOnePerPathDestroyOnLoadSingletonAndStartDeactivated()
	{
		Player.RegisterLevel(0, "zero", () => { new GameObject("Keeper").AddComponent(typeof(DontDestroyOnLoad)); new GameObject("Other keeper").AddComponent(typeof(DontDestroyOnLoad)); });
		Player.RegisterLevel(1, "one", () => { });
		Player.LoadLevelNow(0);
		GameObject keeper = GameObject.Find("Keeper");
		GameObject doomed = new GameObject("Doomed");
		doomed.AddComponent(typeof(DestroyOnLoad));
		UnityEngine.Object.DontDestroyOnLoad(doomed);
		GameObject first = new GameObject("First"), second = new GameObject("Second");
		first.AddComponent(typeof(GlobalSingleton));
		second.AddComponent(typeof(GlobalSingleton));
		GameObject off = new GameObject("Off");
		off.AddComponent(typeof(StartDeactivated));
		// StartDeactivated switches its object off as soon as it is added.
		Assert.False(off.active);
		Run(0.1f);
		// Of the two GlobalSingleton objects, the second one is destroyed.
		Assert.False(second);

		// Reloading level 0 creates Keeper and Other keeper again, yet only two remain and Keeper
		// is still the first one.
		Application.LoadLevel(0);
		Run(0.1f);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(DontDestroyOnLoad)).Length);
		Assert.Same(keeper, GameObject.Find("Keeper"));
		Assert.True(doomed);
		// The DestroyOnLoad object survives reloading the same level but not loading level 1; the
		// surviving singleton lasts through it too.
		Application.LoadLevel(1);
		Run(0.1f);
		Assert.False(doomed);
		Assert.True(keeper);
		Assert.True(first);
	}

	[Fact]
	public void RealTimeIgnoresTheTimeScaleAndThePlayerStaysWindowedOffWindows()
	{
		Placeholder.Activate(Make("Clock", Vector3.zero, typeof(RealTime), typeof(FullScreenOnUpdate)));
		Time.timeScale = 0.25f;
		Run(0.1f);
		// At time scale 0.25, RealTime.deltaTime stays at a full frame while Time.deltaTime is a
		// quarter of one.
		Assert.Equal(Player.FrameTime, RealTime.deltaTime, 5);
		Assert.Equal(Player.FrameTime * 0.25f, Time.deltaTime, 5);
		Assert.False(UnityEngine.Screen.fullScreen);
	}

	[Fact]
	public void MouseHelpersBlockTintSendAndForward()
	{
		Player.RegisterLevel(0, "zero", () => { });
		MainCamera();
		GameObject radar = Make("Radar", Vector3.zero, typeof(Camera));
		// The radar camera covers the bottom-left quarter, 0 to 256 by 0 to 192 pixels.
		Get<Camera>(radar).rect = new Rect(0, 0, 0.25f, 0.25f);
		GameObject receiver = Make("Receiver", Vector3.zero, typeof(Pinged));
		GameObject panel = Make("Panel", new Vector3(0.8f, 0.8f, 0), typeof(GUITexture), typeof(SendMessageOnMouseDown));
		panel.transform.localScale = new Vector3(0.2f, 0.2f, 1);
		Get<SendMessageOnMouseDown>(panel).target = receiver;
		Get<SendMessageOnMouseDown>(panel).messageName = "Ping";
		GameObject manager = Make("Mouse", Vector3.zero, typeof(MouseManager), typeof(MouseInfo));
		Placeholder.Activate(radar, receiver, panel, manager);

		// (820, 610) is about 0.8 of the screen each way, over the panel; it blocks the mouse and
		// shows the half-transparent hover tint.
		Mouse(820, 610);
		Assert.True(MouseManager.get.IsBlocked());
		Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 0.5f), Get<GUITexture>(panel).color);
		Press(true);
		// One press delivers two Pings.
		Assert.Equal(2, Get<Pinged>(receiver).count);
		Press(false);
		Mouse(100, 96);
		Assert.Equal(Color.gray, Get<GUITexture>(panel).color);
		Assert.Equal(2, Get<Pinged>(receiver).count);
		Assert.Equal(100, Get<MouseInfo>(manager).mouseX);
		// 96 pixels up a 768 pixel screen gives 0.125.
		Assert.Equal(0.125f, Get<MouseInfo>(manager).normY, 5);
		Assert.False(MouseManager.get.IsBlocked());
		// The radar blocks only once it is added as a blocking camera, and only while the mouse is
		// inside its rectangle; at x 300 it is outside.
		MouseManager.get.AddBlockingCamera(Get<Camera>(radar));
		Assert.True(MouseManager.get.IsBlocked());
		Mouse(300, 100);
		Assert.False(MouseManager.get.IsBlocked());
		MouseManager.get.RemoveBlockingCamera(Get<Camera>(radar));

		GameObject screen = Make("FullScreen", Vector3.zero, typeof(FullScreen));
		GameObject child = Make("Hit", new Vector3(0, 0, 5), typeof(BoxCollider), typeof(ForwardMouseToParent));
		child.transform.parent = screen.transform;
		Placeholder.Activate(screen, child);
		// A click on the child is forwarded to the FullScreen parent, and the loaded level stays
		// 0.
		ClickWorld(child.transform.position);
		Assert.Equal(0, Application.loadedLevel);
	}

	static GameObject Pickable(string name, Vector3 position, Type kind)
	{
		GameObject go = Make(name, position, typeof(BoxCollider), kind);
		Placeholder.Activate(go);
		return go;
	}

	/// <summary>
	/// The action's text is the first label GUIHost drew.
	/// </summary>
	static string ActionText() { return GUIHost.controls.Find(c => c.kind == "label").text; }

	static void StartTestAction()
	{
		Placeholder.Activate(Make("Action", Vector3.zero, typeof(TestAction)));
		Run(0.1f);
	}

	/// <summary>
	/// The region and the faction stand 4 apart at the same depth, so clicks can tell them apart.
	/// </summary>
	static readonly Vector3 North = new Vector3(-2, 0, 10), Greens = new Vector3(2, 0, 10);

	void ActionScene()
	{
		MainCamera();
		Get<MapRegion>(Pickable("Region", North, typeof(MapRegion))).humanName = "North";
		Pickable("Greens", Greens, typeof(Faction));
		Placeholder.Activate(Make("ActionMgr", Vector3.zero, typeof(ActionMgr)));
	}

	[Fact]
	public void TestActionPicksARegionAndThenAFaction()
	{
		ActionScene();
		StartTestAction();
		Assert.True(OnScreen("Test Action"));
		Assert.Equal("Pick Region:", ActionText());
		// While a region is being picked, clicks on the faction or on empty space change nothing.
		ClickWorld(Greens);
		ClickWorld(new Vector3(0, 5, 10));
		Assert.Equal("Pick Region:", ActionText());
		ClickWorld(North);
		Assert.Equal("Pick Region: North\nPick Faction:", ActionText());
		// Once the region is set, clicking it again is ignored and only the faction fills the
		// second line.
		ClickWorld(North);
		ClickWorld(Greens);
		Assert.Equal("Pick Region: North\nPick Faction:Greens", ActionText());
		NoErrors();
	}

	[Fact]
	public void ACancelledPickEndsTestActionWithItsTextAsItWas()
	{
		ActionScene();
		StartTestAction();
		// Escape during the region pick ends the action, so the later click on North leaves the
		// text unchanged.
		Key("escape");
		ClickWorld(North);
		Assert.Equal("Pick Region:", ActionText());

		StartTestAction();
		ClickWorld(North);
		// The right button during the faction pick cancels it, and the Greens click is then
		// ignored.
		Input.SetMouseButton(1, true);
		Run(0.1f);
		ClickWorld(Greens);
		Assert.Equal("Pick Region: North\nPick Faction:", ActionText());
		NoErrors();
	}
}
