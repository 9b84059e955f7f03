/*
 * Drives the conversation camera from the conversation manager's events. On talking it shows an
 * establishing angle, on each advanceTalk it picks the next angle from lookup tables indexed by
 * the current angle and schedules cuts with Invoke, and on cutscene or playing it disables itself.
 * Each angle is an offset in a frame centred between the NPC's chest and the player, turned to
 * face from the NPC toward the player and mirrored by the agent's xScale. In the editor a GUI
 * window edits per-agent angle flags and xScale, and SaveInfo stores those edits by hierarchy path
 * so they can be written back once play stops.
 */
using UnityEngine;
using System.Collections;

public class DialogueCamera : GUIBehaviour
{
	/// <summary>
	/// One camera setup in the frame built by ShowAngle: position and lookAt are offsets whose z
	/// axis points from the NPC toward the player, fov is in degrees, and playerShot centres the
	/// frame at the player's height instead of the NPC chest's.
	/// </summary>
	[System.Serializable]
	public class PositionAndTarget
	{
		public Vector3 position;
		public Vector3 lookAt;
		public float fov = 40;
		public bool playerShot;
		
		public PositionAndTarget(Vector3 _pos, Vector3 _lookAt)
		{
			lookAt = _lookAt;
			position = _pos;
		}
		
		/// <summary>
		/// Copy constructor, so ShowAngle can scale a copy without altering the setup stored on the
		/// component.
		/// </summary>
		public PositionAndTarget(PositionAndTarget src)
		{
			lookAt = src.lookAt;
			position = src.position;
			fov = src.fov;
			playerShot = src.playerShot;
		}
	}

	/// <summary>
	/// Holds angle flag and xScale edits keyed by the agent's full hierarchy path; a later save for
	/// the same path overwrites the earlier one.
	/// </summary>
	struct SaveInfo
	{
		float xScale ;
		int flags;
		string path;

		static System.Collections.Hashtable s_SavedInfo = new System.Collections.Hashtable();
	
		/// <summary>
		/// Finds each saved path with GameObject.Find, logs and skips entries whose object or
		/// ConversationAgent is missing, copies the values over, then clears the table, which also
		/// drops the skipped entries.
		/// </summary>
		public static void Apply()
		{
			foreach(SaveInfo si in s_SavedInfo.Values)
			{
				Debug.Log("Applying to " + si.path);
				GameObject go = GameObject.Find(si.path);
				if (!go)
				{
					Debug.Log("Unable to find " + si.path);
					continue;
				}
				
				ConversationAgent agent = go.GetComponent(typeof(ConversationAgent)) as ConversationAgent;
				if (!agent)
				{
					Debug.Log(si.path +" Doesn't have a conversationAgent");
					continue;
				}
				
				agent.xScale = si.xScale;
				agent.cameraAngleFlags = si.flags;
			}
			s_SavedInfo.Clear();

		}
		
		/// <summary>
		/// The path is built by prepending each ancestor's name, e.g. agent Guard under Town gives
		/// "Guard/", then "Town/Guard/", and finally "/Town/Guard".
		/// </summary>
		public static void Save(ConversationAgent ca)
		{
			Transform tr = ca.transform;
			string fullName = "";
			while(tr != null)
			{
				fullName = tr.name + "/" + fullName;
				tr = tr.parent;
			}
			
			fullName = "/" + fullName.Substring(0, fullName.Length -1); // to get rid of the trailing slash
			
			
			SaveInfo info = new SaveInfo() ;
			info.path = fullName;
			info.flags = ca.cameraAngleFlags;
			info.xScale  = ca.xScale;
			s_SavedInfo[fullName] = info;
		}

	}
	
	
	/// <summary>
	/// Each value indexes positions and the three sequence arrays and also names a bit of
	/// cameraAngleFlags; preEstablish and establish both resolve to the establish setup.
	/// </summary>
	public enum CameraPositions
	{
		none = -1,
		preEstablish = 0,
		establish = 1,
		ots = 2,
		revOts = 3,
		ots2 = 4,
		revOts2 = 5,
		medium = 6,
		revMedium = 7,
		close = 8,
		revClose = 9,
	}
	
	/// <summary>
	/// Button labels for enum values 1 to 9, read in DoGUI at index value minus one.
	/// </summary>
	private static string[] cameraNames = new string[]
	{
		"establish",
		"OverShoulder",
		"Rev OverShoulder",
		"OverShoulderNear",
		"Rev OverShoulderNear",
		"Medium",
		"Rev Medium",
		"Close",
		"Rev Close",
		
	};
	
	public CameraPositions testPosition = CameraPositions.none;
	private const float kTimeFromClickToReactionShot = 0f;
	private const float defaultReadingSpeed = 0.5f;
	/// <summary>
	/// Bounds in seconds for how long DoSwitchNpc holds the NPC shot before cutting back.
	/// </summary>
	private const float kMinReadingTime = 3;
	private const float kMaxReadingTime = 10;
	
	/// <summary>
	/// Maps the current angle to the one after it, e.g. ots (2) gives revOts and revOts (3) gives
	/// ots2; the chain tightens tier by tier and ends by alternating close and revClose.
	/// </summary>
	private CameraPositions[] advanceSequence = 
	{
		CameraPositions.establish,
		CameraPositions.ots,
		CameraPositions.revOts,
		CameraPositions.ots2,
		CameraPositions.revOts2,
		
		CameraPositions.medium,
		CameraPositions.revMedium,
		
		CameraPositions.close,
		CameraPositions.revClose,
		
		CameraPositions.close
	};
	
	/// <summary>
	/// Maps the current angle to the forward shot of the same or next tier: a forward shot maps to
	/// itself and a reverse shot moves up, e.g. revOts (3) gives ots2 and revMedium (7) gives
	/// close.
	/// </summary>
	private CameraPositions[] switchSequence = 
	{
		CameraPositions.establish,
		CameraPositions.ots,
		CameraPositions.ots,
		CameraPositions.ots2,
		CameraPositions.ots2,
		
		CameraPositions.medium,
		CameraPositions.medium,
		
		CameraPositions.close,
		CameraPositions.close,
		CameraPositions.close,
		CameraPositions.close
	};
	
	
	/// <summary>
	/// Fallback chain for FindValidShot: forward shots step to the next forward tier and reverse
	/// shots to the next reverse tier, while close and revClose wrap back to ots and revOts.
	/// </summary>
	private CameraPositions[] validateSequence = 
	{
		CameraPositions.establish,
			CameraPositions.ots,
			CameraPositions.ots2,
			CameraPositions.revOts2,
			CameraPositions.medium,
			CameraPositions.revMedium,
			CameraPositions.close,
			CameraPositions.revClose,
			CameraPositions.ots,
			CameraPositions.revOts
	};
	
	/// <summary>
	/// -1 marks that no advance click has been timed yet; speakLength and readingSpeed feed the
	/// estimate in OnConversationEvent.
	/// </summary>
	private  float lastClickTime = -1f;
	private float speakLength = 0;
	private float readingSpeed = 1;

	/// <summary>
	/// positions is indexed by enum value, so both index 0 and 1 hold the establish setup;
	/// ShowAngle depends on this array having been built here.
	/// </summary>
	void Start () 
	{
		ConversationManager.get.ConversationEvent += OnConversationEvent;
		positions = new PositionAndTarget[] 
		{	establish,
			establish,
			ots,
			revOts,
			ots2,
			revOts2,
			medium,
			revMedium,
			close,
			revClose
		};
	}
	
	public PositionAndTarget establish, ots, revOts, ots2, revOts2, medium, revMedium, close, revClose;
	PositionAndTarget[] positions;
	
	/// <summary>
	/// nextShot is set before each Invoke and read by the invoked method; lastNpc tells a repeat
	/// speaker from a new one.
	/// </summary>
	CameraPositions currentAngle = CameraPositions.preEstablish;
	CameraPositions nextShot;
	NPC lastNpc = null;
	
	/// <summary>
	/// Example: NPC chest at (0,1.5,0) and player at (0,1.7,4) give centre (0,1.6,2), lowered to
	/// 1.5 for an NPC shot; the direction is +z, so rotation is identity and an offset of (1,0,-1)
	/// puts the camera at (1,1.5,1).
	/// </summary>
	public void ShowAngle(ConversationAgent npc, Transform pc, CameraPositions position)
	{	
	 
		// we have to generate a new posAndTarget so that we do not change the 
		// original.		
		PositionAndTarget info = new PositionAndTarget(positions[(int)position]);
		// A negative xScale mirrors the shot across the line between the two characters, and its
		// size widens or narrows the offset.
		info.position.x *= npc.xScale;
		info.lookAt.x *= npc.xScale;
		
		currentAngle = position;
		Vector3 center = (npc.chest.position + pc.position)*0.5f;

		Debug.DrawLine(pc.position, pc.position);
		Debug.DrawLine(pc.position, pc.position + Vector3.up, Color.blue);
		Debug.DrawLine(pc.position, pc.position + Vector3.up, Color.green);

		if (info.playerShot)
			center.y = pc.position.y;
		else
			center.y = npc.chest.position.y;

		Vector3 forwardDirection = pc.position - npc.chest.position;
		// Dropping the height difference keeps the frame level, so the rotation is a yaw only.
		forwardDirection.y = 0;
		Quaternion rotation = Quaternion.LookRotation(forwardDirection, Vector3.up); 
		
		transform.position = center + rotation * info.position;
		transform.LookAt(center + rotation * info.lookAt);
		
		camera.fieldOfView = info.fov;
	}
	
	/// <summary>
	/// In the editor a chosen test angle is reapplied every frame, overriding any scheduled cut
	/// until it is set back to none.
	/// </summary>
	public void Update()
	{
		if (Application.isEditor && testPosition != CameraPositions.none)
		{
			ShowAngle(ConversationManager.get.npc, PersPlayer.get.chest, testPosition);
		}
	}
	
	/// <summary>
	/// Runs in the editor while not playing, which is where edits saved during play are written
	/// back to scene objects.
	/// </summary>
	public void OnDrawGizmos()
	{
		if (Application.isPlaying == false)
		{
			SaveInfo.Apply();
		}
	}

	/// <summary>
	/// Returns false without drawing unless the editor is playing with this component enabled and a
	/// conversation running; any flag or xScale change is saved for the current agent.
	/// </summary>
	public override bool DoGUI (Event e)
	{
		if (!Application.isEditor || !enabled || 
			!Application.isPlaying || 
		    ConversationManager.get == null || 
			!ConversationManager.get.isRunning)
			return false;
		
		ConversationAgent npc = ConversationManager.get.npc;
		
		bool changed = false;
		
		
		Vector2 size = new Vector2(Screen.width - 200, 410);
		if (GUILayout.BeginFixedWindow(size, "Camera setups"))
		{
		
			// Nine rows cover angles 1 to 9. Row i toggles the flag bit of enum value i+1, and
			// its preview button selects that value.
			for (int i =0; i<9; i++)
			{
				GUILayout.Horizontal();
				// Row 0 reads bit 1 (value 2), which is establish; the matching bit is cleared and
				// then set again from the toggle.
				isAvailable = (npc.cameraAngleFlags & (1 << (i+1))) != 0;
				if (GUILayout.ToggleButton(ref isAvailable))
				{
					npc.cameraAngleFlags = (npc.cameraAngleFlags & ~(1<<(i+1))) | (isAvailable ? (1<<(i+1)) : 0);
					
					changed = true;
				}
				
				if (GUILayout.ActionButton(cameraNames[i], GUI.skin.button, GUILayout.Width(150)))
					testPosition = (CameraPositions)(i+1);
				
				GUILayout.End();
			}
			
			
			GUILayout.Horizontal();
			// The toggle shows whether xScale is negative, and flipping it negates xScale while
			// keeping its size.
			mirror = npc.xScale < 0;
			if (GUILayout.ToggleButton(ref mirror, "mirror"))
			{
				npc.xScale *= -1;
				changed = true;
			}
			
			// Each slider keeps the sign, so the size stays between 0.5 and 2 on either side.
			if (npc.xScale > 0)
			{
				if (GUILayout.HorizontalSlider(ref npc.xScale, 0.5f, 2))
					changed = true;
			}
			else
			{
				if (GUILayout.HorizontalSlider(ref npc.xScale, -0.5f, -2))
					changed = true;
			}
			GUILayout.End();
		

		}
		GUILayout.EndWindow();
		
		if (changed)
			SaveInfo.Save(npc);

		return true;
		
	}
	
	/// <summary>
	/// Shared scratch values for the ref toggles, rewritten from the agent before each use.
	/// </summary>
	private static bool isAvailable = false;
	private static bool mirror;
	
	/// <summary>
	/// Walks validateSequence until an enabled angle is found. After a full cycle back to the start,
	/// or as many steps as there are angles, it returns the start, even if that angle is disabled.
	/// </summary>
	CameraPositions FindValidShot(CameraPositions pos)
	{
		CameraPositions initialPos = pos;
		
		ConversationAgent npc = ConversationManager.get.npc;
		for (int i = 0; i < validateSequence.Length; i++)
		{
			if ((npc.cameraAngleFlags & (1<<(int)pos)) != 0)
				return pos;
			
			// The current angle's value is the index, e.g. revMedium (7) falls back to revClose.
			pos = validateSequence[(int)pos];
			if (initialPos == pos)
				return pos;
		}
		return initialPos;
	}
	/// <summary>
	/// For a repeat speaker, nextShot becomes the next valid angle. If the current tier's forward
	/// shot is a player shot, DoSwitchNpc cuts at once and then schedules a cut back; otherwise
	/// DoSwitchPlayer cuts after 1.5 seconds. CancelInvoke first drops any pending cut.
	/// </summary>
	void SwitchSameNpc()
	{
		if (positions[(int)switchSequence[(int)currentAngle]].playerShot)
		{	
			nextShot = FindValidShot(advanceSequence[(int)currentAngle]);
			
			CancelInvoke();
			Invoke("DoSwitchNpc", kTimeFromClickToReactionShot);
		}
		else
		{

			nextShot = FindValidShot(advanceSequence[(int)currentAngle]);
			
			CancelInvoke();
			Invoke("DoSwitchPlayer", 1.5f);
		}

	}
	
	/// <summary>
	/// A new speaker gets the current tier's forward shot at once, with any pending cut cancelled.
	/// </summary>
	void SwitchNewNpc()
	{
		CancelInvoke();
		ShowAngle(ConversationManager.get.npc, PersPlayer.get.chest, FindValidShot(switchSequence[(int)currentAngle]));
	}
	
	/// <summary>
	/// Schedules a cut only when the current tier's forward shot is not already a player shot.
	/// </summary>
	void SwitchToPlayer(float inHowLong)
	{
		if (positions[(int)switchSequence[(int)currentAngle]].playerShot == false)
		{
			nextShot = FindValidShot(advanceSequence[(int)currentAngle]);
			
			CancelInvoke();
			Invoke("DoSwitchPlayer", inHowLong);
		}
	}
	
	void DoSwitchNpc()
	{

		ShowAngle(ConversationManager.get.npc, PersPlayer.get.chest, nextShot);
		// Example: speakLength 8 at readingSpeed 1 holds for 4 s, while 30 would give 15 and is
		// clamped to 10. The clamped value replaces speakLength, so the next reading-speed
		// estimate divides this value.
		speakLength = Mathf.Clamp(speakLength/readingSpeed/2, kMinReadingTime, kMaxReadingTime);

		SwitchToPlayer(speakLength);
	}
	
	void DoSwitchPlayer()
	{
		ShowAngle(ConversationManager.get.npc, PersPlayer.get.chest, nextShot);
	}
	
	public void OnConversationEvent(System.Object sender, ConversationEventArgs arg)
	{
		ConversationManager cm = sender as ConversationManager;
		// Events from any sender other than a ConversationManager, or with no NPC or a grinding
		// NPC, leave the camera untouched.
		if (cm == null || cm.npc == null || cm.npc.isGrinding)
			return;
		
		switch (arg.type)
		{
			case ConversationEventArgs.Type.talking:
				enabled = true;
				
				lastClickTime = -1f;
				ShowAngle(cm.npc,PersPlayer.get.chest, FindValidShot(CameraPositions.preEstablish));
				// 10 is bits 1 and 3, so those two layers are hidden during talk; the cutscene and
				// playing case turns them back on.
				camera.cullingMask &= ~10;
				break;
			case ConversationEventArgs.Type.cutscene:
			case ConversationEventArgs.Type.playing:
				camera.cullingMask |= 10;
				CancelInvoke();
				testPosition = CameraPositions.none;
				enabled = false;
				break;
			case ConversationEventArgs.Type.advanceTalk:
				
				// The first advance after talking has no earlier click, so reading speed is only
				// measured from the second advance; e.g. speakLength 4 and 2 seconds between
				// clicks give 2.
				if (lastClickTime != -1)
				{
					readingSpeed = speakLength / (Time.time - lastClickTime);
			
				}
				
				lastClickTime = Time.time;
				
				speakLength = ConversationManager.get.npc.AnimationController.GetSpeakLength();
				// A repeat speaker follows the advance chain, while a different one gets its
				// tier's forward shot immediately.
				if (cm.npc == lastNpc)
				{
					SwitchSameNpc();
				}
				else
				{
					SwitchNewNpc();
				}
				lastNpc = cm.npc as NPC;
				break;
		}
	}
	
}
