using UnityEngine;
using System.Collections;

public class MissionManager : MonoBehaviour
{
	private static MissionManager instance;

	public static MissionManager get {
		get {
			return instance;
		}
	}
	
	static string m_MissionName = "";
	public static string missionId {
		get {
			// When a loader exists its current mission always wins over the tag lookup and the
			// cache.
			if (MissionLoader.get != null)
				return MissionLoader.get.currentMissionInfo.id;

			// The tag lookup result is cached in the static field; Awake clears it so a reloaded
			// scene looks again.
			if (m_MissionName == "") {
				GameObject[] a = GameObject.FindGameObjectsWithTag ("MissionPrefab");
				if (a.Length > 0) {
					GameObject go = GameObject.FindGameObjectsWithTag ("MissionPrefab") [0];
					if (go)
						return m_MissionName = go.name;
				}	
		
				Debug.Log ("Unable to get mission ID - is there a mission prefab in the scene AND does it have the MissionPrefab tag set?");
			}
			return m_MissionName;
		}
	}
	
	public static int missionIdx	//missionIdx depends on the missionId
	{
		get {
			string missionId = MissionManager.missionId;
			
			int retval = 0;
			// Index is the position of the prefab whose name equals missionId; no loader or no
			// match both give 0, same as the first mission.
			if (MissionLoader.get != null) {
				foreach (GameObject go in MissionLoader.get.missionPrefabs) {
					if (go.name == missionId)
						return retval;
					++retval;
				}
			}
			return 0;
		}
	}
	
	
	
	
	protected ArrayList timedEvents;
	protected Queue delayedEvents;
	protected Hashtable firedEvents;
	
	//----------------------------------------------------------------------------------------------------
	//  gameMode
	//----------------------------------------------------------------------------------------------------
	static GameMode m_GameMode;
	public static GameMode gameMode {
		get {
			return m_GameMode;
		}
		set {
			m_GameMode = value;
			switch (value) {
				case GameMode.TALKING:
					Time.timeScale = 1;
					ConversationManager.get._SendEvent (ConversationEventArgs.Type.talking);
					break;
				case GameMode.PLAYING:
					Time.timeScale = 1;
					// Snaps the camera back onto the player when control returns.
					PersCamera.get.CutTo (PersPlayer.get.transform.position);
					ConversationManager.get._SendEvent (ConversationEventArgs.Type.playing);
					break;
				case GameMode.CUTSCENE:
					ConversationManager.get._SendEvent (ConversationEventArgs.Type.cutscene);
					break;
				case GameMode.NOTEBOOK:
					// Timescale 0 also stops Invoke timers and WaitForSeconds, so timed mission
					// events and NPC respawns pause here.
					Time.timeScale = 0; //halt script execution
					break;
				case GameMode.ARTICLE:
					Time.timeScale = 1;
					break;
				case GameMode.MINIMAP:
					Time.timeScale = 0; //halt script execution
					PersCamera.get.angle = 0;
					break;
				case GameMode.BACKGROUND:
					break;
				case GameMode.EXTRO:
					// CUTSCENE and BACKGROUND leave timeScale as it was.
					Time.timeScale = 1; //in case we came from GAMEOVER
					IngameGUI.get.StartCoroutine("DoExtro");
					break;
				case GameMode.GAMEOVER:
					Time.timeScale = 1;
					break;
			} //switch
		} //set
	}

	// REQUEST MISSION EVENT //
	public event MissionEventHandler MissionEvent;


	struct TimedEvent
	{
		public float time;
		public string name;
		public TimedEvent(float t, string n)
		{
			time = t;
			name = n;
		}
	}

	public void Awake ()
	{
		m_MissionName = "";
		instance = this;
		
		delayedEvents = new Queue ();
		firedEvents = new Hashtable ();
		timedEvents = new ArrayList ();
			
		if (MissionLoader.get != null) {
			MissionLoader.get.InstantiateMission ();
		}
	}

	void Start ()
	{
		// Resets values a previous scene may have left at 0 from the notebook or minimap modes.
		Time.timeScale = 1.0f;	//incase of some bug in the past
		Time.fixedDeltaTime = 0.02f;
		gameMode = GameMode.PLAYING;
		
		ConversationManager.get.ConversationEvent += new ConversationEventHandler (OnConversationEvent);
	}

	public void FireTimedMissionEvent (string name, float time)
	{
		timedEvents.Add (new TimedEvent (Time.time + time, name));
		// Drops the pending wake-up so the rescan below reschedules with the new event included;
		// this also cancels every other Invoke on this component.
		CancelInvoke ();
		DoFireTimedEvents ();
	}
	
	void DoFireTimedEvents ()
	{
		// 1e5 seconds is a sentinel far beyond any pending event; it is only used when at least
		// one event stays queued, so it never reaches Invoke.
		float next = 1e5f; //nothing more to schedule
		
		ArrayList newTimedEvents = new ArrayList ();
		ArrayList dueEvents = new ArrayList ();
		
		// Due events fire in list order once the list is replaced, so a handler that calls
		// FireTimedMissionEvent adds to the new list.
		foreach (TimedEvent e in timedEvents) {
			if (e.time <= Time.time)
				dueEvents.Add (e.name);
			else {
				next = Mathf.Min (next, e.time);
				newTimedEvents.Add (e);
			}
		}
		
		timedEvents = newTimedEvents;
		
		if (timedEvents.Count > 0) {
			// Schedules one wake-up at the earliest remaining time, e.g. events at 12s and 20s
			// with Time.time 10 wait 2s, then 8s more.
			Invoke ("DoFireTimedEvents", next - Time.time);
		}
		
		foreach (string name in dueEvents)
			FireMissionEvent (name);
	}

	public void FireMissionEvent (string name)
	{
		if (MissionEvent != null) {
			MissionEvent (this, name);
		}
		// Records the last fire time; firing the same name again overwrites it, and EventFired
		// only checks presence.
		firedEvents [name] = Time.time;
	}

	//after a conversation ends
	public void FireMissionEventDelayed (string name)
	{
		delayedEvents.Enqueue (name);
	}

	//returns whether the event has been fired already
	public bool EventFired (string name)
	{
		return firedEvents.Contains (name);
	}

	public void OnConversationEvent (object sender, ConversationEventArgs arg)
	{
		ConversationManager cm = sender as ConversationManager;
		if (cm == null) {
			return;
		}
		// Any event but talking or advancing the talk counts as a conversation end, so queued
		// events drain on playing, cutscene and similar notifications.
		if (arg.type != ConversationEventArgs.Type.talking && arg.type != ConversationEventArgs.Type.advanceTalk) { //we ended a conversation
			while (delayedEvents.Count > 0)
				FireMissionEvent (delayedEvents.Dequeue () as string);
		}
	}
}
