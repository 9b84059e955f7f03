using UnityEngine;
using System.Collections;

/// <summary>
/// Screen overlay drawn through GUIBehaviour: settings window, menu buttons, alignment and level
/// bars, score, camera controls and the conversation trust bar.
/// </summary>
public class OverlayGUI : GUIBehaviour
{
	// the speed of the camera rotation
	private const float kRotateSpeed = 0.2f;
	
	// the max alignment
	private const float kMaxAlign = 10.0f;
	
	// the max trust rating
	private const float kMaxTrust = 10.0f;
	
	public int score;
	public int maxScore;
	public float zoom;
	public float rotation;
	public float trust;

	public Texture rotateLeft;
	public Texture rotateRight;

	public GUISkin skin;

	private static bool isCurrentQuality = false;
	private static float audioVolume = 0.5f;

	/// <summary>
	/// Unlit material that tints a texture by _Color and blends with alpha, ignoring depth so it
	/// always draws over the scene; DoTrust sets its color to flashColor before drawing the trust
	/// knob.
	/// </summary>
	protected static Material s_Colorize = new Material("Shader \"\" { Properties { _Color (\"\", COLOR) = (1,1,1,1)  _MainTex (\"Texture\", ANY) = \"\" {} }SubShader { Pass { ZWrite Off ZTest Always Fog { Mode Off } Blend SrcAlpha OneMinusSrcAlpha SetTexture [_MainTex] {constantColor [_Color] combine constant * texture} } } }");

	// Offsets from the left/bottom edge of the screen (in pixels)
	private Rect quoteR, alignmentR = new Rect(10, 10, 160, 100), scoreR = new Rect(-175, -50, 160, 30), zoomR = new Rect(190, 10, 200, 55), trustR = new Rect(-250, -120, 240, 55), menuR;

	public GUIStyle menuCaption;
	public GUIStyle flashMenu;
	public GUIStyle alignment1Bar;
	public GUIStyle alignment2Bar;
	public GUIStyle settingsBackground;
	public GUIStyle settingsLabel;
	public GUIStyle settingsToggle;
	public GUIStyle settingsSlider;
	public GUIStyle settingsThumb;
	

	
	/// <summary>
	/// Snap rectangle to a corner or edge of the screen
	/// </summary>
	/// <param name="rect">
	/// A <see cref="Rect"/>
	/// </param>
	/// <returns>
	/// A <see cref="Rect"/>
	/// </returns>
	static Rect SnapRect(Rect rect)
	{
		// A negative x is read as an offset from the right edge, so -120 on an 800 wide screen
		// becomes 680; xMax moves by the same amount so the width is kept.
		if (rect.xMin < 0.0f)
		{
			rect.xMin += Screen.width;
			rect.xMax += Screen.width;
		}
		// Likewise a negative y is measured from the bottom edge.
		if (rect.yMin < 0.0f)
		{
			rect.yMin += Screen.height;
			rect.yMax += Screen.height;
		}
		return rect;
	}
	
	//helper for getting innerPos
	Rect Inner(Rect r, GUIStyle s)
	{
		// Removing the padding shrinks the rect; moving it to 0,0 makes it local to the style's
		// content area.
		Rect inner = s.padding.Remove(r);
		inner.x = 0;
		inner.y = 0;
		return inner;
	}

	/// <summary>
	/// Execute GUI updates. If true is returned, then regular GUI updates are executed
	/// </summary>
	/// <param name="e">
	/// A <see cref="Event"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public override bool DoGUI(Event e)
	{
		//only draw the menu when not playing
		if(!Application.isPlaying)
		{
			// The skin is set before the menu is drawn so every control in it uses this skin.
			GUI.skin = skin;
			DoGameMenu();
			return true;
		}
		
		return true;
	}
	
	/// <summary>
	/// Do all menus
	/// Always active
	/// </summary>
	/// <returns>
	/// Whether or not to tick the mouselook in hints
	/// </returns>
	public bool DoPlaying()
	{
		// The menu buttons are drawn on every event, including layout; the bars below are skipped
		// during layout.
		DoMenu();
		
		if(Event.current.type == EventType.layout)
		{
			//do nothing if it was a layout event
			return false;
		}
		
		DoAlignment();
		DoScore();

		DoZoom();
		
		return false;
	}
	
	/// <summary>
	/// Draw the menu
	/// </summary>
	public void DoGameMenu()
	{
		if(Event.current.type == EventType.repaint)
		{
			DoGameMenu2();
		}
		else
		{
			DoGameMenu2();
		}
	}
	
	/// <summary>
	/// Draws the menu into a fixed screen-sized window
	/// </summary>
	void DoGameMenu2()
	{
		// The 500 by 400 window is centred horizontally, and vertically it sits 40 pixels below
		// centre.
		Rect pos = new Rect(Screen.width/2-250, Screen.height/2-160, 500, 400);
		GUILayout.BeginFixedWindow(pos, Local.GUI["GameSettings"], settingsBackground);
			GUILayout.Horizontal();
				GUILayout.Label (Local.GUI["AudioVolume"], settingsLabel);
				GUILayout.Space( 20 );
				// hack: store value in registry by hand since AudioListener.volume doesn't do it
				audioVolume = PlayerPrefs.GetFloat ("AudioVolume", 1.0f);
				if (GUILayout.HorizontalSlider (ref audioVolume, 0, 1, settingsSlider, settingsThumb, GUILayout.Width(140))) 
				{
					AudioListener.volume = audioVolume;
					PlayerPrefs.SetFloat ("AudioVolume", audioVolume);
				}
				
			GUILayout.End();
			
			GUILayout.Space (30);

			GUILayout.Horizontal ();
				GUILayout.Label (Local.GUI["GraphicsQuality"], settingsLabel);
				GUILayout.Space( 70 );
				GUILayout.Vertical(GUISkin.none, GUILayout.Width (140));
					// One toggle per quality level from 0 to 4; only the current level shows as
					// on, so the toggles act like radio buttons.
					for (int i = 0; i< 5; i++) 
					{
						isCurrentQuality = (i == (int)QualitySettings.currentLevel);
						if (GUILayout.ToggleButton(ref isCurrentQuality, Local.GUI["GraphicQuality"+i], settingsToggle))
						{
						QualitySettings.currentLevel = (QualityLevel)i;
						if(NPCManager.get != null)
						{
							// More quality means more random walkers: level 0 gives 5 and level 4
							// gives 25.
							NPCManager.get.maxRandomWalkers = 5 + 5 * i;
						}
						}
					}
				GUILayout.End();
			GUILayout.End();

			GUILayout.Space(60);
			GUILayout.Horizontal(GUISkin.none, GUILayout.Spacing(30));
				if(GUILayout.ActionButton(Local.GUI["ReturnToGame"]))
				{
					// Returning clears Disabled, which every menu button below sets.
					PersPlayer.get.Disabled = false;
					MissionManager.gameMode = GameMode.PLAYING;
				}
				if(GUILayout.ActionButton(Local.GUI["AbortToMenu"]))
				{
					// Level index 1 is loaded to leave the game.
					Application.LoadLevel(1);
				}
			GUILayout.End();
			GUILayout.Space(30);
			GUILayout.EndWindow();
	}
	
	/// <summary>
	/// Draw the menus
	/// </summary>
	public void DoConversation()
	{
		DoTrust();
		DoScore();

		//do conversation stuff
		ConversationGUI convGUI = (ConversationGUI)GetComponent(typeof(ConversationGUI));
		convGUI.DoGUI();
	}
	
	/// <summary>
	/// Do the buttons to activate menus
	/// </summary>
	void DoMenu()
	{
		// create fixed window width enough to cover these buttons
		Vector2 rPos = new Vector2(25, Screen.height - 20);
		GUILayout.BeginFixedWindow(rPos, GUI.Content.none, GUI.skin.window);
			GUILayout.Horizontal();
				
				// Activate the Menu
				if(GUILayout.ActionButton(Local.GUI["MENU"], menuCaption))
				{
					// Each menu button disables the player before it changes the game mode, so
					// player input stops while that screen is open.
					PersPlayer.get.Disabled = true;
					MissionManager.gameMode = GameMode.MENU;					
				}
				
				// flashNotebook is set to true when a mission goes active, 
				// forcing the player to take notes flash, and is set to false when the player clicks it
				// setting to false here sets the buttton back to normal color
				if(GUILayout.ActionButton(Local.GUI["NOTEBOOK"], !flashNotebook ? menuCaption : flashMenu) || Input.GetKeyDown("n"))
				{
					if( PersPlayer.get != null )
					{
						flashNotebook = false;
						PersPlayer.get.Disabled = true;
						MissionManager.gameMode = GameMode.NOTEBOOK;
					}
				}
				
				if(GUILayout.ActionButton(Local.GUI["MAP"], !flashMap ? menuCaption : flashMenu) || Input.GetKeyDown("m"))
				{
					if( PersPlayer.get != null && MiniMap.get != null )
					{
						flashMap = false;
						PersPlayer.get.Disabled = true;
						MissionManager.gameMode = GameMode.MINIMAP;
					}
				}
					
				if(GUILayout.ActionButton(Local.GUI["HELP"], menuCaption))
				{
					PersPlayer.get.Disabled = true;
					// The game is paused while help is open; CloseHelp switches back to PLAYING,
					// which sets timeScale back to 1.
					Time.timeScale = 0.0f;
					MissionManager.gameMode = GameMode.BACKGROUND;
					
					TextBox.Create(new Vector2(710, 574), "", LocalizationManager.get.helpText.text, Local.STR["CONTINUE"], CloseHelp);
				}
			
			GUILayout.End();
			GUILayout.EndWindow();

	}
	/// <summary>
	/// callBack called when closing help screen
	/// </summary>
	void CloseHelp()
	{
		PersPlayer.get.Disabled = false;
		MissionManager.gameMode = GameMode.PLAYING;
	}

	/// <summary>
	/// Draw the trust bar
	/// </summary>
	void DoTrust()
	{
		object value;

		//trust varies from -5 to 5 - add 5 to that and you get 0 to 10
		if(Application.isPlaying)
		{
			// The conversation's trust value runs from -5 to 5. Adding 5 gives 0 to 10, which
			// matches kMaxTrust. A missing variable counts as the middle value of 5.
			value = ConversationManager.get.parser.variables[Utilities.FormatVarName("trust")];
			if(value != null)
			{
				trust = (float)value + 5;
			}
			else
			{
				trust = 5;
			}
		}

		GUI.BeginWindow(SnapRect(trustR), "", "window");
			{
				string s;
				
				//init
				if(!Application.isPlaying)
				{
					s = "NPC name here";
				}
				else
				{
					s = ConversationManager.get.npc.npcName;
				}

				Rect r = new Rect(19,27,200,20);
				GUI.Label(r, new GUI.Content(s));

				GUI.material.color = Color.red;

				r = new Rect(15, 12, 192, 12);
				GUIStyle bar = (GUIStyle)"TrustBar";
				GUI.Box(r, GUI.Content.none, bar);
				GUIStyle knob = (GUIStyle)"TrustKnob";
				r = bar.layout.padding.Remove(r);
				// The knob is cut to the share of trust: a trust of 7 on a 180 pixel bar gives 126
				// pixels.
				r.width = Mathf.Round(r.width * trust/ kMaxTrust);
				
				// A lastTrust of -1 marks a new conversation or NPC, so the first value seen does
				// not start a flash.
				if(Application.isPlaying && lastTrust != -1 && lastTrust != trust)
				{
					BeginFlash();
				}

				lastTrust = trust;
				s_Colorize.color = flashColor;
				Handles.DrawGUITexture(r, knob.normal.background, 0, 5, 0, 0, s_Colorize);
			}
		GUI.EndWindow();
	}
	

	/// <summary>
	/// Restarts the flash of the trust bar
	/// </summary>
	void BeginFlash()
	{
		// The coroutine is stopped and restarted by name, so a new change starts the flash over
		// instead of running two at once.
		StopCoroutine("Flash");
		StartCoroutine("Flash");
	}
	
	/// <summary>
	/// Starts flashing the trust bar
	/// </summary>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	IEnumerator Flash()
	{
		// Two half-second phases, each one waiting a frame per step of the loop.
		for(float t =0; t< 0.5f; t+=Time.deltaTime)
		{
			yield return 0;
		}
		
		for(float t =0; t< 0.5f; t+= Time.deltaTime)
		{
			yield return 0;
		}
	}
	
	//draws a horizontal slider
	void DoSlider(Rect r, float amount, string style)
	{
		GUIStyle bar = (GUIStyle)style;
		GUI.Box(r, GUI.Content.none, bar);

		// The knob fills from the fraction point to the right end; amount is expected to lie in
		// 0..1.
		r.xMin += r.width * amount;
		GUI.Box(r, GUI.Content.none, (GUIStyle)"AlignKnob");
	}

	/// <summary>
	/// Draws the bars for palestianian and israeli alignment
	/// </summary>
	void DoAlignment()
	{
		float palAmount = 2.0f;
		float isrAmount = 3.0f;
		float playerLevel = 2.0f;
		
		if(Application.isPlaying)
		{
			// These global variables are unboxed straight to float, so each must hold a float
			// value.
			isrAmount = (float)ConversationManager.get.globalVariables["g_israeli_alignment"];
			palAmount = (float)ConversationManager.get.globalVariables["g_palestinian_alignment"];
			playerLevel = (float)ConversationManager.get.globalVariables["g_player_level"];
		}
		
		GUI.BeginWindow(SnapRect(alignmentR), GUI.Content.none, "window");

			
				
				
			string title = Local.STR["LEVEL"];
			// Flooring the level picks the localized name key, so 2.7 gives "LEVEL2".
			title += " " + Local.STR["LEVEL" + (int)Mathf.Floor(playerLevel)];
			
			Rect r = new Rect(15,alignmentR.height-25,alignmentR.width, 20);
			GUI.Label(r, new GUI.Content(title));
		
			r = new Rect(15, 55, alignmentR.width, 20);
			GUI.Label(r, Local.GUI["ALIGNMENT"]);
		
			r = new Rect(15,31,113,20);
			SeriousGUI.ProgressBar(r, isrAmount/kMaxAlign, alignment1Bar, SeriousGUI.get.alignmentThumb);
			
			r = new Rect(130,31, 10, 20);
			GUI.Box(r, GUI.Content.none, "AlignIsrFlag");
			
			r = new Rect(15,9,113,20);
			SeriousGUI.ProgressBar(r, palAmount/kMaxAlign, alignment2Bar, SeriousGUI.get.alignmentThumb);		
			
			r = new Rect(130,9, 10, 20);
			GUI.Box(r, GUI.Content.none, "AlignPalFlag");		
			
		GUI.EndWindow();
		
		// The click is used up here after the window is drawn.
		CheckWindowEvent (alignmentR);

	}
	
	/// <summary>
	/// Checks for a windowevent in the region of r
	/// </summary>
	/// <param name="r">
	/// A <see cref="Rect"/>
	/// </param>
	void CheckWindowEvent(Rect r)
	{
		//done to prevent mouse look from interferring with the work
		if(Event.current.type == EventType.mouseDown)
		{
			// Mouse-downs over the panel are used up so the click does not also go to mouse look.
			if( SnapRect( r ).Contains( Event.current.mousePosition ) )
			{
				Event.current.Use();
			}
		}
	}
	
	/// <summary>
	/// Draw the score string
	/// </summary>
	void DoScore()
	{
		GUI.BeginWindow(SnapRect(scoreR), GUI.Content.none, "window");
	

			
			if(MissionScoreKeeper.get != null)
			{
				score = MissionScoreKeeper.get.currentScore;
				maxScore = MissionScoreKeeper.get.totalScore;
			}
		
			Rect r = new Rect(15, 5, scoreR.width, scoreR.height);
			// Both numbers are padded to at least two digits, so 5 of 40 shows as "05/40".
			GUI.Label(r, Local.STR["SCORE"] + string.Format( " {0:00}/{1:00}", score, maxScore ));
		
		GUI.EndWindow();
		
		CheckWindowEvent (scoreR);
	}
	

	/// <summary>
	/// Draw the zoom/rotate caption and slider
	/// </summary>
	void DoZoom()
	{
		GUI.BeginWindow(SnapRect(zoomR), "");
		
		//draw the zoom caption
			
		Rect r = new Rect(15,28,80, 20);
		GUI.Label(r, Local.GUI["ROTATION"]);
		if(PersCamera.get!=null)
		{
		//draw rotation arrow - hack to pop in buttons
			r = new Rect(9, 7, 32,16);
			
			if ( GUI.HoldButton( r, new GUI.Content( rotateLeft ), GUISkin.none ) )
			{
				// The rotation step scales with frame time, so holding the button turns at 0.2
				// radians per second.
				PersCamera.get.angle -= kRotateSpeed*Time.deltaTime;
			}
			
			//and right
			r = new Rect(41, 7, 32,16);
			if ( GUI.HoldButton( r, new GUI.Content( rotateRight ), GUISkin.none ) )
			{
				PersCamera.get.angle += kRotateSpeed*Time.deltaTime;
			}
		
		
			//limit rotation to between 0 and TAU
			PersCamera.get.angle = Mathf.Repeat(PersCamera.get.angle, Mathf.PI*2);
		
			
			//draw the zoom slider
			zoom = PersCamera.get.targetZoom;
			r = new Rect(95, 7, 80, 19);
			if ( GUI.HorizontalScrollbar(r, ref zoom, 0.0f, 
				PersCamera.get.minZoom, PersCamera.get.maxZoom, 
				"Zoom") )
			{
				PersCamera.get.ZoomTo(zoom);
			}
		}
		else
		{
			//pretend optimal zoom is set for CutSceneManager
			float myVal = 0.5f;
			r = new Rect(105, 7, 80, 19);
			// With no camera the slider only shows the middle value; changes to myVal are dropped.
			GUI.HorizontalScrollbar(r, ref myVal, 0.0f, 
				0.0f, 1.0f, "Zoom");
		}
		//draw it caption
		r = new Rect(109, 28, 80, 20);
		GUI.Label(r, Local.GUI["ZOOM"]);
		
		GUI.EndWindow();
		CheckWindowEvent (zoomR);
	}
	



	// parameterized oscillation of flashing text
	float val = 0;
	float delta = 1.0f;
	//the color to show for flashing
	public static Color flashingColor;

	public Color flash1Color, flash2Color;	
	Color flashColor;

	float lastTrust;
	
	void Update()
	{
		val += delta * Time.deltaTime;
		// val swings back and forth between 0 and 1; once it leaves that range the direction flips
		// and val is clamped back to the edge.
		if (val > 1f || val < 0f)
		{
			delta = -delta;
			val = Mathf.Clamp01( val );
		}
		
		flashingColor = Color.Lerp( flash1Color, flash2Color, val );
		flashMenu.normal.textColor = flashingColor;
	}


	public static bool flashQuote = false;
	public static bool flashNotebook = false;
	public static bool flashMap = false;
	
	/// <summary>
	/// Signal the specified sender and signalName.
	/// </summary>
	/// <param name="sender">
	/// A <see cref="object"/>
	/// </param>
	/// <param name="signalName">
	/// A <see cref="System.String"/>
	/// </param>
	void Signal(object sender, string signalName)
	{
		// Signal names are compared in lower case; unknown names are ignored.
		switch( signalName.ToLower() )
		{
			case "flashquote":
				flashQuote = true;
				break;
			
			case "flashnotebook":
				flashNotebook = true;
				break;
			
			case "flashmap":
				flashMap = true;
				break;
		}
	}
	
	NPC lastNpc;
	
	public void OnConversationEvent( object sender, ConversationEventArgs arg )
	{
		ConversationManager man = sender as ConversationManager;
		
		switch( arg.type )
		{
		case ConversationEventArgs.Type.talking:
		case ConversationEventArgs.Type.playing:
		case ConversationEventArgs.Type.cutscene:
			lastNpc = man.npc;
			// A new conversation resets lastTrust so the next trust bar draw does not flash.
			lastTrust = -1;
			break;
		
		case ConversationEventArgs.Type.advanceTalk:
			// A change of NPC in the middle of a conversation counts as a new start.
			if( man.npc != lastNpc )
			{
				lastTrust = -1;
			}
			lastNpc = man.npc;
			break;
		}
	}
	
	void Start()
	{
		MissionManager.get.MissionEvent += new MissionEventHandler( Signal );
		ConversationManager.get.ConversationEvent += new ConversationEventHandler( OnConversationEvent );
	}
	
	void OnDisable()
	{
		// Only the mission handler is removed here; the conversation handler added in Start stays
		// attached.
		MissionManager.get.MissionEvent -= new MissionEventHandler( Signal );
	}
}
