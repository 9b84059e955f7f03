/*
 * Keeps the player's collected quotes, capped at five by AddQuote, and draws a notebook window
 * that lists them and lets the player delete them. It also turns the quotes placed in article
 * slots into score changes. Awake registers the instance that the static get property returns and
 * empties the list, so it has to run before other code reads get. SelectQuote and UpdateArticle
 * copy the texts of selected quotes into article.quotes by slot. Only quotes whose selectedPos is
 * not -1 count toward the news and alignment sums. SubmitArticle reads level and alignments from
 * ConversationManager globals, applies the article, writes the values back, saves, and opens a
 * debriefing box whose callback switches the game to EXTRO.
 */
using UnityEngine;
using System.Collections;


public class QuoteManager : GUIBehaviour 
{
	public GUISkin skin; 
	
	public GUIStyle background;
	public GUIStyle quoteHeading;
	public GUIStyle quoteText;
	
	/// <summary>
	/// Holds Quote objects in an untyped list, so every loop below casts each element to Quote.
	/// </summary>
	ArrayList m_Quotes = new ArrayList();
	static QuoteManager instance = null;
	
	public Article article = new Article();
	
	int xSpace = 20;

	
	public ArrayList quotes
	{
		get
		{	
			// In play mode the live list is returned as it is, even when empty.
			if(Application.isPlaying)
			{
				return this.m_Quotes;
			}

			// Debug stuff for testing the notebook in editor mode etc
			
			if(this.m_Quotes.Count == 0)
			{
				// Five sample quotes of different lengths, each with news value 2 and alignments 1
				// and 2, for previewing the layout.
				this.m_Quotes = new ArrayList();
				
				this.m_Quotes.Add(new Quote("Quote text... and some more and more and more etc etc.", 2, 1, 2,"Author here"));
				
				this.m_Quotes.Add(new Quote("Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak. Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak. Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak. Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.", 2, 1, 2,"Author here"));
				this.m_Quotes.Add(new Quote("Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.", 2, 1, 2,"Author here"));
				this.m_Quotes.Add(new Quote("Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.", 2, 1, 2,"Author here"));
				this.m_Quotes.Add(new Quote("Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.Blah blah blah blah... Yet he drones on forever and ever... He never stops - not even to take a leak.", 2, 1, 2,"Author here"));
			}
			
			return this.m_Quotes;
		}
		
		set
		{
			m_Quotes = value;
		}
	}
	
	/// <summary>
	/// Counts the quotes that occupy an article slot.
	/// </summary>
	private int nrOfSelected
	{
		get
		{
			int nr = 0;
			
			foreach(Quote q in quotes)
			{
				if(q.selectedPos != -1)
				{
					nr++;
				}
			}
			
			return nr;
		}
	}

	/// <summary>
	/// When no instance has registered, this logs an error and still returns null.
	/// </summary>
	public static QuoteManager get
	{
		get 
		{
			if (instance == null) Debug.LogError("Could not locate a QuoteManager object. You have to have exactly one QuoteManager in the scene.");
			return instance;
		}
	}
	
	/// <summary>
	/// This is the number of collected quotes, not a slot index.
	/// </summary>
	public int currentQuoteNumber
	{
		get{ return this.quotes.Count;}
	}
	
	void Awake()
	{
		instance = this;
		// Goes through the setter, so any quotes collected before Awake are discarded.
		quotes = new ArrayList();
	}
	
	/// <summary>
	/// Duplicates are not rejected here, so callers can test HasQuote first. When five quotes are
	/// already held, the list is left unchanged and false is returned.
	/// </summary>
	public bool AddQuote(Quote q)
	{
		if(quotes.Count < 5)
		{
			this.quotes.Add(q);
			UpdateQuoteVariables();
			return true;
		}
		
		return false;
	}
	
	public void RemoveQuote(Quote q)
	{
		// Removes by reference. article.quotes is refreshed only on the next UpdateArticle call,
		// for example from DrawArticle.
		this.quotes.Remove(q);
		UpdateQuoteVariables();
	}
	
	public bool HasQuote(Quote quote)
	{
		foreach (Quote q in quotes)
		{
			// Compares by text only, so two distinct Quote objects with the same text count as a
			// match.
			if(q.quote == quote.quote)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void UpdateQuoteVariables()
	{
		// Keeps the three highest news values in descending order, starting from zeros. For news
		// values 2, 3, 1, 3 the array goes [2,0,0], [3,2,0], [3,2,1], [3,3,2], which gives a total
		// of 8. Values of zero or below never enter, and a tie is placed after the equal values
		// already present.
		int[] array = new int[3];
			
		foreach(Quote q in quotes)
		{
			// Sort the quote according to newsvalue (highest first);
			for(int i = 0; i < 3; i++)
			{
				if(q.newsValue > array[i])
				{
					// Move all the other values down a step
					for(int j = 2; j > i; j--)
					{
						array[j] = array[j-1];
					}
					
					array[i] = q.newsValue;
					break;
				}
			}
		}
				
		float totalNewsValue = 0;

		foreach (int n in array)
		{
			totalNewsValue += n;
		}
		
		// Publishes the largest news total that any three of the current quotes could give, before
		// the clamp to 9 in GetNewsValueFromQuotes.
		ConversationManager.get.parser.variables["g_quote_max_newsvalue"] = totalNewsValue;
	}
	
	/// <summary>
	/// Wraps text at spaces, and pos counts the leading space of each appended word. Two words of
	/// 39 and 40 characters need 40 + 41 = 81, which is more than 80, so the second word starts a
	/// new line. A word longer than the limit is never split. The leading space or newline before
	/// the first word is removed at the end, and an empty input returns an empty string.
	/// </summary>
	public string FormatQuote(string quote)
	{
		char[] delimiter = {' '};
		string[] words = quote.Split(delimiter);
		string s = "";
		int pos = 0;
		
		foreach (string w in words)
		{
			if( (pos + w.Length + 1) <= 80)
			{
				s += " " + w;
				pos += w.Length + 1;
			}
			else
			{
				s += "\n" + w;
				pos = w.Length; // Start skrevet paa ny linje
			}
		}
		
		return s.Remove(0,1);
	}
	
	#region Notebook
	/// <summary>
	/// Static, so the scroll position persists between openings of the notebook and is shared by
	/// all instances.
	/// </summary>
	private static Vector2 s_NotebookScrollPos = Vector2.zero;

	
	public void DoNotebook()
	{
		// Apply the GUI skin if we were attached
		if (this.skin != null) GUI.skin = this.skin;
		
		// Centers a fixed 710 by 574 window, and the centering offsets use integer division.
		Rect r = new Rect((Screen.width-710)/2, (Screen.height-574)/2, 710, 574);
		
		if(GUILayout.BeginFixedWindow(r, Local.GUI["Quotes"], background))
		{
			if(this.quotes.Count != 0)
			{
				if(GUILayout.BeginScrolling(ref s_NotebookScrollPos, GUILayout.Height(400)))
				{				
					int quoteNr = 1;	
					// The delete is deferred until after the loop because removing from an
					// ArrayList while enumerating it invalidates the enumerator. Only one pending
					// deletion is kept.
					Quote toDelete = null;
					
					foreach (Quote q in quotes)
					{
						GUILayout.Horizontal();
						// Passes the running number and the fixed total 5, the same cap that
						// AddQuote enforces.
						GUILayout.Label(string.Format(Local.STR["QuoteFormatter"], quoteNr, 5), quoteHeading);
						GUILayout.FlexiSpace();
						
						if(GUILayout.ActionButton(Local.GUI["DeleteQuote"], GUILayout.XStretch(false), GUILayout.MinHeight(30)))
						{	
							toDelete = q;
						}
						GUILayout.Space(20);
						GUILayout.End();
						
						GUILayout.Label(q.quote, quoteText);
						quoteNr++;
					}
						
					if (toDelete != null)
					{
						RemoveQuote(toDelete);	
					}
				}
				GUILayout.EndScrolling();
			}
			else
			{
				GUILayout.Label(Local.GUI["NotebookHelpText"], quoteText, GUILayout.Height(400));
			}
			
			// Close button
			GUILayout.Space(20);
		    GUILayout.Horizontal();
		  	GUILayout.FlexiSpace();
			if(GUILayout.ActionButton(Local.GUI["CLOSE"]))
			{
				// Closing gives control back to the player and resumes the PLAYING mode.
				PersPlayer.get.Disabled = false;
				MissionManager.gameMode = GameMode.PLAYING;
			}
			GUILayout.End();
		}
		GUILayout.EndWindow();		
	}
	#endregion
	#region Articles System
	public void DrawArticle()
	{
		// The article is refreshed on every draw, so WriteArticle always sees the current slot
		// assignment. WriteArticle must be on the same GameObject, or the cast yields null and the
		// DoArticle call throws.
		UpdateArticle();
		
		WriteArticle wa = (WriteArticle) this.GetComponent(typeof(WriteArticle));
		wa.DoArticle();
		
		if(Application.isEditor)
		{
			// An editor-only close button, 90 by 20, placed 15 pixels in from the top right edge.
			Rect r = new Rect(Screen.width - 90-15, 10, 90, 20);
			if(GUI.ActionButton(r, Local.GUI["CLOSE"]))
			{
				// Awesome hack om det ikke ville vaere bedre ved at fixe at eventsystemet tager highesten brugt. istedet for den sidste.
				PersPlayer.get.Disabled = false;
				MissionManager.gameMode = GameMode.PLAYING;
			}
		}
	}
	
	public void ApplyArticleScores(ref float level, ref float israeliAlignment, ref float palestinianAlignment)
	{
		// Example: a Palestinian paper (0) with selected news values 3, 3, 3 gives 9. With bonuses
		// isr 1 and pal 4, the modifier is clamp(4-1+3, 1, 5)*0.25 = 1.25 and level rises by
		// 9/9*1.25 = 1.25. Israeli alignment rises by 1/6 and Palestinian by 4/6, and each result
		// is clamped to the Utilities limits.
		float articleNewsValue = GetNewsValueFromQuotes();
						
		// Calculate the level influence from the article
		float modifier = GetLevelModifier(GetSelectedPaper(), 
		                                  GetAlignmentBonusFromQuotes(Alignment.ISRAELI), 
		                                  GetAlignmentBonusFromQuotes(Alignment.PALESTINIAN));
		
		// Apply the score from this article to the player's level
		level += (articleNewsValue/9)*modifier;
		level = Mathf.Clamp(level, 0, Utilities.maxLevel);
		
		// Apply the alignment influences to the player
		israeliAlignment += GetAlignmentBonusFromQuotes(Alignment.ISRAELI)/6f;
		israeliAlignment = Mathf.Clamp(israeliAlignment, Utilities.minAlignment, Utilities.maxAlignment);
		
		palestinianAlignment += GetAlignmentBonusFromQuotes(Alignment.PALESTINIAN)/6f;
		palestinianAlignment = Mathf.Clamp(palestinianAlignment, Utilities.minAlignment, Utilities.maxAlignment);		
	}
	
	public void SubmitArticle()
	{
		// HACK: The mission profile should send the information along to the article writeing 
		// code to send with all this information eg. move this code to ConversationManager
		#region Calculations
		float playerLevel = (float)ConversationManager.get.globalVariables["g_player_level"];
		// The starting level is kept for the log line and for choosing the debriefing grade.
		float prevLevel = playerLevel;
		
		float israeliAlignment = (float)ConversationManager.get.globalVariables["g_israeli_alignment"];
		float palestinianAlignment = (float)ConversationManager.get.globalVariables["g_palestinian_alignment"];
		
		Log.WriteLine("Submitting article");
		Log.WriteLine("Player stats before article:", 1);
		Log.WriteLine("Level: " + playerLevel, 2);
		Log.WriteLine("Israeli alignment: " + israeliAlignment, 2);
		Log.WriteLine("Palestinian alignment: " + palestinianAlignment, 2);

		ApplyArticleScores(ref playerLevel, ref israeliAlignment, ref palestinianAlignment);
		
		ConversationManager.get.globalVariables["g_player_level"] = playerLevel;
		ConversationManager.get.globalVariables["g_israeli_alignment"] = israeliAlignment;
		ConversationManager.get.globalVariables["g_palestinian_alignment"] = palestinianAlignment;
									
		Log.WriteLine("Player stats after article:", 1);
		Log.WriteLine("Level: " + playerLevel + " (+" + (playerLevel-prevLevel) + ")" , 2);
		Log.WriteLine("Israeli alignment: " + israeliAlignment, 2);
		Log.WriteLine("Palestinian alignment: " + palestinianAlignment, 2);
		
		// Hack: Der bliver skrevet i globalvariables via notebook
		SetFlagsFromQuotes();
		
		// Resetter trust lige inden vi lukker mission
		ResetTrust();
		// Runs again so the article stored in the profile below matches the final slots.
		UpdateArticle();
		
		// Artiklerne gemmes i MissionProfile. Den burde slaa og load artiklerne fra ConversationManager i stedet
		if(MissionLoader.get != null && !MissionLoader.get.singleMission)
		{
			// Progress is recorded and saved only when a MissionLoader exists and it is not
			// running a single mission.
			MissionLoader.get.currentProfile.SetMissionDone(MissionLoader.get.missionPrefab.name);
			MissionLoader.get.currentProfile.SetMissionArticle(MissionLoader.get.missionPrefab.name, this.article);
			
			// Saver spillet baade via mission profileArray og som normal gamesave
			Utilities.SaveGame();
		}
		#endregion
		// BACKGROUND lasts while the debriefing box is shown, and CloseDebrief later sets EXTRO.
		MissionManager.gameMode = GameMode.BACKGROUND;
		
		
#region DEBRIEFING TEXT
		string debriefingText = "";
		int idx = 0;
		// Grades the level gain: below 0.35 gives 0, below 0.65 gives 1, below 0.95 gives 2,
		// otherwise 3. The gain of 1.25 from the example above gives grade 3, and a gain of 0.5
		// gives 1.
		float levelDif = playerLevel - prevLevel;
		if(levelDif < 0.35)
		{
			idx = 0; //Generelt darlig artikel
		}
		else if(levelDif < 0.65f)
		{
			idx = 1; //Generelst god artikel
		}
		else if(levelDif < 0.95f)
		{
			idx = 2; //Generelt super artikel
		}
		else
		{
			idx = 3; //fantastisk artikel
		}
			
		// GetSelectedPaper only returns 0, 1 or 2, so one case always matches. Each debrief array
		// needs at least four entries, one per grade.
		switch(GetSelectedPaper())
		{
			case 0: //palestinian
			debriefingText = MissionLoader.get.currentMissionInfo.palestinianDebrief[idx];
			break;
			
			case 1: // neutral
			debriefingText = MissionLoader.get.currentMissionInfo.neutralDebrief[idx];	
			break;
			
			case 2: // israeli
			debriefingText = MissionLoader.get.currentMissionInfo.israeliDebrief[idx];
			break;
		}
#endregion
		
		SoundTrackManager.get.ChangeMode(SoundTrack.DEBRIEF);
		
		Vector2 size = new Vector2(710, 574);				
		// The box has the same size as the notebook window, and its continue button calls
		// CloseDebrief.
		TextBox.Create(size, "", debriefingText, Local.STR["CONTINUE"], new TextBox.CallBack(CloseDebrief));
	}

	/// <summary>
	/// Kaldes af callback i debriefing
	/// </summary>
	void CloseDebrief()
	{
		MissionManager.gameMode = GameMode.EXTRO;
	}
	
	
	public Quote GetSelectedQuote(int nr)
	{
		foreach(Quote q in this.quotes)
		{
			if(q.selectedPos == nr)
			{
				return q;
			}
		}
		
		// Never returns null: when no quote occupies slot nr, it returns a new empty quote with
		// zero scores.
		return new Quote("", 0, 0, 0,"");
	}
	
	/// <summary>
	/// Clears whichever quote held the slot, so each slot holds at most one quote. Assigning
	/// selectedPos then moves the chosen quote, and if it sat in another slot, that slot becomes
	/// empty. An out-of-range quoteNo throws from the ArrayList indexer.
	/// </summary>
	public void SelectQuote(int quoteNo, int position)
	{
		// Find and deselect the quote that is selected on this position
		foreach(Quote selectedQuote in quotes)
		{
			if(selectedQuote.selectedPos == position)
			{
				selectedQuote.selectedPos = -1;
			}
		}
		
		//Select the new quote
		((Quote)quotes[quoteNo]).selectedPos = position;
		
		UpdateArticle();
	}
	
	void UpdateArticle()
	{
		// selectedPos is used directly as an index into article.quotes, so slots are expected to
		// be 0 to 2.
		this.article.quotes[0] = "";
		this.article.quotes[1] = "";
		this.article.quotes[2] = "";
		this.article.missionIdx = MissionManager.missionIdx; 
		
		foreach(Quote q in quotes)
		{
			if(q.selectedPos != -1)
			{
				this.article.quotes[q.selectedPos] = q.quote;
			}
		}
		
		this.article.isrAlign = GetAlignmentBonusFromQuotes(Alignment.ISRAELI);
		this.article.palAlign = GetAlignmentBonusFromQuotes(Alignment.PALESTINIAN);
	}
	
	#region Calculations (Can be refactored and moved into a general article script later)
	public int GetSelectedPaper()
	{
		// Mission index 0 yields keys such as g_m1_newspaper_pal. Only the presence of a key is
		// tested, not its value, and if several are present the Palestinian key wins over neutral,
		// which wins over Israeli.
		int nr = MissionManager.missionIdx+1;
		
		ConversationManager cManager = ConversationManager.get;
		
		if(!Application.isPlaying)
		{
			// Return default for editor stuff
			return 0;
		}
		
		if(cManager.globalVariables.Contains("g_m"+nr+"_newspaper_pal"))
		{
			return 0;
		}
		else if(cManager.globalVariables.Contains("g_m"+nr+"_newspaper_neutral"))
		{
			return 1;
		}
		else if(cManager.globalVariables.Contains("g_m"+nr+"_newspaper_israeli"))
		{
			return 2;
		}
		
		Debug.LogError("Unable to determine selected paper for mission " + nr + " - returning 0");
		return 0;
	}
	
	public float GetLevelModifier(int paperAlignment, int israeliAlignment, int palestinianAlignment)
	{
		switch(paperAlignment)
		{
			// For the Palestinian and Israeli papers, the favoured alignment minus the other, plus
			// 3, is clamped to 1 to 5 and scaled by 0.25. A difference of 0 gives 0.75, +2 or more
			// gives 1.25, and -2 or less gives 0.25.
			case 0: // Palestinian
				int i = (palestinianAlignment-israeliAlignment);
				return (Mathf.Clamp(i+3, 1, 5))*0.25f;
			
			case 1: // Neutral
				// For the neutral paper, an equal balance gives 1.25, and every point of imbalance
				// takes off 0.25, down to 0.25 at a difference of 4 or more.
				i = (Mathf.Abs(israeliAlignment - palestinianAlignment));
				return 1.25f-(Mathf.Clamp(i,0,4))*0.25f;
		
			case 2: // Israeli
				i = (israeliAlignment-palestinianAlignment);
				return (Mathf.Clamp(i+3, 1, 5))*0.25f;
			
			default:
				Debug.LogWarning("Unhandeled paperalignment");
				// An unknown paper leaves the level gain unscaled.
				return 1;
		}
	}
	
	/// <summary>
	/// Sums one alignment over selected quotes only, and any other Alignment value sums to 0. Three
	/// slots at most 2 each already cap the sum at 6.
	/// </summary>
	public int GetAlignmentBonusFromQuotes(Alignment alignment)
	{
		int value = 0;
		
		foreach(Quote q in this.quotes)
		{
			if(q.selectedPos != -1)
			{
				if(alignment == Alignment.ISRAELI)
				{
					value += q.israeliAlignment;
				}
				else if(alignment == Alignment.PALESTINIAN)
				{
					value += q.palestinianAlignment;
				}
			}
		}
			
		return Mathf.Clamp(value, 0, 6); // Value can never exceed 6
	}	
	
	public float GetNewsValueFromQuotes()
	{
		float value = 0;
		
		foreach(Quote q in this.quotes)
		{
			if(q.selectedPos != -1)
			{
				value += q.newsValue;
			}
		}
		
		// Limiting the total to 9 keeps articleNewsValue/9 in ApplyArticleScores between 0 and 1,
		// and negative news values cannot push the total below 0.
		return Mathf.Clamp(value, 0, 9); // Value can never exceed 9
	}	
	
	#endregion
	
	public string GetHeadline(int heaadlineNo)
	{
		return ArticleHeadline.Get(MissionManager.missionIdx, heaadlineNo);
	}
	
		/// <summary>
		/// For every float variable whose key contains "_trust", stores its sign (-1, 0 or 1) under
		/// the same key with "_trust" replaced by "_attitude", then sets the trust value to 0. For
		/// example, a_trust = 2.5 becomes a_attitude = 1 and a_trust = 0.
		/// </summary>
		void ResetTrust()
	{		
		// Clone the variables as we are not going to parse and modify the original array while itterating it
		Hashtable cloned = ((Hashtable) ConversationManager.get.globalVariables.Clone());
		
		foreach(DictionaryEntry de in cloned)
		{
			string key = (string)de.Key;
		
			// Vi er interesseret i at tjekke om der er taenkt paa folk paa denne maade
			if(key.IndexOf("_trust") != -1 && de.Value is float)
			{
				// Taeller personen som spoergsmaals mand?
				float val = (float)ConversationManager.get.globalVariables[de.Key];
				if(val < 0)
				{
					ConversationManager.get.globalVariables[de.Key.ToString().Replace("_trust", "_attitude")] = -1f;	
				}
				else if(val == 0)
				{
					ConversationManager.get.globalVariables[de.Key.ToString().Replace("_trust", "_attitude")] = 0f;	
				}
				else
				{
					ConversationManager.get.globalVariables[de.Key.ToString().Replace("_trust", "_attitude")] = 1f;
				}
				
				ConversationManager.get.globalVariables[de.Key] = 0f;
			}
		}
	}
	
	#endregion
	
#region Flags

	/// <summary>
	/// Sets each flag named by a selected quote to 1.0 in the globals, and flags of unselected
	/// quotes are left as they are.
	/// </summary>
	void SetFlagsFromQuotes()
	{
		foreach(Quote q in quotes)
		{
			// Quote has been used and has a flag
			if(q.selectedPos != -1 && q.flag != "")
			{
				ConversationManager.get.globalVariables[q.flag] = 1.0f; 	
			}
		}
	}
	
#endregion
}
