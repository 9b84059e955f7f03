using UnityEngine;

/// <summary>
/// Provides access to main GUI resources and half implemented methods for widgets
/// </summary>
public class SeriousGUI : GUIBehaviour {
	
	private static SeriousGUI s_SeriousGUI; 
	/// <summary>
	/// Loaded lazily from Resources and kept across level loads outside the editor; returns null
	/// when the asset is missing.
	/// </summary>
	public static SeriousGUI get
	{
		get{
			if (s_SeriousGUI == null){
				s_SeriousGUI = (SeriousGUI)Resources.Load( "Settings/SeriousGUI", typeof( SeriousGUI ) );
				if( s_SeriousGUI == null ){
					Debug.LogError("Unable to load Resources/Settings/SeriousGUI prefab");
					return null;
				}
				
				// This is a global singleton so don't destroy it between levels
				if( !Application.isEditor ){
					DontDestroyOnLoad( s_SeriousGUI );
				}
			}
			return s_SeriousGUI;
		}
	}
	
	public Texture alignment1Icon;
	public GUIStyle alignment1Bar;
	
	public Texture alignment2Icon;
	public GUIStyle alignment2Bar;
	
	public GUIStyle alignmentThumb;
	
	
	public GUIStyle levelBar;
	public GUIStyle levelThumb;
	public GUIStyle levelText;
	
	public GUIStyle boxText;
	
	
	
	public float debAlign1 = 0;
	public float debAlign2 = 0;
	public float debPlayerLevel = 1.2f;
	
	
	public static void BeginCenterView()
	{
		// A fixed 1024x768 area centred on the current camera; every PushClip here needs a
		// matching EndCenterView.
		Rect centerRect = new Rect( Camera.current.pixelWidth*0.5f - 512, Camera.current.pixelHeight*0.5f - 384, 1024, 768 );
		GUI.PushClip( centerRect );
	}
	public static void EndCenterView()
	{
		GUI.PopClip();
	}
	
	public static void DrawPlayerLevel( Rect r, float playerLevel )
	{
		// Drawing only happens on Repaint so layout and input passes stay cheap.
		if( Event.current.type != EventType.Repaint )
		{
			return;
		}
		
		// Clamped to 0..4 so the labels read LEVEL0..LEVEL6; a level of 2.5 gives currentLevel 1
		// and labels LEVEL1..LEVEL3.
		int currentLevel = (int)Mathf.Floor(playerLevel-1);
		if( currentLevel < 0 ){ currentLevel = 0; }
		if( currentLevel > 4 ){ currentLevel = 4; }
		
		SeriousGUI sGUI = SeriousGUI.get;
		// The bar spans three levels, so a level of 2.5 with currentLevel 1 fills (2.5-1)/3 = 0.5
		// of the width.
		ProgressBar2( r, (playerLevel-currentLevel)*0.33333334f, sGUI.levelBar, sGUI.levelThumb);
	
		// Three equal columns, one per level label, placed 10 pixels above the bar.
		float labelWidth = r.width / 3;
	
		Rect labelRect1 = new Rect(r.xMin, r.yMin-10, labelWidth, 10);
		GUI.Label( labelRect1, Local.GUI["LEVEL"+(currentLevel)], sGUI.levelText );
	
		Rect labelRect2 = new Rect(r.xMin + labelWidth, r.yMin-10, labelWidth, 10);
		GUI.Label( labelRect2, Local.GUI["LEVEL"+(currentLevel+1)], sGUI.levelText );
		
		Rect labelRect3 = new Rect(r.xMin + labelWidth*2, r.yMin-10, labelWidth, 10);
		GUI.Label( labelRect3, Local.GUI["LEVEL"+(currentLevel+2)], sGUI.levelText );
	}
	
	public static void DrawPlayerInfo( Vector2 pos, float playerLevel, float alignment1, float alignment2 )
	{
		
		//The player level box is fixed width, as it is partially translucent the width of the box has to match
		//the size of the full panel(ppt/sprites/Online_JRNT_Head).
		
		Rect r = new Rect( pos.x,pos.y,213,65);
		DrawAlignment( r, alignment1, alignment2 );
		
		// The level box sits 83 pixels below the alignment box, and its bar 10 pixels further
		// down.
		Rect r2 = new Rect( pos.x,pos.y+83,213,45);
		GUI.Label( r2, Local.GUI["JournalistLevel"], SeriousGUI.get.boxText );
		
		Rect r3 = new Rect( pos.x+2,pos.y+93,211,16);
		DrawPlayerLevel( r3, playerLevel );
		
	}
	
	public static void DrawAlignment( Rect r, float align1Value, float align2Value  )
	{
	
    	DrawAlignment(r, align1Value, align2Value, Local.GUI["Alignment"] );
	}
	
	public static void DrawAlignment( Rect r, float align1Value, float align2Value, GUI.Content title  )
	{
	
    	// The default scale is 10, so an alignment of 5 shows a half-full bar.
    	DrawAlignment(r, align1Value, align2Value, 10, title );
	}
	
	public static void DrawAlignment( Rect r, float align1Value, float align2Value, float maxValue, GUI.Content title  )
	{
		
		SeriousGUI sGUI= SeriousGUI.get;
	
    	GUI.Label(r, title, sGUI.boxText );
	
    	Rect alignment1 = new Rect(r.xMin+32, r.yMin+31, r.width-32 , 16 );
    	// Alignment 1 is the lower bar, 31 pixels down, with its icon in the 32 pixel left margin.
    	ProgressBar(alignment1, align1Value/maxValue, sGUI.alignment1Bar, sGUI.alignmentThumb);
	
    	Vector2 alignment1Point = new Vector2(r.xMin+4,r.yMin+31);
    	GUI.DrawIcon(alignment1Point, sGUI.alignment1Icon);
	
    	Rect alignment2 = new Rect(r.xMin+32, r.yMin+6, r.width-32 , 16 );
    	ProgressBar(alignment2, align2Value/maxValue, sGUI.alignment2Bar, sGUI.alignmentThumb);
	
    	Vector2 alignment2Point = new Vector2(r.xMin+4,r.yMin+6);
    	GUI.DrawIcon(alignment2Point, sGUI.alignment2Icon);
	}
	
	/// <summary>
	/// Progresses bar with background and thumb. (if the bar is not wide enough to cover the entire background it won't look right)
	/// </summary>
	public static void ProgressBar( Rect r, float value, GUIStyle background, GUIStyle thumb)
	{
		if( Event.current.type != EventType.Repaint )
		{
			return;
		}
		
		// Draw bg image
		GUI.Box(r, GUI.Content.none, background);
		
		// Apply padding
		r = background.layout.padding.Remove(r);
		
		//Convert to f1.0 system
		r.xMin = Mathf.Lerp(r.xMin,r.xMax,value);
		//Fix extra rounding added by converting to ints. This is very hacky
		r.xMax+=1;
		
		// Thumb progress
		GUI.Box(r, GUI.Content.none, thumb);
	}
	
	/// <summary>
	/// Progresses bar with background and thumb - doesn't look at the padding and fits the full size of bounds. 
	/// </summary>
	public static void ProgressBar2( Rect r, float value, GUIStyle background, GUIStyle thumb)
	{
		if( Event.current.type != EventType.Repaint )
		{
			return;
		}
		
		// Draw bg image
		GUI.Box(r, GUI.Content.none, background);
		
		// Apply padding
		r = background.layout.padding.Remove(r);
		
		//Convert to f1.0 system
		r.width*=value;
		
		// Thumb progress
		GUI.Box(r, GUI.Content.none, thumb);
	}

	
	public override bool DoGUI( Event e )
	{
		// Drawing this object makes it the singleton, replacing any instance loaded by get.
		s_SeriousGUI = this;
		
		
		Rect r = new Rect( 10, 20,180,30 );
		DrawPlayerLevel( r, debPlayerLevel ); 
		
		Rect r2 = new Rect( 10, 60,180,60 );
		DrawAlignment( r2, debAlign1, debAlign2 );
		
		Vector2 pos = new Vector2( 10, 140 );
		DrawPlayerInfo( pos, debPlayerLevel, debAlign1, debAlign2 );
		
		return true;
	}
}
