/*
 * Drives the mission's conversations the way a player would, by clicking nametags, replies and
 * buttons, and checks the mode, variables and events left behind. Script builds a conversation
 * from HTML: an h1 names a node, a p holds its text, an h2 is a reply, and the pre under it holds
 * that reply's commands. AddAgent and AddRami place an extra contact with its own script, while
 * Talk puts a script on an existing agent and opens the talk. Shown matches text in any GUI
 * control, not only clickable replies.
 */
using UnityEngine;
using Xunit;

/// The mission scene and its conversations.
public class ConversationTests : GameTest
{
	static Script Script(string name, string html)
	{
		Script s = new Script();
		s.name = name;
		s.text = "<html><body>\n" + html + "\n</body></html>";
		return s;
	}

	static ConversationAgent Agent(string objectName)
	{
		return (ConversationAgent)GameObject.Find(objectName).GetComponent(typeof(ConversationAgent));
	}

	/// A second contact beside the mission's, talking from the given script.
	static ConversationAgent AddAgent(string objectName, Script script, Vector3 position)
	{
		// The agent is configured first and the object activated last. Then 0.1 s runs so the
		// agent is in the scene before any talk starts.
		GameObject go = Placeholder.Object(objectName, typeof(ConversationAgent));
		go.transform.position = position;
		ConversationAgent agent = Placeholder.Get<ConversationAgent>(go);
		agent.spriteName = SpriteName.omri;
		agent.npcName = objectName;
		agent.isAvailableForConversation = true;
		agent.conversationPartI.conversationScript = script;
		go.active = true;
		Run(0.1f);
		return agent;
	}

	static void Talk(ConversationAgent agent, Script script)
	{
		((ConversationPart)agent.conversations[0]).conversationScript = script;
		// Entered after the first conversation part's script is replaced, so the talk runs the
		// given script; 0.2 s lets its first text appear.
		ConversationManager.get.EnterConversation(agent);
		Run(0.2f);
	}

	static bool Shown(string text)
	{
		// Substring match over every GUI control, so a fragment or a marker such as "[cmp]" is
		// enough.
		return GUIHost.controls.Exists(c => c.text.Contains(text));
	}

	[Fact]
	public void AStartedMissionPlaysItsPrefabWithTheSingleMissionPresets()
	{
		StartMission("The Checkpoint");
		Assert.NotNull(GameObject.Find("Checkpoint(Clone)"));
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.True(MissionManager.get.EventFired("s_MissionStart"));
		Assert.Equal(0.5f, Global("g_player_level"));
		Assert.True(OnScreen("Samira"));
		NoErrors();
	}

	[Fact]
	public void ClickingTheContactStartsTheTalkAndRepliesRunTheirCommands()
	{
		StartMission("The Checkpoint");
		ClickNametag("Samira");
		// After the nametag click the greeting shows and the first question is on screen, while a
		// reply not yet offered stays hidden.
		Assert.True(Shown("I am Samira. I am a nurse"));
		Assert.True(OnScreen("How do the soldiers treat the people in the queue?"));
		Assert.False(Shown("I will let you keep your place"));

		Click("Goodbye. I will come back when the line has moved.");
		Run(0.2f);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.Equal(1f, Global("g_samira_met"));

		ClickNametag("Samira");
		Assert.True(Shown("Hello again, Hannah."));
		Click("What does a morning at the checkpoint look like for you?");
		Assert.True(Shown("I leave home at five."));
		// No $ separator may reach the screen, and the quote button starts at 0/5.
		Assert.False(Shown("$"));
		Assert.False(Shown("a tired colleague"));
		Assert.True(OnScreen("Take quote (0/5)"));
		Click("Let me ask something else.");
		Assert.True(Shown("What else do you want to know?"));
		Click("Goodbye. I will come back when the line has moved.");
		Run(0.2f);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.Equal(1f, Global("g_samira_trust"));
		NoErrors();
	}

	[Fact]
	public void KarimPlacesARepeatedMissionAndARudeReplyToSamiraFailsTheMission()
	{
		StartMission("The Checkpoint");
		ClickNametag("Karim");
		Click("Do you know anyone else I should talk to?");
		Click("I will go and talk to Nabil.");
		Run(0.5f);
		// The reply places a second mission prefab, whose contact can then be talked to.
		Assert.NotNull(GameObject.Find("CheckpointPalestine1(Clone)"));
		ClickNametag("Nabil");
		Click("What is life like on this street?");
		Assert.True(OnScreen("Take quote (0/5)"));
		Click("Thank you for your time.");
		Run(0.2f);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);

		ClickNametag("Samira");
		Click("Everyone in this queue has a sad story. What makes yours special?");
		Click("Then there is no story here. I will find someone who has one.");
		Run(0.5f);
		// The rude reply pair ends in game over. Try again restarts the mission with the first
		// contact present and the placed mission's contact gone.
		Assert.Equal(GameMode.GAMEOVER, MissionManager.gameMode);
		Assert.True(OnScreen("Mission failed"));
		Click("Try again");
		Run(1);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.True(OnScreen("Samira"));
		Assert.False(OnScreen("Nabil"));
		NoErrors();
	}

	/// Rami, beside Samira: his first reply runs the given talker change, then shows "Talker changed.".
	static ConversationAgent AddRami(string changeTalker)
	{
		// The reply runs the given talker change and then jumps to the next node, whose text
		// proves that the jump was taken.
		return AddAgent("Rami", Script("Rami", "<h1>start</h1>\n<p> I am Rami. $</p>\n<h2>Who is next?</h2>\n<pre>" + changeTalker
			+ "\nGOTO #next</pre>\n<h1>next</h1>\n<p> Talker changed. $</p>\n<h2>Bye</h2>\n<pre>END</pre>"), new Vector3(-2, 0, 1));
	}

	[Fact]
	public void TheScriptCommandsAndConditionsHoldInATalk()
	{
		StartMission("The Checkpoint");
		ConversationAgent samira = Agent("Samira");
		ConversationAgent rami = AddRami("CHANGE_TALKER #samira");
		Talk(samira, Script("Rules", @"
<h1>start</h1>
<p>@IF NOT SEEN: First visit.</p>
<p>@IF SEEN: Again.</p>
<p> $</p>
<h2>@IF flag: Flag is set</h2>
<pre>GOTO #checks</pre>
<h2>Pass</h2>
<pre>PASS_CONVERSATION #rami</pre>
<h2>Set values</h2>
<pre>SET flag
SET n, 3
SET word, #hello
ADD trust, 4
ADD trust, 4
INVOKE_EVENT #e_now
INVOKE_EVENT #e_later DELAYED
ANIMATE #Talk2
EMOTION #sad
GOTO #start</pre>
<h1>checks</h1>
<p>@IF EQ n, 3 AND NE n, 4: [cmp]</p>
<p>@IF LT n, 4 AND GT n, 2 AND LE n, 3 AND GE n, 3: [order]</p>
<p>@IF NOT flag: [not]</p>
<p>@IF EQ word, #hello: [word]</p>
<p>@IF SEEN #start: [seen]</p>
<p>@IF EVENT_INVOKED #e_now: [now]</p>
<p>@IF EVENT_INVOKED #e_later: [later]</p>
<p>@IF 100%: [always]</p>
<p>@IF 0%: [never]</p>
<p>@IF EQ count, 1: [once]</p>
<p> $</p>
<h2>Count once</h2>
<pre>ADD count, 1 ONCE
GOTO #checks</pre>
<h2>Clear</h2>
<pre>CLEAR flag
GOTO #start</pre>"));
		// On first entry the NOT SEEN line shows and the flag reply stays hidden.
		Assert.True(Shown("First visit."));
		Assert.False(OnScreen("Flag is set"));

		// One click runs every command in the pre block, and the closing GOTO #start shows the
		// start node again, now as seen.
		Click("Set values");
		Assert.True(Shown("Again."));
		Assert.True(MissionManager.get.EventFired("e_now"));
		// The DELAYED event stays unfired while the talk goes on; it is checked again after the
		// talk is passed on.
		Assert.False(MissionManager.get.EventFired("e_later"));
		Assert.Equal(5f, ConversationManager.get.parser.variables["g_samira_trust"]);
		Assert.True(samira.AnimationController.IsPlaying("Talk2"));
		Assert.True(samira.GetComponentInChildren(typeof(Animation)).animation["Sadness"].enabled);

		// The hidden reply keeps its index: the shown one runs its own command.
		Click("Flag is set");
		// Every condition that holds shows its marker, including the LE/GE pair at n = 3 and SEEN
		// #start. NOT flag, the delayed event, 0% and count = 1 stay hidden.
		foreach (string shown in new string[] { "[cmp]", "[order]", "[word]", "[seen]", "[now]", "[always]" }) Assert.True(Shown(shown), shown);
		foreach (string hidden in new string[] { "[not]", "[later]", "[never]", "[once]" }) Assert.False(Shown(hidden), hidden);
		// ADD ... ONCE adds only on its first run, so two clicks leave the count at 1, and the
		// [once] line then shows.
		Click("Count once");
		Click("Count once");
		Assert.True(Shown("[once]"));
		Assert.Equal(1f, ConversationManager.get.parser.variables["g_samira_count"]);

		Click("Clear");
		Assert.False(OnScreen("Flag is set"));
		Click("Pass");
		// Polls up to 50 × 0.1 s until the manager's npc is the second agent, then waits 0.2 s
		// more for its text.
		for (int i = 0; i < 50 && ConversationManager.get.npc != rami; i++) Run(0.1f);
		Run(0.2f);
		Assert.True(MissionManager.get.EventFired("e_later"));
		Assert.True(Shown("I am Rami."));
		Click("Who is next?");
		// CHANGE_TALKER hands the talk back to the first agent, and the next node's text still
		// shows.
		Assert.Equal(samira, ConversationManager.get.npc);
		Assert.True(Shown("Talker changed."));
		Click("Bye");
		Run(0.2f);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
	}

	[Fact]
	public void TheVariableFormsOfEmotionTalkerAndPassUseTheNameTheVariableHolds()
	{
		StartMission("The Checkpoint");
		ConversationAgent samira = Agent("Samira");
		ConversationAgent rami = AddRami("SET who, #samira\nCHANGE_TALKER who");
		Talk(samira, Script("Vars", @"
<h1>start</h1>
<p> Hello. $</p>
<h2>Sad</h2>
<pre>SET mood, #sad
EMOTION mood
GOTO #start</pre>
<h2>Pass</h2>
<pre>SET partner, #rami
PASS_CONVERSATION partner</pre>"));
		// SET mood, #sad followed by EMOTION mood must play the same Sadness clip as EMOTION #sad.
		Click("Sad");
		Assert.True(samira.GetComponentInChildren(typeof(Animation)).animation["Sadness"].enabled);
		Click("Pass");
		for (int i = 0; i < 50 && ConversationManager.get.npc != rami; i++) Run(0.1f);
		Run(0.2f);
		Assert.True(Shown("I am Rami."));
		Click("Who is next?");
		Assert.Equal(samira, ConversationManager.get.npc);
		Assert.True(Shown("Talker changed."));
	}

	[Fact]
	public void AScriptWithAnUnreadableArgumentOrConditionStillTalksAndRunsTheRest()
	{
		StartMission("The Checkpoint");
		// ANIMATE 3 gives a number where a name is expected, and both GOTO lines end in an
		// incomplete IF. Clicking the first reply must still reach the next node.
		Talk(Agent("Samira"), Script("Typos", "<h1>start</h1>\n<p> Hello. $</p>\n<h2>On</h2>\n<pre>ANIMATE 3\nGOTO #next IF</pre>\n<h2>Not</h2>\n<pre>GOTO #next IF NOT</pre>\n<h1>next</h1>\n<p> Next. $</p>\n<h2>Bye</h2>\n<pre>END</pre>"));
		Assert.True(Shown("Hello."));
		Click("On");
		Assert.True(Shown("Next."));
	}

	[Fact]
	public void QuotesAreTakenIntoTheNotebookAndDeletedThere()
	{
		StartMission("The Checkpoint");
		string cards = "";
		// Six cards in a ring: card i's Next reply goes to card i % 6 + 1, so card 6 leads back to
		// card 1.
		for (int i = 1; i <= 6; i++)
			cards += "<h1>q" + i + "</h1>\n<p> Card " + i + ". $Quote number " + i + ".$" + i + "$1$0$</p>\n<h2>Next " + i + "</h2>\n<pre>GOTO #q" + (i % 6 + 1) + "</pre>\n<h2>Stop " + i + "</h2>\n<pre>END</pre>\n";
		Talk(Agent("Samira"), Script("Quotes", cards));
		for (int i = 1; i <= 6; i++)
		{
			// The label counts taken quotes. Before card i it reads i - 1 of 5, and on card 6 it
			// reads 5/5, since the count stops at 5.
			Click("Take quote (" + (i < 6 ? i - 1 : 5) + "/5)");
			Click("Next " + i);
		}
		Assert.Equal(5, QuoteManager.get.currentQuoteNumber);
		Click("Take quote (5/5)");
		Assert.Equal(5, QuoteManager.get.currentQuoteNumber);
		Assert.Equal(12f, ConversationManager.get.parser.variables["g_quote_max_newsvalue"]);
		Click("Stop 1");
		Run(0.2f);

		// The n key opens the notebook on quote 1 of 5, showing the fifth text; Delete then leaves
		// four.
		Key("n");
		Assert.Equal(GameMode.NOTEBOOK, MissionManager.gameMode);
		Assert.True(OnScreen("Quote 1 of 5"));
		Assert.True(Shown("Quote number 5."));
		Click("Delete");
		Assert.Equal(4, QuoteManager.get.currentQuoteNumber);
		Assert.False(Shown("Quote number 1."));
		Click("Close");
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		NoErrors();
	}

	[Fact]
	public void TheEndButtonAndASecondClickToTalkEndATalkWithoutAReply()
	{
		StartMission("The Checkpoint");
		ConversationAgent samira = Agent("Samira");
		ClickNametag("Samira");
		GUIText end = (GUIText)GameObject.Find("End conversation").GetComponent(typeof(GUIText));
		Assert.True(end.enabled);
		// GUIText positions are viewport fractions, so scaling by screen width and height gives
		// pixels. The click lands 4 pixels right of and below that anchor.
		Vector3 at = Vector3.Scale(end.transform.position, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 0));
		GUIHost.Click(new Vector2(at.x + 4, at.y - 4));
		Run(0.2f);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.Null(Global("g_samira_met"));

		GameObject button = Placeholder.Object("Talk button", typeof(GUIText), typeof(ClickToTalk));
		Placeholder.Get<GUIText>(button).text = "Talk";
		Placeholder.Get<ClickToTalk>(button).npc = samira;
		button.transform.position = new Vector3(0.1f, 0.5f, 0);
		button.active = true;
		Vector3 talk = Vector3.Scale(button.transform.position, new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height, 0));
		// The first click on the talk button opens a talk with its npc, and a second click on the
		// same point closes it.
		GUIHost.Click(new Vector2(talk.x + 4, talk.y - 4));
		Run(0.2f);
		Assert.Equal(GameMode.TALKING, MissionManager.gameMode);
		GUIHost.Click(new Vector2(talk.x + 4, talk.y - 4));
		Run(0.2f);
		Assert.Equal(GameMode.PLAYING, MissionManager.gameMode);
		Assert.Null(Global("g_samira_met"));
	}

	[Fact]
	public void AgentsTalkInTheChosenLanguageWhereTheirScriptExists()
	{
		Script danish = Script("Checkpoint", "<h1>start</h1>\n<p> Goddag, jeg er Samira. $</p>\n<h2>Farvel</h2>\n<pre>END</pre>");
		StartAtMenu();
		// Registered before the language is picked, so the Danish path finds this script when the
		// mission loads.
		Resources.Register("Danish/Conversations/Checkpoint", danish);
		ClickImage("Danish flag");
		Click("Spil en mission");
		Click("Opret spil");
		Click("The Checkpoint");
		Click("Start mission");
		Run(0.5f);
		Assert.Same(danish, Agent("Samira").dialogue);

		StartAtMenu();
		ClickImage("German flag");
		Click("Eine Mission spielen");
		Click("Spiel anlegen");
		Click("The Checkpoint");
		Click("Mission starten");
		Run(0.5f);
		// No German script is registered, so the agent keeps the English one.
		Assert.Equal("Checkpoint", Agent("Samira").dialogue.name);
		Assert.Contains("I am Samira", Agent("Samira").dialogue.text);

		// Switching the language twice with the agents in place: the talk follows each switch.
		Script danishAgain = UtilityTests.Text("Checkpoint", danish.text);
		Resources.Register("Danish/Conversations/Checkpoint", danishAgain);
		// Setting the language directly reloads the agent's dialogue: first the newly registered
		// Danish script, then English again.
		LocalizationManager.language = "Danish";
		Assert.Same(danishAgain, Agent("Samira").dialogue);
		LocalizationManager.language = "English";
		Assert.Contains("I am Samira", Agent("Samira").dialogue.text);
	}
}
