using UnityEngine;
using System.Collections;
using Dialogue; // While this is bad in Java, C# works differently :)
using System;

public class ConversationEventArgs : EventArgs
{
	public enum Type
	{
		talking, //the player is talking as normal
		playing, //the player is playing as normal
		cutscene, //a cutscene has started (or is currently running)
		advanceTalk, //the player has pressed to skip text
		cancelled
	}
	public Type type;
    
	public ConversationEventArgs(Type t)
	{
        this.type = t;
	}
};


/// <summary>
/// Conversation manager.
/// 
/// Handles parsing of text files for in-game conversations.
/// </summary>
[AddComponentMenu("Code Stuff/Conversation Manager")]
public class ConversationManager : MonoBehaviourExt
{
	private const bool kEnter = true;
	private const bool kExit = false;
	
	//"Memory"
	public struct LogEntry
	{
		public string name;
		public string question;
		public string reply;
		
		public LogEntry(string n, string q, string r)
		{
			name = n;
			question = q;
			reply = r;
		}
	}
	private ArrayList log;
	private Hashtable dialogueSeen;
	
	
	static ConversationManager instance = null;
	
	public static ConversationManager get
	{
		get
		{
			if (instance == null && Application.isPlaying) // If we were running in the game, log the error
				Debug.LogError("Could not locate a ConversationManager object. You have to have exactly one ConversationManager in the scene.");
			
			return instance;
		}
	}
	
	/** Script object containing the skeleton of a mission log. **/
	public Script missionLogTemplate;
	/** Script object containing HTML for conversation display. **/
	public Script template;
	
	/** True when the player is in a conversation with some NPC. **/
	[System.NonSerialized]
	public bool isRunning;
	
	/** Current NPC the player is talking to. **/
	[System.NonSerialized]
	public ConversationAgent npc;
	
	/** Global script variables carried between conversations. **/
	[System.NonSerialized]
	public Hashtable globalVariables;
	
	/** Script state of the NPC the player is talking to. **/
	public Conversation parser;
	
	/**<summary>Tells whether a reply was selected (or a new conversation is loaded) </summary> **/
	private int got_reply = -1;
	
	/** Current HTML display. **/
	private TemplateParser tp;
	
	/** Current card. **/
	private Card currentCard;
	
	/** Current dialogue script. **/
	private Script dialogue;
	
	/**<summary> Temporary storage of original NPC (ie. the owner of this dialogue script if not the one talking) </summary>**/
	private string originalNPC;
	
	/// <summary>
	/// Snapshot written to the save file. Keys containing "%once" are left out, so ONCE markers
	/// reset on every load while all other globals persist.
	/// </summary>
	private Hashtable saveData
	{
		get
		{
			Hashtable result = new Hashtable();
			foreach ( DictionaryEntry entry in globalVariables )
				if (entry.Key.ToString().IndexOf("%once") == -1) // Skip ONCE variables
					result[entry.Key] = entry.Value;
			return result;
		}
		set
		{
			foreach ( DictionaryEntry entry in value )
				globalVariables[entry.Key] = entry.Value;
				
		}	
	}
	
	ConversationEventHandler conversationEventHandler = null;
	/// <summary>
	/// Explicit add/remove over a private delegate; _SendEvent checks it for null, so raising with
	/// no subscribers is a no-op.
	/// </summary>
	public event ConversationEventHandler ConversationEvent
	{
		add {
			conversationEventHandler += value;
		}
		remove {
			conversationEventHandler -= value;
		}
	}
	
	
	public Card GetCard
	{
		get
		{
			return currentCard;
		}
	}
	
	void Awake()
	{
		isRunning = false;
		got_reply = -1;
		parser = null;
		tp = null;
		// Defaults must exist before LoadState or SetSingleMissionVariables run, since both only
		// overwrite keys and never clear the table.
		globalVariables = new Hashtable();
		globalVariables["g_player_level"] = 0.0f;
		globalVariables["g_israeli_alignment"] = 0.0f;
		globalVariables["g_palestinian_alignment"] = 0.0f;
		// Without a MissionLoader, neither saved state nor mission presets are applied and only
		// the defaults remain.
		if (MissionLoader.get!=null)
		{
		if (!MissionLoader.get.singleMission)
			LoadState();
		else
			SetSingleMissionVariables();
		}
		
		//Quote variables
		globalVariables["g_quote_max_newsvalue"] = 0.0f;
		log = new ArrayList();
		dialogueSeen = new Hashtable();
		Log.Init("Conversations");
		Log.Init("Conversations (short)");
		// The static accessor returns null until Awake runs; other components that call
		// ConversationManager.get earlier get null and an error log.
		instance = this;
	}
	
	
	public void EnterConversation(ConversationAgent iNpc)
	{
		if (iNpc == null)
		{
			Debug.LogError(string.Format("{0}: npc==null", this), this);
			return;
		}
		
		// Set relevant variables for this conversation
		npc = iNpc;
		originalNPC = iNpc.Name;
		dialogue = npc.dialogue;
		if (dialogue == null)
		{
			Debug.LogError("LOGICAL ERROR:\nNPC: "+npc.gameObject.name+" didn't have any valid conversations. Global variables are:\n" + this);
			return;
		}
		
		// Enter talking mode
		isRunning = true;
		tp = new TemplateParser(template);
		// Each conversation gets a fresh parser; the previous parser's variables are discarded
		// apart from what RunConversation copied back.
		parser = new Conversation(npc.dialogue.ToString(), npc);
		
		// Carry variables over to the parser
		parser.variables = new Hashtable();
		foreach (DictionaryEntry entry in globalVariables)
			parser.variables[entry.Key] = entry.Value;
		
		
		// Change game mode
		MissionManager.gameMode = GameMode.TALKING;
		
		Log.Space("Conversations");
		Log.WriteLine("Conversation initiated with "+iNpc.Name+". File is: "+dialogue.name, "Conversations");
		Log.Space("Conversations (short)");
		Log.WriteLine("Conversation initiated with "+iNpc.Name+". File is: "+dialogue.name, "Conversations (short)");
		// Started by string name, so the coroutine can also be stopped by name.
		StartCoroutine("RunConversation");
		
	}
	
	
	/// <summary>
	/// Calls into the Dialogue parser and prints everything to screen.
	/// </summary>
	private IEnumerator RunConversation()
	{
		// Each card blocks until WaitForReply sees a non-negative reply.
		foreach ( Card card in parser )
		{
			currentCard = card;
			
			// Set up the card and wait for the selection of an answer
			card.SetupCard(this, npc);
			yield return StartCoroutine("WaitForReply");
			// check if the exit button was pressed while we chose the reply
			if (got_reply > -1 && isRunning)
				card.SelectReply(got_reply);
		}
		isRunning = false;
		currentCard = null;
		
        //save values marked as globals
        foreach ( DictionaryEntry entry in parser.variables )
        {
            if ( ((String)entry.Key).StartsWith("g_") )
                globalVariables[entry.Key] = entry.Value;
        }
		PersPlayer.get.StopCoroutine("PlayTakeQuote");
		PersPlayer.get.SetState(PlayerState.IDLE);
		// Only reverts TALKING, so a mode switched by the script (for example a cutscene) is not
		// overridden.
		if (MissionManager.gameMode == GameMode.TALKING)
			MissionManager.gameMode = GameMode.PLAYING;
		Log.WriteLine("Conversation ended", "Conversations");
		Log.Space("Conversations");
	}
	
	public void ExitConversation()
	{
		isRunning = false;
		// Any value of 0 or above ends the WaitForReply loop.
		got_reply = 0;
	}
	
	public void _SendEvent(ConversationEventArgs.Type type)
	{
		if (conversationEventHandler != null)
			conversationEventHandler(this, new ConversationEventArgs(type));
	}
	
	public void AdvanceTalk()
	{
		_SendEvent(ConversationEventArgs.Type.advanceTalk);
	}
	
	private IEnumerator WaitForReply()
	{
		got_reply = -1;
		// Polls once per frame; negative means no choice yet.
		while (got_reply < 0)
			yield return 0;
	}
	
	private void ReplyClicked(string number)
	{
		// Throws on non-numeric input, since Int32.Parse is used rather than TryParse.
		got_reply = Int32.Parse(number);
	}
	
	public override string ToString()
	{
		string res = "Global variable:\n";
		foreach (DictionaryEntry entry in globalVariables)
			res += entry.Key+": "+entry.Value+"\n";
		return res;
	}
	
	#region Trust
	
	public float GetCurrentTrust()
	{
		// The key is built as "g_<npc name>_trust" and normalised, e.g. NPC "Omri" gives the
		// formatted form of "g_Omri_trust". Missing means 0.
		object data = parser.variables[Utilities.FormatVarName("g_"+npc.Name+"_trust")];
		return  data != null? (float)data : 0;
	}
	
	#endregion
	
	#region SaveLoad
	
	public void SaveState(string savePath)
	{
		string variablepath=savePath + "/"+"ConversationManager.sav";
		PlayerPrefs.SetString(variablepath,Store.Freeze(saveData));
	}
	
	private void LoadState()
	{
		string filePath = Utilities.profileDirectory + "/" + MissionLoader.get.currentProfile.profileName + "/" + MissionLoader.get.currentSave;
		string varpath = filePath +"/"+ "ConversationManager.sav";
		
		// An absent key returns an empty string, so a profile without a save keeps the defaults.
		if (PlayerPrefs.GetString(varpath)!="")
		{
			saveData = (Hashtable)Store.Thaw(PlayerPrefs.GetString(varpath));
		}
	}
	
	#endregion
	
	/// <summary> Uses the GUI version of Debug to print debug info to screen </summary>
	public void PrintDebugToScreen()
	{
		string msg = "";
		msg += "TALKING TO:"+npc.Name+"\n";
		msg += "CURRENT CARD IS: "+currentCard.name+"\n";
		msg += "DIALOGUE FILE IS: "+dialogue.name+", FOUND ON: "+originalNPC+"\n";
		
		foreach (string line in parser.GetSortedVariables())
			msg += line+"\n";
		
		Rect area = new Rect(10f, 10f, Screen.width - 20f, Screen.height - 20f);
		GUI.Label(area, msg, "ConversationDebug");
	}
	
	#region QuickTesters
	
	/// <summary>
	/// Presets globals that earlier missions would have set, so a mission played on its own starts
	/// in a plausible story state. Unknown ids only log a warning.
	/// </summary>
	private void SetSingleMissionVariables()
	{
		if(MissionLoader.get)
		switch(MissionLoader.get.currentMissionInfo.id)
		{
			case "Embedded":
				break;
			case "Checkpoint":
				globalVariables["g_israeli_alignment"] = 1.0f;
				globalVariables["g_palestinian_alignment"] = 1.0f;
				globalVariables["g_player_level"] = 0.5f;
				globalVariables["g_m1_newspaper_neutral"] = 1.0f;
				break;
			case "Muhammed":
				//Hardcode the variables we expect to be different at this point in time
				globalVariables["g_israeli_alignment"] = 2.0f;
				globalVariables["g_palestinian_alignment"] = 2.0f;
				globalVariables["g_player_level"] = 1.0f;
				globalVariables["g_m1_newspaper_neutral"] = 1.0f;
				globalVariables["g_m2_newspaper_neutral"] = 1.0f;
				globalVariables["g_omri_attitude"] = 1.0f;
				globalVariables["g_roi_attitude"] = 1.0f;
				globalVariables["g_leah_attitude"] = 1.0f;
				globalVariables["g_m1_nabil_metbefore"] = 1.0f;
				globalVariables["g_baz_attitude"] = 1.0f;
				break;
			case "Martyr":
				globalVariables["g_israeli_alignment"] = 2.5f;
				globalVariables["g_palestinian_alignment"] = 2.5f;
				globalVariables["g_player_level"] = 1.5f;
				globalVariables["g_m1_newspaper_neutral"] = 1.0f;
				globalVariables["g_m2_newspaper_neutral"] = 1.0f;
				globalVariables["g_m3_newspaper_neutral"] = 1.0f;
				globalVariables["g_omri_attitude"] = 1.0f;
				globalVariables["g_nabil_attitude"] = 0.0f;
				globalVariables["g_leah_attitude"] = 1.0f;
				globalVariables["g_m1_nabil_metbefore"] = 1.0f;
				globalVariables["g_baz_attitude"] = 1.0f;
				break;
			case "KidnapMission":
				globalVariables["g_israeli_alignment"] = 3.0f;
				globalVariables["g_palestinian_alignment"] = 3.0f;
				globalVariables["g_player_level"] = 2.0f;
				globalVariables["g_m1_newspaper_neutral"] = 1.0f;
				globalVariables["g_m2_newspaper_neutral"] = 1.0f;
				globalVariables["g_m3_newspaper_neutral"] = 1.0f;
				globalVariables["g_m4_newspaper_neutral"] = 1.0f;
				globalVariables["g_baz_attitude"] = 1.0f;
				globalVariables["g_roi_attitude"] = 1.0f;
				globalVariables["g_baz_attitude"] = 1.0f;
				
				break;
			case "EndGame":
				
				globalVariables["g_israeli_alignment"] = 5.5f;
				globalVariables["g_palestinian_alignment"] = 5.0f;
				globalVariables["g_player_level"] = 2.5f;
				globalVariables["g_m1_newspaper_neutral"] = 1.0f;
				globalVariables["g_m2_newspaper_neutral"] = 1.0f;
				globalVariables["g_m3_newspaper_neutral"] = 1.0f;
				globalVariables["g_m4_newspaper_neutral"] = 1.0f;
				globalVariables["g_m5_newspaper_neutral"] = 1.0f;
				
				globalVariables["g_nabil_attitude"] = 0.0f;
				globalVariables["g_roi_attitude"] = 1.0f;
				
				globalVariables["g_m4_mohammad_exposedlie"] = 1.0f;
				
				break;
			default:
			Debug.LogWarning("No default variables for for mission "+MissionLoader.get.currentMissionInfo.id);
			break;
		}
	}
	
	#endregion
}
