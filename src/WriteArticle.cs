/*
 * Draws the article-editing screen on every GUI pass. The screen has a newspaper preview and a
 * right-hand panel. The panel holds a submit button, the article's alignment and news-value bars,
 * the player's stats adjusted by the article's scores, and a main area whose content depends on
 * `place`. The sub-screens (menu, headlines, quote list, single quote, photos) change `place` when
 * their buttons are pressed, so the chosen screen stays across frames. Choices are written into
 * the QuoteManager's article. The static labels are built once, from localized strings, the first
 * time the screen is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class WriteArticle : GUIBehaviour {
	public Texture background;
	public GUIStyle submitArticle;

	public GUIStyle paperBox;
	public PaperLayout paper1, paper2, paper3;
	public Texture thumb;
	
	Rect[,] newsRects = new Rect[,] { // For Article 1
		{new Rect( 33,195,135,345),new Rect(176,195,269,156),
		new Rect(176, 49,269,137), new Rect( 33,545,412,74),
		new Rect(176,355,269,185), new Rect( 33, 49,128,137),
		new Rect( 33,193,412,  2), new Rect(168,200,  2,340) },
		
							  };
	
	public GUIStyle boxBack;
	public GUIStyle boxText;
	public GUIStyle isrAlign;
	public GUIStyle palAlign;
	public GUIStyle isrPalAlign;
	public GUIStyle scoringBar;
	public GUIStyle scoringLabels;
	
	public Texture isrFlag, palFlag;
	public GUIStyle mainButton, mainTitle, mainSubtitle, mainBody;
	public GUIStyle backButton;

	public GUIStyle photosBack, photoButton;
	
	public GUIStyle mainHeadlineButton;
	public GUIStyle mainHeadlineText;
	public GUIStyle mainQuoteText;
	public GUIStyle qSingleBox, qSingleBox2, qSubmitButton, qSingleHeading, qBodyText;
	
	/// <summary>
	/// Selects which sub-screen the main panel draws; a new instance starts on mainMenu, the first
	/// member.
	/// </summary>
	enum Place {mainMenu, quotes1, quotes2, photos, headlines}
	Place place;
	/// <summary>
	/// Stays -1 until a quote is picked in DoQuotes1; DoQuotes2 indexes qm.quotes with it, so place
	/// should only become quotes2 after this is set.
	/// </summary>
	int currentQuote = -1;
	QuoteManager qm;
	
	/// <summary>
	/// Draws the whole screen through DoArticle and always reports the event as handled.
	/// </summary>
	public override bool DoGUI(Event e) {
		DoArticle();
		return true;
	}
	
	/// <summary>
	/// Serializable so each of the three paper layouts can be filled in from the Unity inspector.
	/// </summary>
	[System.Serializable]
	public class PaperLayout {
		public GUIStyle headline;
		public GUIStyle text1, text2, text3, lines;
		public Texture topImage, bottomImage;
	}
	
	public void DoArticle() {
		// The labels are static and shared by every instance, so Init runs once, when the first
		// label is still null, before any label is used below.
		if (s_submitArticle == null) Init();
		// Looked up again each frame; needs a QuoteManager on the same GameObject, or the calls on
		// qm below fail.
		qm = GetComponent(typeof(QuoteManager)) as QuoteManager;
		GUI.DrawAspectTexture(background, 1.3333334f, true);
		// Centres a fixed 1024x768 canvas; on a 1280x800 screen its corner is at (128,16), and
		// every later rect is relative to it through the clip.
		Rect r = new Rect((Screen.width-1024)*0.5f,(Screen.height-768)*0.5f,1024,768);
		GUI.PushClip(r);
		
		// Draw paper
		qm.article.Draw(new Vector2(17,37), qm.GetSelectedPaper());
		
		// Right-hand Panel
		Rect r2 = new Rect(525,25,486,717);
		// Nested clip, so rects inside the panel are measured from (525,25) of the canvas.
		GUI.PushClip(r2);
		
		// Submit Article button
		Rect r3 = new Rect(0,0,486,36);
		if( GUI.ActionButton( r3, s_submitArticle, submitArticle) ) {
			qm.SubmitArticle();	
		}
		
		// Statistics box
		Rect r4 = new Rect(0,46,239,194);
		GUI.BeginWindow(r4, s_ArticleStats, boxBack);
		Rect r12 = new Rect(14,12,213,65);
		DoAlignment(r12, s_ArticleAlignment, qm.GetAlignmentBonusFromQuotes(Alignment.ISRAELI),
			qm.GetAlignmentBonusFromQuotes(Alignment.PALESTINIAN));
		Rect r13 = new Rect(14,95,213,45);
		GUI.Label(r13, s_ArticleNewsValue, boxText);
		Rect r14 = new Rect(16,105,211,16);
		// Divides the news value by 9 to get the thumb's fraction; a value of 4.5 gives 0.5, which
		// puts the thumb halfway along.
		DrawThumbSlider(r14, qm.GetNewsValueFromQuotes() / 9, scoringBar);
		GUI.EndWindow();
	
		// Player info
		Rect r5 = new Rect(247,46,239,194);
		GUI.BeginWindow(r5, s_PlayerStats, boxBack);
		
		// Fallback values used outside play mode, where the conversation globals are not read.
		float level=0.5f, israeliAlignment=1.0f, palestinianAlignment=1.0f;
		if( Application.isPlaying ) {
			level = (float)ConversationManager.get.globalVariables[ "g_player_level" ];
			israeliAlignment = (float)ConversationManager.get.globalVariables[ "g_israeli_alignment" ];
			palestinianAlignment = (float)ConversationManager.get.globalVariables[ "g_palestinian_alignment" ];
			// The locals are passed by ref, so the panel shows the player's stats with this
			// article's effect applied.
			qm.ApplyArticleScores( ref level, ref israeliAlignment, ref palestinianAlignment );
		}
		
		Vector2 pos = new Vector2(14,12);
		SeriousGUI.DrawPlayerInfo(pos, level, israeliAlignment, palestinianAlignment);
		
		GUI.EndWindow();
		
		// Main panel
		Rect r6 = new Rect(0,254,486,463);
		GUI.BeginWindow(r6, "", boxBack);
		switch(place) {
		case Place.mainMenu: DoMainMenu(); break;
		case Place.quotes1: DoQuotes1(); break;
		case Place.quotes2: DoQuotes2(); break;
		case Place.headlines: DoHeadlines(); break;
		case Place.photos: DoPhotos(); break;
		}
		GUI.EndWindow();
		
		// Two pops match the two PushClip calls above: first the panel, then the canvas.
		GUI.PopClip();
		GUI.PopClip();
	}
	
	/// <summary>
	/// Draws the label, then one bar and flag icon per side; the two rows sit 25 units apart inside
	/// the label's rect.
	/// </summary>
	void DoAlignment(Rect r, GUI.Content contents, float isrAlignValue, float palAlignValue) {
		GUI.Label(r, contents, boxText);
		Rect r2 = new Rect(r.xMin+32,r.yMin+31,181,16);
		// Each side's bonus is divided by 6, so a bonus of 3 puts the thumb at the midpoint.
		DrawThumbSlider(r2, isrAlignValue / 6, isrAlign);
		Vector2 pos = new Vector2(r.xMin + 4, r.yMin + 31);
		GUI.DrawIcon(pos, isrFlag);
		
		r2 = new Rect(r.xMin+32,r.yMin+6,181,16);
		DrawThumbSlider(r2, palAlignValue / 6, palAlign);
		pos = new Vector2(r.xMin + 4, r.yMin + 6);
		GUI.DrawIcon(pos, palFlag);
	}
	
	/// <summary>
	/// The three buttons share one x position and are spaced 78 units apart, at y 309, 231 and 153.
	/// </summary>
	void DoMainMenu() {
		Rect r = new Rect(15,0,400,450);
		GUI.Label(r, s_SubmitYourArticle, mainTitle);
		
		Rect r2 = new Rect(25,309,438,66);
		if(GUI.ActionButton(r2, s_HEADLINES, mainButton)) {
			place = Place.headlines;
		}
		
		r2 = new Rect(25,309-78,438,66);
		if(GUI.ActionButton(r2, s_PHOTOS, mainButton)) {
			place = Place.photos;
		}

		r2 = new Rect(25,309-156,438,66);
		if(GUI.ActionButton(r2, s_QUOTES, mainButton)) {
			place = Place.quotes1;
		}

		Rect r3 = new Rect(45,120,400,20);
		GUI.Label(r3, (GUI.Content)Local.STR["QuickGuide"], mainSubtitle);
		
		// Shows the hovered control's tooltip, or the general article hint when nothing is
		// hovered.
		string tooltip = (GUI.tooltip == "") ? Local.STR["ArticleTooltip"] : GUI.tooltip;
		Rect r4 = new Rect(45,20,400,100);
		GUI.Label(r4, tooltip, mainBody);
	}
	
	/// <summary>
	/// Offers three fixed headline slots; picking one stores its index in the article and returns
	/// to the menu.
	/// </summary>
	void DoHeadlines() {
		Rect r = new Rect(15, 430, 400, 20);
		GUI.Label(r, s_SelectHeadline, mainTitle);
		for( int i=0; i<3; i++) {
			Rect r2 = new Rect(25,309-i*78,438,66);
			if(ComboButton(r2, Local.STR["HEADLINE"+(i+1)], qm.GetHeadline(i), mainHeadlineButton, mainHeadlineText)) {
				qm.article.selectedHeadline = i;
				place = Place.mainMenu;
			}
		}
		if(BackButton()) {
			place = Place.mainMenu;
		}
	}
	
	/// <summary>
	/// Lists every quote, 78 units apart from y 350; clicking one records its index and opens the
	/// detail view.
	/// </summary>
	void DoQuotes1() {
		Rect r = new Rect(15, 430, 400, 20);
		GUI.Label(r, (GUI.Content)Local.STR["Quotes"], mainTitle);
		for( int i=0; i<qm.quotes.Count; i++) {
			Rect r2 = new Rect(25,350-i*78,438,64);
			if(ComboButton(r2, Local.STR["QUOTE"+(i+1)], GetQuoteText(i), mainHeadlineButton, mainQuoteText)) {
				currentQuote = i;
				place = Place.quotes2;
			}
		}
		if(BackButton()) {
			place = Place.mainMenu;
		}
	}
	
	void DoQuotes2() {
		// Relies on currentQuote being a valid index set by DoQuotes1.
		Quote q = (Quote)qm.quotes[currentQuote];
		
		Rect r = new Rect(15, 430, 400, 20);
		GUI.Label(r, (GUI.Content)Local.STR["Quotes"], mainTitle);
		
		r = new Rect(25,86,436,334);
		GUI.Box(r, "", qSingleBox);
		
		Rect r2=new Rect(48,377,395,20);
		GUI.Label(r2, Local.STR["QUOTE"+(currentQuote+1)], qSingleHeading);
		
		r2=new Rect(48,220,395,159);
		GUI.Label(r2, q.quote, qBodyText);

		r = new Rect(48,177,395,58);
		GUI.BeginWindow(r, "", qSingleBox2);
		r2=new Rect(11,16,116,23);
		// The three buttons choose slot 0, 1 or 2 for the quote in the article and then go back to
		// the list.
		if(GUI.ActionButton(r2, s_HeadText, qSubmitButton)) {
			qm.SelectQuote(currentQuote, 0);
			place = Place.quotes1;
		}
		r2=new Rect(139,16,116,23);
		if(GUI.ActionButton(r2, s_Body, qSubmitButton)) {
			qm.SelectQuote(currentQuote, 1);
			place = Place.quotes1;
		}
		r2=new Rect(267,16,116,23);
		if(GUI.ActionButton(r2, s_SubText, qSubmitButton)) {
			qm.SelectQuote(currentQuote, 2);
			place = Place.quotes1;
		}
		GUI.EndWindow();

		r = new Rect(48,98,395,75);
		GUI.BeginWindow(r, "", qSingleBox2);
		r2=new Rect(209,52,170,20);
		GUI.Label(r2, s_QuoteAlignment, boxText);
		r2=new Rect(209,5,170,105);
		// The last two arguments are a scale of 3 and empty label content.
		SeriousGUI.DrawAlignment(r2, q.israeliAlignment, q.palestinianAlignment, 3, GUI.Content.none);
		
		r2 = new Rect(9,52,170,20);
		GUI.Label(r2, s_QuoteNewsValue, boxText);
		r2 = new Rect(9,31,170,16);
		// The three scale labels are empty, so only the bar and thumb show.
		ScoreSlider(r2, GUI.Content.none, GUI.Content.none, GUI.Content.none, q.newsValue);
		GUI.EndWindow();
		
		string tooltip = (GUI.tooltip == "") ? Local.STR["ArticleTooltip"] : GUI.tooltip;
		r2 = new Rect(45,20,400,60);
		GUI.Label(r2, tooltip, mainBody);
			
		if(BackButton()) {
			place = Place.quotes1;
		}
	}
	
	void DoPhotos() {
		if(BackButton()) {
			place = Place.mainMenu;
		}
		
		Rect r = new Rect(15, 430, 400, 20);
		GUI.Label(r, s_Photos, mainTitle);
		
		r = new Rect(25,41,436,374);
		GUI.Box(r, Local.STR["SubmitPictureToArticle"], photosBack);
		// The photos depend on the current mission index.
		Texture[] photos = PhotoList.GetPhotos(MissionManager.missionIdx);

		// Clears a selection past the end of the list; with 3 photos and selectedPhoto 4 it
		// becomes -1, which keeps the photos[] lookup below in range.
		if(qm.article.selectedPhoto >= photos.Length)
			qm.article.selectedPhoto = -1;
		// Thumbnails go from y 328 in steps of 54, so the fourth sits at y 166.
		float y = 328;
		int index = 0;
		foreach(Texture photo in photos) {
			// The shared flag is reset from the article for each thumbnail before it is passed by
			// ref to the toggle.
			isSelected = qm.article.selectedPhoto == index;
			Rect r2 = new Rect(50,y,65,47);
			if(GUI.ToggleButton(r2, ref isSelected, new GUI.Content(photo), photoButton)) {
				qm.article.selectedPhoto = index;
			}
			index++;
			y -= 54;
		}
		// -1 means no photo is chosen, so no large preview is drawn.
		if(qm.article.selectedPhoto != -1) { // Show the photo
			Rect r2 = new Rect(129,138,312,237);
			GUI.DrawTexture(r2, photos[qm.article.selectedPhoto]);
		}

	}
	
	/// <summary>
	/// Draws the body text inside the button's rect less its padding, and returns whether the
	/// button was clicked.
	/// </summary>
	bool ComboButton( Rect rect, string headline, string bodytext, GUIStyle button, GUIStyle text ) {
		bool clicked = GUI.ActionButton( rect, headline, button );
		GUI.Label( button.layout.padding.Remove(rect), bodytext, text);
		return clicked;
	}
	
	/// <summary>
	/// Places the thumb at round((width - thumb width) * value); with width 181, a thumb 21 wide
	/// and value 0.5, it sits 80 units in. The value is not clamped.
	/// </summary>
	void DrawThumbSlider( Rect r, float value, GUIStyle background ) {
		GUI.Box( r, "", background );
		Rect r2 = new Rect( r.xMin+Mathf.Round((r.width-thumb.width)*value), r.yMin,
			thumb.width, r.height );
		GUI.DrawTexture( r2, thumb );
	}
	
	/// <summary>
	/// Maps an alignment in -1..1 to a 0..1 fraction: -1 gives 0, 0 gives 0.5 and 1 gives 1. It
	/// keeps 30 units on each side for the flags.
	/// </summary>
	void TwoWayAlignment(Rect r, float align) {
		Rect r2 = new Rect(r.xMin+30, r.yMin, r.width-60, r.height);
		DrawThumbSlider( r2, align * 0.5f + 0.5f, isrPalAlign );
		Vector2 pos = new Vector2(r.xMin, r.yMin);
		GUI.DrawIcon(pos, isrFlag);
		pos = new Vector2(r.xMax-palFlag.width, r.yMin);
		GUI.DrawIcon(pos, palFlag);
	}
	
	/// <summary>
	/// Scales the value by one third, so 2 gives about 0.67, and puts a label 10 units high over
	/// each third of the bar.
	/// </summary>
	void ScoreSlider(Rect r, GUI.Content text1, GUI.Content text2, GUI.Content text3, float value) {
		DrawThumbSlider(r, value * (1f / 3f), scoringBar);
		float w = r.width / 3;
		Rect r2 = new Rect(r.xMin+0, r.yMin-10, w, 10);
		GUI.Label(r2, text1, scoringLabels);
		r2 = new Rect(r.xMin+w, r.yMin-10, w, 10);
		GUI.Label(r2, text2, scoringLabels);
		r2 = new Rect(r.xMin+w*2, r.yMin-10, w, 10);
		GUI.Label(r2, text3, scoringLabels);
	}
	
	/// <summary>
	/// Uses the same spot in every sub-screen; returns true on the frame it is clicked.
	/// </summary>
	bool BackButton() {
		Rect r = new Rect(390,9,71,22);
		return GUI.ActionButton(r, (GUI.Content)Local.STR["Back"], backButton);
	}
	
	string GetQuoteText(int quoteNo) {
		// Returns null's member access if the entry is not a Quote, so every qm.quotes entry must
		// be a Quote.
		return (qm.quotes[quoteNo] as Quote).quote;
	}
	
	/// <summary>
	/// Shared by all instances; these stay null until Init fills them.
	/// </summary>
	static GUI.Content s_submitArticle;
	static GUI.Content s_ArticleStats;
	static GUI.Content s_ArticleAlignment;
	static GUI.Content s_PlayerAlignment;
	static GUI.Content s_ArticleNewsValue;
	static GUI.Content s_SubmitYourArticle;
	static GUI.Content s_JournalistLevel;
	static GUI.Content s_HEADLINES;
	static GUI.Content s_PHOTOS;
	static GUI.Content s_QUOTES;
	static GUI.Content s_PlayerStats;
	static GUI.Content s_SelectHeadline;
	static GUI.Content s_Photos;
	static GUI.Content s_QuoteAlignment;
	static GUI.Content s_QuoteNewsValue;
	static GUI.Content s_HeadText;
	static GUI.Content s_Body;
	static GUI.Content s_SubText;
	
	/// <summary>
	/// Uses the name plus "Tooltip" as the tooltip key; "PHOTOS" looks up "PHOTOSTooltip".
	/// </summary>
	static GUI.Content MakeGUIContent( string name ) {
		return MakeGUIContent( name, name+"Tooltip" );
	}
	
	static GUI.Content MakeGUIContent( string name, string tooltip ) {
		return new GUI.Content( Local.STR[name], Local.STR[tooltip] );
	}
	
	/// <summary>
	/// Builds every label from the current Local.STR entries; calling it again replaces all of
	/// them.
	/// </summary>
	public static void Init() {
		s_submitArticle = MakeGUIContent("SubmitArticle");
		s_ArticleStats = MakeGUIContent("ArticleStats");
		s_ArticleAlignment = MakeGUIContent("Alignment", "ArticleAlignmentTooltip");
		s_PlayerAlignment = MakeGUIContent("Alignment", "PlayerAlignmentTooltip");
		s_ArticleNewsValue = MakeGUIContent("NewsValue", "ArticleNewsValueTooltip");
		s_SubmitYourArticle = MakeGUIContent("SubmitYourArticle", "ArticleTooltip");
		s_JournalistLevel = MakeGUIContent("JournalistLevel");
		s_HEADLINES = MakeGUIContent("HEADLINE");
		s_PHOTOS = MakeGUIContent("PHOTOS");
		s_QUOTES = MakeGUIContent("QUOTES");
		s_PlayerStats = MakeGUIContent("PlayerStats");
		s_SelectHeadline = MakeGUIContent("SelectHeadline");
		s_Photos = MakeGUIContent("Photos");
		s_QuoteAlignment = MakeGUIContent("QuoteAlignment");
		s_QuoteNewsValue = MakeGUIContent("QuoteNewsValue");
		s_HeadText = MakeGUIContent("HeadText");
		s_Body = MakeGUIContent("Body");
		s_SubText = MakeGUIContent("SubText");
	}
	
	/// <summary>
	/// One static flag shared by every thumbnail and instance as scratch storage for the toggle's
	/// ref argument.
	/// </summary>
	static bool isSelected;
}
