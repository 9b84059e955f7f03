/*
 * Runs the in-game screen. Each frame, Update turns key presses into changes of
 * MissionManager.gameMode, and DoGUI draws whatever that mode needs. While playing, DoGUI also
 * works out which NPC nametag and which interactive prop are under the mouse and turns clicks into
 * player targets. Nametags are rebuilt from NPCManager's conversation agents on every repaint and
 * every click, and activeNametag indexes into that rebuilt list. Mission events fired through
 * MissionManager switch the screen to the article sequence or the game-over screen.
 */
using UnityEngine;
using System.Collections;
using System;

public class IngameGUI : GUIBehaviour
{
	public	GUISkin				skin;
	public	Color				mouseOverColor;
	public	Texture				background;
	public	GUIStyle			clickableLabels;
	/// <summary>
	/// Shared list of props whose help labels are drawn in PLAYING mode; Awake replaces it with an
	/// empty list.
	/// </summary>
	static	public ArrayList	interactiveProps;
	static	private IngameGUI	instance;

	struct Nametag
	{
		public ConversationAgent	agent;
		public Bounds				bounds;

		public Nametag(ConversationAgent _agent, Bounds _bounds)
		{
			agent  = _agent;
			bounds = _bounds;
		}
	}

	/// <summary>
	/// Target 16:9 ratio that DrawLetterBox pads the screen out to.
	/// </summary>
	const float aspect = 16.0f / 9.0f;
	/// <summary>
	/// Prop that was under the mouse on the previous repaint, kept to tell mouse enter, over and
	/// exit apart.
	/// </summary>
	private InteractiveProp oldProp = null;
	private Material sidebar = new Material("Shader \"\" { SubShader { Pass { Color (0,0,0,0) } } }");
	private ArrayList nametags = new ArrayList();
	/// <summary>
	/// Index into nametags of the tag under the mouse, or -1 when there is none; it is only valid
	/// until BuildNametags clears the list again.
	/// </summary>
	private int activeNametag = -1;
	/// <summary>
	/// Size of the Submit Article button drawn in PLAYING mode.
	/// </summary>
	private int quoteButtonWidth = 200;
	private int quoteButtonHeight = 30;
	/// <summary>
	/// Text typed while playing; when it equals "article1984", the Submit Article button is shown
	/// outside the editor too.
	/// </summary>
	private string articlesSubmissionButtonCheat = "";

	public static IngameGUI get { get{return instance;}}

	void Awake()
	{
		instance = this;
		interactiveProps = new ArrayList();
		TextBox.SetSkin(skin);
	}

	// Use this for initialization
	void Start()
	{
		// MissionManager.get must already exist when Start runs, or this subscription fails and
		// mission events never reach OnMissionEvents.
		MissionManager.get.MissionEvent += OnMissionEvents;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Keyboard state machine: N and M leave PLAYING only while the player is enabled, and
		// Escape returns to PLAYING from the notebook, minimap and menu. From ARTICLE, Escape only
		// works in the editor.
		switch(MissionManager.gameMode)
		{
			case GameMode.PLAYING:
				if(PersPlayer.get != null && !PersPlayer.get.Disabled)
				{
					if(Application.isEditor && Input.GetKeyDown(KeyCode.Backspace))
					{
						PersCamera.get.ZoomTo(PersCamera.get.maxZoom);
					}

					Utilities.GetKeyboardInput(ref articlesSubmissionButtonCheat, 11, true);

					if(Input.GetKeyDown(KeyCode.N))
					{
						OverlayGUI.flashNotebook = false;
						PersPlayer.get.Disabled = true;
						MissionManager.gameMode = GameMode.NOTEBOOK;
					}

					if(Input.GetKeyDown(KeyCode.M))
					{
						// The minimap opens only if a MiniMap instance exists, so pressing M on a
						// level without one does nothing.
						if(MiniMap.get != null)
						{
							OverlayGUI.flashMap = false;
							PersPlayer.get.Disabled = true;
							MissionManager.gameMode = GameMode.MINIMAP;
						}
					}
				}
				break;
			case GameMode.TALKING:
				break;
			case GameMode.CUTSCENE:
				break;
			case GameMode.NOTEBOOK:
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					PersPlayer.get.Disabled = false;
					MissionManager.gameMode = GameMode.PLAYING;
				}
				break;
			case GameMode.ARTICLE:
				if(Input.GetKeyDown(KeyCode.Escape) && Application.isEditor)
				{
					PersPlayer.get.Disabled = false;
					MissionManager.gameMode = GameMode.PLAYING;
				}
				break;
			case GameMode.MINIMAP:
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					PersPlayer.get.Disabled = false;
					MissionManager.gameMode = GameMode.PLAYING;
				}
				break;
			case GameMode.BACKGROUND:
				break;
			case GameMode.EXTRO:
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					TextScroller.get.Skip();
				}
				if (Input.GetKeyDown(KeyCode.Space))
				{
					TextScroller.get.TogglePause();
				}
				break;
			case GameMode.GAMEOVER:
				break;
			case GameMode.MENU:
				if(Input.GetKeyDown(KeyCode.Escape))
				{
					PersPlayer.get.Disabled = false;
					MissionManager.gameMode = GameMode.PLAYING;
				}
				break;
			default:
				Debug.LogWarning("Unknown game mode: " + MissionManager.gameMode);
				break;
		}

		// Volume keys work in every mode, changing the volume in steps of 0.2.
		if (Input.GetKeyDown(KeyCode.PageUp))
		{
			SoundManager.get.IncreaseVolume(.2f);
		}
		if (Input.GetKeyDown(KeyCode.PageDown))
		{
			SoundManager.get.DecreaseVolume(.2f);
		}
	}
	
	/// <summary>
	/// Draws the mode's GUI elements first, so that a mouse press they capture does not also move
	/// the player. Text boxes are drawn last, above everything else. Returns false without drawing
	/// when the application is not playing.
	/// </summary>
	public override bool DoGUI(Event e)
	{
		if(!Application.isPlaying)
		{
			return false;
		}

		GUI.skin = skin;

		bool captured = false;
		captured |= DrawGUIElements(e);

		switch (e.type)
		{
			case EventType.repaint:
				DrawCustomGUI(e);
				break;
			case EventType.MouseDown:
				if(!captured)
				{
					HandleMouseInput(e);
				}
				break;
		}

		foreach(TextBox box in TextBox.textBoxes)
		{
			box.Draw(e);
		}

		if(Application.isEditor)
		{
			Rect modeRect = new Rect(Screen.width / 2, Screen.height - 30, 100, 20);
			GUI.Label(modeRect, MissionManager.gameMode.ToString(), "ConversationDebug");
		}

		return captured;
	}

	// Returns true if anything was captured
	private bool DrawGUIElements(Event e)
	{
		bool captured = false;

		Rect myRect;
		switch (MissionManager.gameMode)
		{
			case GameMode.PLAYING:
				if (!PersPlayer.get.Disabled)
				{
					// Whatever OverlayGUI.DoPlaying reports as captured is added to the result
					// that DoGUI uses to suppress HandleMouseInput.
					captured |= GetComponent<OverlayGUI>().DoPlaying();

					if (Application.isEditor || articlesSubmissionButtonCheat == "article1984")
					{
						myRect = new Rect(250, 50, quoteButtonWidth, quoteButtonHeight);
						if (GUI.ActionButton(myRect, "Submit Article", "button"))
						{
							// Fires the same event that OnMissionEvents turns into the GoToArticle
							// sequence.
							MissionManager.get.FireMissionEvent("e_article");
						}
					}
				}
				break;
			case GameMode.TALKING:
				DrawLetterBox();
				GetComponent<OverlayGUI>().DoConversation();

				myRect = new Rect(Screen.width / 2 + 264, 10, quoteButtonWidth, quoteButtonHeight);
				break;
			case GameMode.MENU:
				GetComponent<OverlayGUI>().DoGameMenu();
				break;
			case GameMode.CUTSCENE:
				DrawLetterBox();
				break;
			case GameMode.NOTEBOOK:
				QuoteManager.get.DoNotebook();
				break;
			case GameMode.ARTICLE:
				QuoteManager.get.DrawArticle();
				break;
			case GameMode.MINIMAP:
				MiniMap.get.DrawMap();
				break;
			case GameMode.BACKGROUND:
				if (background)
				{
					GUI.DrawAspectTexture(background, true);
				}
				break;
			case GameMode.EXTRO:
				break;
			case GameMode.GAMEOVER:
				FailedScreen.get.DrawFailedScreen();
				break;
			default:
				Debug.LogWarning("Unknown game mode: " + MissionManager.gameMode);
				break;
		}

		return captured;
	}

	/// <summary>
	/// Runs on repaint only. In PLAYING mode it draws nametags and prop labels and raycasts for the
	/// prop under the mouse. It then compares that prop with oldProp to send simulated mouse enter,
	/// over or exit calls.
	/// </summary>
	private void DrawCustomGUI(Event e)
	{
		InteractiveProp prop = null;

		switch (MissionManager.gameMode)
		{
			case GameMode.PLAYING:
				
				BuildNametags();
				PickNametag(e.mouseRay);
				DrawNametags();

				// Display clickable labels for objects
				foreach(InteractiveProp p in interactiveProps)
				{
					if(p.gameObject.active)
					{
						// Each label is measured with the skin's Label style so it can be centred
						// horizontally on the prop's labelPosition.
						Vector2 textSize = skin.GetStyle("Label").CalcSize((GUI.Content)Local.STR[p.helpText]);
						float width = textSize.x;
						float height = textSize.y;
						Vector3 pos = p.labelPosition;

						Color backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.7f);
						Handles.color = backgroundColor;
						// A translucent black copy drawn one pixel above the white text gives the
						// label a shadow.
						Rect shadowRect = new Rect(pos.x - width / 2.0f, pos.y - 1, width, height);
						Handles.DrawText(shadowRect, Local.STR[p.helpText], TextAnchor.LowerCenter);

						Handles.color = Color.white;
						Rect myRect = new Rect(pos.x - width / 2.0f, pos.y, width, height);
						Handles.DrawText(myRect, Local.STR[p.helpText], TextAnchor.LowerCenter);
					}
				}

				// Gets the ray between camera and mouse position
				RaycastHit hit;
				// If the raycast hit an object in the denoted layers...
				if(Physics.Raycast(e.mouseRay, out hit, Mathf.Infinity, (1 << Utilities.buildingLayer)|(1 << Utilities.propLayer)))
				{
					// Check if the hit object has the 'Interactable' component
					InteractiveProp ip = hit.transform.GetComponent<InteractiveProp>();
					if (ip != null)
					{
						prop = ip;
					}
				}

				break;
			case GameMode.TALKING:
                if (Application.isEditor)
                {
                    ConversationManager.get.PrintDebugToScreen();
				}
				break;
			case GameMode.CUTSCENE:
				break;
			case GameMode.NOTEBOOK:
				break;
			case GameMode.ARTICLE:
				break;
			case GameMode.MINIMAP:
				break;
			case GameMode.BACKGROUND:
				break;
			case GameMode.EXTRO:
				break;
			case GameMode.GAMEOVER:
				break;
			case GameMode.MENU:
				break;
			default:
				Debug.LogWarning("Unknown game mode: " + MissionManager.gameMode);
				break;
		}

		// On a change of prop, the new prop gets its enter call before the old one gets its exit
		// call. oldProp is then updated, so the next repaint over the same prop sends over calls
		// instead.
		if (prop != oldProp)
		{
			if (prop != null)
			{
				prop.SimulatedOnMouseEnter();
			}
			if (oldProp != null)
			{
				oldProp.SimulatedOnMouseExit();
			}
			oldProp = prop;
		}
		else if (prop == oldProp)
		{
			if (oldProp != null)
			{
				oldProp.SimulatedOnMouseOver();
			}
		}
	}

	/// <summary>
	/// Click priority in PLAYING mode is NPC first, then interactive prop, then ground. Holding
	/// Shift chooses walking over running for the move.
	/// </summary>
	private void HandleMouseInput(Event e)
	{
		switch (MissionManager.gameMode)
		{
			case GameMode.PLAYING:
				if (!PersPlayer.get.Disabled)
				{
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
					{
						PersPlayer.get.SetState(PlayerState.WALK);
					}
					else
					{
						PersPlayer.get.SetState(PlayerState.RUN);
					}

					if(HitNPC(e))
					{
						// Safe to index here because HitNPC has just returned true, which means
						// PickNametag set activeNametag within the list.
						ConversationAgent agent = ((Nametag)nametags[activeNametag]).agent;

						// A target closer than 5 units is approached at walking pace, whatever the
						// Shift key said.
						if((agent.transform.position - PersPlayer.get.transform.position).magnitude < 5.0f)
						{
							PersPlayer.get.SetState(PlayerState.WALK);
						}

						PersPlayer.get.SetTarget(agent);
					}
					else if(HitInteractiveProps(e))
					{
						PersPlayer.get.SetState(PlayerState.IDLE);
					}
					else
					{
						RaycastHit result;
						// Only the ground layer is tested, so clicks on buildings or props that
						// are not InteractiveProps do not move the player.
						if (Physics.Raycast(e.mouseRay, out result, Mathf.Infinity, 1 << Utilities.groundLayer))
						{
							PersPlayer.get.SetTarget(result.point);
						}
						else
						{
							Debug.Log("Player clicked outside of ground");
						}
					}
				}
				break;
			case GameMode.TALKING:
				break;
			case GameMode.CUTSCENE:
				break;
			case GameMode.NOTEBOOK:
				break;
			case GameMode.ARTICLE:
				break;
			case GameMode.MINIMAP:
				break;
			case GameMode.BACKGROUND:
				break;
			case GameMode.EXTRO:
				break;
			case GameMode.GAMEOVER:
				break;
			default:
				Debug.LogWarning("Unknown game mode: " + MissionManager.gameMode);
				break;
		}
	}

	/// <summary>
	/// Rebuilds and re-picks the nametags for this event's own mouse ray, so the answer does not
	/// depend on the previous repaint's state.
	/// </summary>
	private bool HitNPC(Event e)
	{
		BuildNametags();
		PickNametag(e.mouseRay);
		if(activeNametag != -1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only the left button (0) activates props. The ray comes from Camera.main and the current
	/// mouse position, testing the building and prop layers.
	/// </summary>
	private bool HitInteractiveProps(Event e)
	{
		// Convert mouse position to a ray going out from the camera
		if (e.button == 0)
		{
			RaycastHit result;

			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out result, Mathf.Infinity, (1 << Utilities.buildingLayer)|(1 << Utilities.propLayer)))
			{
				InteractiveProp ip = result.transform.GetComponent<InteractiveProp>();
				if (ip != null)
				{
					ip.Activate();
					return true;
				}
			}
		}

		return false;
	}

	// Builds the empty GUI labels in the correct position for ray intersection testing
	private void BuildNametags()
	{
		// Clearing the list and resetting activeNametag together keeps any old index from pointing
		// into the new list.
		nametags.Clear();
		activeNametag = -1;

		ArrayList agents = NPCManager.get.GetConversationAgents();

		foreach(ConversationAgent agent in agents)
		{
			// Only agents that are both available and have active dialogue get a nametag; agents
			// without renderers are skipped because they have no bounds.
			if(agent.isAvailableForConversation && agent.dialogueActive)
			{
				Component[] renderers = agent.GetComponentsInChildren(typeof( Renderer ));
				if(renderers.Length == 0)
				{
					continue;
				}

				// The bounds start from the first renderer and grow to enclose every child
				// renderer, so the tag covers the whole character.
				Bounds agentBounds = ((Renderer)renderers[0]).bounds;
				foreach(Renderer renderer in renderers)
				{
					agentBounds.Encapsulate(renderer.bounds);
				}

				nametags.Add(new Nametag(agent, agentBounds));
			}
		}
	}

	/// <summary>
	/// Tests the ray against each tag's bounds grown by 0.2 in every direction, making thin
	/// characters easier to hit. Among the hits, the tag whose centre has the smallest camera depth
	/// wins, so a nearer NPC beats one behind it.
	/// </summary>
	public void PickNametag(Ray mouseRay)
	{
		Camera camera = Camera.current;
		float closest = 10000.0f;
		activeNametag = -1;

		int index = 0;
		for(int i = 0; i < 4; i++)
		{
			foreach(Nametag nametag in nametags)
			{
				Bounds expandedBounds = nametag.bounds;
				expandedBounds.Expand(0.2f);
				if(expandedBounds.IntersectRay(mouseRay))
				{
					float depth = camera.WorldToScreenPoint(nametag.bounds.center).z;
					if(depth < closest)
					{
						closest = depth;
						activeNametag = index;
					}
				}

				index++;
			}

			// go to next loop if none was found
			if(activeNametag != -1)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Inactive tags are drawn first and the active tag last in mouseOverColor, so the highlighted
	/// name lands on top. Each name sits in a 400 by 50 rectangle centred on the top of the agent's
	/// bounds, hence the -200 offset.
	/// </summary>
	private void DrawNametags()
	{
		Camera camera = Camera.current;

		clickableLabels.text.Select();
		int index = 0;
		foreach(Nametag nametag in nametags)
		{
			if(index != activeNametag)
			{
				Vector3 screenPosTop = camera.WorldToScreenPoint(nametag.bounds.center + new Vector3(0.0f, nametag.bounds.extents.y, 0.0f));

				Color backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.7f);
				Handles.color = backgroundColor;
				Rect offsetRect = new Rect(screenPosTop.x - 200, screenPosTop.y - 1, 400, 50);
				Handles.DrawText(offsetRect, nametag.agent.npcName, TextAnchor.LowerCenter);
				Handles.color = Color.white;
				Rect myRect = new Rect(screenPosTop.x - 200, screenPosTop.y, 400, 50);
				Handles.DrawText(myRect, nametag.agent.npcName, TextAnchor.LowerCenter);
			}

			index++;
		}

		// Display custom nametags
		if(activeNametag != -1)
		{
			Nametag nametag = (Nametag)nametags[activeNametag];
			Vector3 screenPosTop = camera.WorldToScreenPoint(nametag.bounds.center + new Vector3(0.0f, nametag.bounds.extents.y, 0.0f));

			Color backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.7f);
			Handles.color = backgroundColor;
			Rect offsetRect = new Rect(screenPosTop.x - 200, screenPosTop.y - 1, 400, 50);
			Handles.DrawText(offsetRect, nametag.agent.npcName, TextAnchor.LowerCenter);
			Handles.color = mouseOverColor;
			Rect myRect = new Rect(screenPosTop.x - 200, screenPosTop.y, 400, 50);
			Handles.DrawText(myRect, nametag.agent.npcName, TextAnchor.LowerCenter);
		}
	}

	/// <summary>
	/// Plays one of the mission's two extro texts, each with even odds, then the credits only after
	/// the last mission. It then clears the current mission info and returns to the main menu for a
	/// single mission, or to mission selection otherwise.
	/// </summary>
	public IEnumerator DoExtro()
	{
		SoundTrackManager.get.ChangeMode(SoundTrack.EXTRO, 2.0f);

		string extroText;

		if(UnityEngine.Random.value < 0.5f)
		{
			extroText = MissionLoader.get.currentMissionInfo.extro1;
		}
		else
		{
			extroText = MissionLoader.get.currentMissionInfo.extro2;
		}

		// Yielding on the coroutine started on TextScroller holds this sequence until the text has
		// finished playing or has been skipped.
		yield return TextScroller.get.StartCoroutine("PlayText", extroText);

		if(MissionLoader.get.IsLastMission())
		{
			SoundTrackManager.get.ChangeMode(SoundTrack.CREDITS, 2.0f);
			yield return TextScroller.get.StartCoroutine("PlayText", LocalizationManager.get.GetCredits());
		}

		MissionLoader.get.currentMissionInfo = null;
		if(MissionLoader.get.singleMission)
		{
			MissionLoader.get.LoadMenu(MenuPlace.mainMenu);
		}
		else
		{
			MissionLoader.get.LoadMenu(MenuPlace.chooseMission);
		}
	}

	private void OnMissionEvents(object sender, string signalName)
	{
		// Signal names are compared in lower case, so the event names match in any case.
		if (signalName.ToLower() == "e_article")
		{
			StartCoroutine("GoToArticle");
		}
		if(signalName.ToLower() == "e_gameover")
		{
			PersPlayer.get.Disabled = true;
			MissionManager.gameMode = GameMode.GAMEOVER;
		}
	}

	/// <summary>
	/// Disabling this component stops Update from reacting to keys during the fade; the coroutine
	/// itself keeps running. The 3 second wait outlasts the 2 second fade and sound stop. Every
	/// MonoBehaviour under each NPC is then switched off, and only after that are the component and
	/// ARTICLE mode turned back on.
	/// </summary>
	private IEnumerator GoToArticle()
	{
		PersPlayer.get.Disabled = true;
		enabled = false;
		PersCamera.get.FadeOut(2.0f, new Color(0.0f, 0.0f, 0.0f, 0.0f));
		SoundManager.get.StartCoroutine("StopAllSounds", 2.0f);

		yield return new WaitForSeconds(3.0f);

		// Disable all npc scripts
		foreach (NPC npc in NPCManager.get.GetNPCs())
		{
			Component[] scripts = npc.GetComponentsInChildren(typeof(MonoBehaviour));
			int scriptsLength = scripts.Length;

			int index = 0;
			while (index < scriptsLength)
			{
				MonoBehaviour behaviour = (MonoBehaviour)scripts[index];
				behaviour.enabled = false; index++;
			}
		}
		// Disable the npc manager
		NPCManager.get.enabled = false;

		enabled = true;

		MissionManager.gameMode = GameMode.ARTICLE;
	}

	/// <summary>
	/// Covers the parts of the screen outside a centred 16:9 area with black boxes. For example, at
	/// 1024x768 the inset is 1024 / 1.778 = 576, so border = 0.5 - 576 / 768 * 0.5 = 0.125, giving
	/// 96-pixel bars top and bottom.
	/// </summary>
	private void DrawLetterBox()
	{
		float width = Screen.width;
		float height = Screen.height;
		float actualAspect = width / height;

		if (aspect > actualAspect)
		{
			float inset = Screen.width / aspect;
			float border = 0.5f - inset / Screen.height * 0.5f;

			Rect bottomRegion = new Rect(0f, 0f, width, border * height);
			GUI.Box(bottomRegion, GUI.Content.none, "Black");
			Rect topRegion = new Rect(0f, (1f - border) * height, width, border * height);
			GUI.Box(topRegion, GUI.Content.none, "Black");
		}
		else if (aspect < actualAspect)
		{
			// On wider screens, 2560x1080 gives an inset of 1920 and a border of 0.125, so
			// 320-pixel bars go left and right. An exact 16:9 screen draws nothing.
			float inset = Screen.height * aspect;
			float border = 0.5f - inset / Screen.width * 0.5f;

			Rect leftRegion = new Rect(0f, 0f, border * width, height);
			GUI.Box(leftRegion, GUI.Content.none, "Black");
			Rect rightRegion = new Rect((1f - border) * width, 0f, border * width, height);
			GUI.Box(rightRegion, GUI.Content.none, "Black");
		}
	}
	
	private IEnumerator GameOver()
	{
		PersCamera.get.FadeOut(4.0f);

		yield return new WaitForSeconds(4.0f);

		MissionLoader.get.LoadMenu(MenuPlace.chooseMission);
	}
}
