/*
 * Drives one non-player character: each frame it fades its animation sound by camera distance,
 * recycles random walkers that stray too far from the player, and runs the head of an action
 * queue. Actions enter the queue from state changes, from the zone coroutines, or from relocation,
 * and they call back into this class to move, turn, find paths and pop themselves once their
 * minimum time has passed. Start must run before actualPosition or IsVisible are used, since it
 * picks the largest renderer and resolves currentNode. Relocation and destruction both end by
 * clearing the queue, so the started head action always gets its Done call.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Character/NPC")]
public class NPC : Timeline
{

	public SpriteName spriteName = SpriteName.none;
	
	
	// This queue contains actions the agent is in the process of and has to perform.
	private ArrayList actionQueue = new ArrayList();

	// Variables for culldown updates by target milestone
	private Vector3 targetPos;
    /// <summary>
    /// Time.time stays the same within a frame and Update stores it at its very end, so this is
    /// true only after this frame's Update has finished.
    /// </summary>
    public bool updatedThisFrame
    {
        get
        {
            return lastUpdate == Time.time;
        }
    }

    // Movement parameters 
    [HideInInspector]
	public float walkSpeed = 1.5f;
    [HideInInspector]
    public float runSpeed = 3.0f;

    private float lastUpdate = 0;

	/// <summary>
	/// Passed as-is to PathFinder.FindPath in GetPath to weight its path scoring.
	/// </summary>
	public Vector4 pathScoreFactor = new Vector4(0, 0, 0, 1);

	// Special movement for npcs
	[System.NonSerialized]
	public bool usesSpecialMovement = false;
	
	internal NavigationPath path = null;
    
    private AnimationController animationController;
    public AnimationController AnimationController
    {
        get
        {
            return animationController;
        }
    }
    
	private Transform _cachedTransform;
	/// <summary>
	/// Falls back to the live transform when read before Awake has filled the cache.
	/// </summary>
	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform)
			{
				return _cachedTransform;
			}
			return transform;
		}
	}
    /// <summary>
    /// Takes the horizontal centre of the largest renderer's bounds but the transform's height; it
    /// needs Start to have set largestRenderer first.
    /// </summary>
    public Vector3 actualPosition
    {
        get
        {
            Vector3 pos = largestRenderer.bounds.center;
            pos.y = cachedTransform.position.y;   
            return pos;
        }      
    }

	
	public bool isCutsceneCritical = false;
	
	
	[System.NonSerialized]
	public PersonAttributes attributes;


	[HideInInspector]
	public bool isAvailableForConversation = false;
	
	[HideInInspector]
	public bool randomWalker = false;
	
	[HideInInspector]
	public bool isBystander = false;

    [HideInInspector]
    public ActionZone currentZone;
	
	[HideInInspector]
    public SpawnArea spawnArea;
	
	
	private Renderer largestRenderer;

	// Used for stopping animations that change the renderer visibility
	public ArrayList deactivatedRenderes = new ArrayList();

	/// <summary>
	/// Start resolves this from the current position if nothing set it first; PseudoKill overwrites
	/// it with the node it moves to.
	/// </summary>
	public NavigationNode currentNode = null;
    
    private AudioSource sound = null;
    private float maxSoundVolume;

    private bool bFalse;

	
	/// <summary>
	/// Sets the transform cache before any Start runs, so that cachedTransform is ready for other
	/// components.
	/// </summary>
	public virtual void Awake()
	{
		this.path = null;
		this.currentNode = null;
        _cachedTransform = transform;
    }
	
	public override void Start()
	{
		base.Start();
        
        // Registration with SpriteManager and NPCManager happens before the collider and renderer
        // setup below.
        SpriteManager.get.GetSprite(spriteName).SpawnNPC(this);
        
		NPCManager.get.NPCCreated(this);

        // Get the animation controller for the sprite
        this.animationController = GetComponentInChildren(typeof(AnimationController)) as AnimationController;

        // Add collider
        CapsuleCollider collider = gameObject.AddComponent("CapsuleCollider") as CapsuleCollider;
        collider.center = new Vector3(0, 1, 0);
        collider.height = 2;
        
        // Cull down movement speed so npcs randomly veriate
        if (randomWalker)
        {
            // Each factor ranges from 0.9 to 1.1, so the default walk speed of 1.5 ends up between
            // 1.35 and 1.65.
            walkSpeed *= Random.Range(0.9f, 1.1f);
            runSpeed *= Random.Range(0.9f, 1.1f);
        }
        if (currentNode == null)
        {
            currentNode = PathFinder.get.GetNodeFromPosition(cachedTransform.position, false);
        }

        // Get largest renderer to test visibility
        foreach (Renderer renderer in GetComponentsInChildren(typeof(Renderer)))
        {
            if (largestRenderer)
            {
	            // Compares squared size diagonals; on a tie the renderer found first is kept.
	            if (renderer.bounds.size.sqrMagnitude <= largestRenderer.bounds.size.sqrMagnitude) continue;
            }
            largestRenderer = renderer;
        }
		
	}
    
    public override void HookUp()
    {
        MissionManager.get.MissionEvent += Signal;
    }
	
	// Update is called once per frame
	public virtual void Update()
	{
        // The volume eases toward the clip's own volume times the distance factor, but it drops to
        // zero at once when the factor is zero or less.
        if (sound)
        {
            float volume = GetAnimationSoundVolume();
            if (volume > 0)
            {
                sound.volume = Mathf.Lerp(sound.volume, maxSoundVolume * volume, Utilities.soundLerp);
            }
            else
            {
                sound.volume = 0;
            }
        }
        if (randomWalker)
        {
            // A random walker that strays beyond the manager's range is recycled: inside a zone
            // the whole zone is killed, and otherwise it is moved or destroyed by PseudoKill.
            if (Utilities.DistanceToPlayer2D(cachedTransform) > NPCManager.get.maxDistanceToPlayer)
            {
                if (currentZone != null)
                {
                    currentZone.KillAll();
                }
                else
                {
                    PseudoKill();
                }
            }
        }
        // lastUpdate is stored after the queue runs, so updatedThisFrame reads false while this
        // frame's actions are still executing.
        ExecuteQueue();
        lastUpdate = Time.time;
    }
    public bool IsVisible()
    {
        return largestRenderer && largestRenderer.enabled;
    }

    public void PlayAnimationSound(string animationName, bool loop)
    {		
        // Each sound gets its own game object, so replacing a sound destroys the old object and
        // not just the source.
        if (sound)
        {
            sound.Stop();
            Destroy(sound.gameObject);
        }
        sound = SoundManager.get.GetSoundByAnimation(AnimationController.GetClip(animationName), this);
		
		if(sound){ // add checking it it's not null
			sound.loop = loop;
	        // The volume the sound manager set becomes the ceiling that Update and the lines below
	        // scale by distance.
	        maxSoundVolume = sound.volume;
	        float volume = GetAnimationSoundVolume();
	        if (volume > 0)
	        {
	            sound.volume = Mathf.Lerp(sound.volume, maxSoundVolume * volume, Utilities.soundLerp);
	        }
	        else
	        {
	            sound.volume = 0;
	        }
	        sound.Play();
		}
    }
    public void StopAnimationSound()
    {
        if (sound)
        {
            sound.Stop();
            Destroy(sound.gameObject);
        }
    }
    private float GetAnimationSoundVolume()
    {
        // Distance is measured with both points passed through GetZeroPosition, between the main
        // camera and this NPC.
        float distance = (Utilities.GetZeroPosition(Camera.main.transform.position) - Utilities.GetZeroPosition(cachedTransform.position)).magnitude;
        if (distance < Utilities.minSoundRange)
        {
            return 1;
        }
        if (distance > Utilities.maxSoundRange)
        {
            return 0;
        }
        // Volume falls linearly over 5 units past minSoundRange: at minSoundRange + 2.5 it is 0.5.
        // Results of zero or less are treated as silence by the callers.
        return 1 - (distance - Utilities.minSoundRange) / 5;
    }

	/// <summary>
	/// Recycles every distant random walker onto a random inner node around the player's node.
	/// </summary>
	public static void MassPseudoKill()
	{
		NavigationNode node = PathFinder.get.GetNodeFromPosition(PersPlayer.get.transform.position);
        
        // The loop walks a copy because PseudoKill can fall through to Kill, which reports to
        // NPCManager.NPCDestroyed while the loop is still running.
        ArrayList temp = NPCManager.get.GetNPCs().Clone() as ArrayList;
        foreach (NPC npc in temp)
        {
            if (npc.randomWalker)
            {
                if (Utilities.DistanceToPlayer2D(npc.cachedTransform) > NPCManager.get.maxDistanceToPlayer)
                {
                    npc.PseudoKill(node.GetRandomInnerNode());
                }
            }

        }

	}

	public void PseudoKill()
    {
        // With no node given, a random outer node around the player's current node is used.
        PseudoKill(PersPlayer.get.currentNode.GetRandomOuterNode());
    }
	public void PseudoKill(NavigationNode newNode)
	{
		// The NPC is moved only when a node exists, the manager's Capacity is zero or more, and
		// the node lies inside this NPC's spawn area. Otherwise it is destroyed.
		if (newNode != null && NPCManager.get.Capacity() >= 0 && spawnArea.IsNodeInside(newNode))
		{
            // Stops any running zone coroutine and finishes the current action before teleporting,
            // so no old action keeps acting on the new position.
            StopAllCoroutines();
            ClearQueue();
            
            cachedTransform.position = newNode.RandomPoint();
            currentNode = newNode;
		
      		AddToQueue(new WanderAction());
		}
		else
		{
			Kill();
		}
	}
    
	public void Kill() {
        ClearQueue();
        // Unregistering comes before Destroy so the manager and mission events stop referring to
        // this NPC.
        Emancipate();
		Destroy(this.gameObject);
	}
	
	public virtual void Emancipate()
	{
		NPCManager.get.NPCDestroyed(this);
        MissionManager.get.MissionEvent -= Signal;
	}

	// Pop only when is done for some time without inturption
	public bool PopQueue(Action action)
	{
		// A StartTime of -1 means the action has not started yet, so it can't be popped.
		if (action.StartTime == -1)
		{
			return false;
		}
		if (actionQueue.Count != 0)
		{
			// The action is popped only once MinActionTime has passed since it started; Done runs
			// before it is removed from the queue.
			if (Time.time - action.StartTime >= action.MinActionTime)
			{
				action.Done(this);
				actionQueue.Remove(action);
				return true;
			}
		} else {
			Debug.LogError("Queue is empty. This is not supposed to happen. Who called this?");
		}
	    return false;
	}
	
	public void AddToQueue(Action action)
	{
        AddToQueue(action, false);
	}
    public void AddToQueue(Action action, bool priority)
    {
        // A priority action goes to the front unless the head is waiting on a timer. In that case
        // it is placed second, so the timed head is not displaced: a queue [A(waiting), B] plus
        // priority P becomes [A, P, B].
        if (priority && actionQueue.Count != 0)
        {
            if (((Action)actionQueue[0]).isWaitingForTimer())
            {
                actionQueue.Insert(1, action);
            }
            else
            {
                actionQueue.Insert(0, action);
            }
        }
        else
        {
            actionQueue.Add(action);
        }
    }

    public void ClearQueue()
    {
        // Only the head has been executed by ExecuteQueue, so it alone gets Done before the queue
        // is emptied. The path is dropped too.
        if (actionQueue.Count > 0)
        {
            Action action = (Action)actionQueue[0];
            action.Done(this);
        }
        actionQueue.Clear();
        path = null;
    }
    
    public override void ChangeState(string state)
    {
        ClearQueue();
        SetupState(state);
        Component[] actions = GetActions(state);
        // Element 0 of the state's action list is skipped; each later non-null component is reset
        // before it is queued, because these components are reused across state changes.
        for (int i = 1; i < actions.Length; i++)
        {
            if (actions[i] != null)
            {
                Action action = (Action)actions[i];
                action.Reset();
                actionQueue.Add(action);
            }
        }

    }
    
    public void ExecuteQueue()
    {
        if (actionQueue.Count <= 0)
        {
            return;
        }
        // Keeps running the current head for as long as its Execute returns true, so several
        // actions can finish in one frame. It stops as soon as the queue empties.
        while (((Action)actionQueue[0]).Execute(this))
        {
            if (actionQueue.Count <= 0)
            {
                return;
            }
        }
    }

    public void GetPath(Vector3 targetPoint)
    {
        // Disabling the component stops Update, and with it the queue, until OnPathFound turns it
        // back on. Here FindPath returns at once, so that happens within this call.
        enabled = false;
        path = null;
        OnPathFound(PathFinder.get.FindPath(cachedTransform.position, targetPoint, pathScoreFactor));
    }

    void OnPathFound(NavigationPath p)
    {
        enabled = true;
        if (p != null)
        {
            path = p;
            p.PostProcess(this);
        }
        else
        {
            Debug.LogWarning("NPC couldn't find path to target");
            // An NPC with no reachable target is recycled or destroyed rather than left standing.
            PseudoKill();
        }
    }

    private float lastDistance;
	private float PONR = 0;
    internal bool Move(bool run, float movementSpeed)
    {
        // Delegates to the path, which moves the transform; its return value is passed straight
        // back to the calling action.
        return (path.UpdatePosition(cachedTransform, movementSpeed));
    }

    private Vector3 moveVector;
    internal bool MoveStrait(Vector3 targetPoint, float movementSpeed)
    {
        // Moves along the direction fixed by SetMoveStraitDestination, at movementSpeed units per
        // second.
        cachedTransform.position += moveVector * (movementSpeed * Time.deltaTime);
        
        Vector4 newDistance = (Utilities.GetZeroPosition(targetPoint) - Utilities.GetZeroPosition(
		cachedTransform.position));

        // Arrival is reached within Utilities.walkPresision of the flattened target. lastDistance
        // is then reset to infinity, so the next straight move starts fresh.
        if (newDistance.magnitude < Utilities.walkPresision || ((newDistance.magnitude > lastDistance && lastDistance < PONR)))
        {
            lastDistance = float.PositiveInfinity;
            return true;
        }
        else
        {
            lastDistance = newDistance.magnitude;
        }
        return false;
    }

    internal void SetMoveStraitDestination(Vector3 targetPoint)
    {
        lastDistance = float.PositiveInfinity;

        // The direction is flattened and normalised once, so MoveStrait keeps the same heading
        // even if the target point moves.
        moveVector = (Utilities.GetZeroPosition(targetPoint) - Utilities.GetZeroPosition(cachedTransform.position)).normalized;
    }
    internal void TurnRight(float degrees)
    {
        Turn(degrees);
    }
    internal void TurnLeft(float degrees)
    {
        Turn(degrees * -1);
    }
    internal void Turn(float degrees)
    {
        cachedTransform.Rotate(0, degrees, 0);
    }
	
	public IEnumerator StartZoneSmoke(ActionZone az)
	{
	    // bFalse is never assigned in this class and stays false, so the yield below only turns
	    // these Start methods into iterators. Their bodies queue the animations and finish in the
	    // coroutine's first step.
	    AddToQueue(new AnimationAction("SmokeStart", false, true, false, 0));
	    AddToQueue(new AnimationAction("Smoke", true));
	    if (bFalse)
	    {
	        yield return 0;
	    }
	}
	
	public IEnumerator StopZoneSmoke(ActionZone az)
	{
	    // The stay lasts a random 90 to 110 percent of the zone's average time: an average of 10
	    // gives 9 to 11 seconds.
	    yield return new WaitForSeconds(Random.Range(az.GetAverageTime(this) * 0.9f, az.GetAverageTime(this) * 1.1f));
	    StopCoroutine("StartZoneSmoke");
	    AddToQueue(new AnimationAction("SmokeStop", true));
	    // Waits the full length of the stop clip before leaving the zone and going back to
	    // wandering.
	    float length = SpriteManager.get.GetAnimationClip("SmokeStop").length;
	    yield return new WaitForSeconds(length);
	    az.Leaving(this);
	    AddToQueue(new WanderAction());
	}
	
	
	public IEnumerator StartZoneTalk(ActionZone az)
	{
	    float time = 0;
		// Loops until stopped. Random.Range with integers excludes 8, so one of the eight clips is
		// picked, queued, and waited out for its own length before the next pick.
		while (true)
		{
    		switch(Random.Range(0,8))
    		{
    		    case 0:
    		        AddToQueue(new AnimationAction("Talk", true, false, true, 0.4f));
    		        time = SpriteManager.get.GetAnimationClip("Talk").length;
    		    break;
    		    case 1:
    		        AddToQueue(new AnimationAction("Talk1", true, false, true, 0.4f));
    		        time = SpriteManager.get.GetAnimationClip("Talk1").length;
    		    break;
    		    case 2:
    		        AddToQueue(new AnimationAction("Talk2", true, false, true, 0.4f));
    		        time = SpriteManager.get.GetAnimationClip("Talk2").length;
    		    break;
    		    case 3:
    		        AddToQueue(new AnimationAction("Talk3", true, false, true, 0.4f));
    		        time = SpriteManager.get.GetAnimationClip("Talk3").length;
    		    break;
    		    case 4:
    		        AddToQueue(new AnimationAction("Talk4", true, false, true, 0.4f));
    		        time = SpriteManager.get.GetAnimationClip("Talk4").length;
    		    break;
    		    case 5:
    		        AddToQueue(new AnimationAction("Talk5", true, false, true, 0.4f));
    		        time = SpriteManager.get.GetAnimationClip("Talk5").length;
    		    break;
    		    case 6:
    		        AddToQueue(new AnimationAction("Talk6", true, false, true, 0.4f));
                    time = SpriteManager.get.GetAnimationClip("Talk6").length;
    		    break;
                case 7:
                    AddToQueue(new AnimationAction("lookingAtWatch", true, false, true, 0.4f));
                    time = SpriteManager.get.GetAnimationClip("lookingAtWatch").length;
                break;
    		    default:
    		        Debug.LogWarning("Random talk out of range");
    		    break;
    		}
			yield return new WaitForSeconds(time);
		}
	}
	
	/// <summary>
	/// The other StopZone methods below follow this pattern: wait the randomised stay, stop the
	/// matching Start coroutine, leave the zone, then wander again.
	/// </summary>
	public IEnumerator StopZoneTalk(ActionZone az)
	{
	    yield return new WaitForSeconds(Random.Range(az.GetAverageTime(this) * 0.9f, az.GetAverageTime(this) * 1.1f));
	    StopCoroutine("StartZoneTalk");
	    az.Leaving(this);
	    AddToQueue(new WanderAction());
	}
	
	public IEnumerator StartZoneIdle(ActionZone az)
	{
	    AddToQueue(new AnimationAction("Idle2", true));
	    if (bFalse)
	    {
	        yield return 0;
	    }
	}
	
	public IEnumerator StopZoneIdle(ActionZone az)
	{
	    yield return new WaitForSeconds(Random.Range(az.GetAverageTime(this) * 0.9f, az.GetAverageTime(this) * 1.1f));
	    StopCoroutine("StartZoneIdle");
	    az.Leaving(this);
	    AddToQueue(new WanderAction());
	}
	
	public IEnumerator StartZoneGive(ActionZone az)
	{
	    AddToQueue(new AnimationAction("GivePlayer", true));
	    if (bFalse)
	    {
	        yield return 0;
	    }
	}
	
	public IEnumerator StopZoneGive(ActionZone az)
	{
	    yield return new WaitForSeconds(Random.Range(az.GetAverageTime(this) * 0.9f, az.GetAverageTime(this) * 1.1f));
	    StopCoroutine("StartZoneGive");
	    az.Leaving(this);
	    AddToQueue(new WanderAction());
	}
	
	public IEnumerator StartZoneNone(ActionZone az)
	{
	    if (bFalse)
	    {
	        yield return 0;
	    }
	}
	
	public IEnumerator StopZoneNone(ActionZone az)
	{
	    yield return new WaitForSeconds(Random.Range(az.GetAverageTime(this) * 0.9f, az.GetAverageTime(this) * 1.1f));
	    StopCoroutine("StartZoneNone");
	    az.Leaving(this);
	    AddToQueue(new WanderAction());
	}
	
	
	public Action GetNextAction()
	{
	    if (actionQueue.Count > 1)
	    {
	        return (Action)actionQueue[1];
	    }
	    return null;
	}
	
	public void LookAt(Vector3 point)
	{
		cachedTransform.LookAt(point);
		// Keeps only the yaw, so the NPC turns toward the point without tilting.
		cachedTransform.eulerAngles = new Vector3(0, cachedTransform.eulerAngles.y, 0);
	}
	
	public bool HasAll(PersonAttributes attributes)
	{
		// True when every bit asked for is already set: with attributes 0b101, asking 0b001 gives
		// 0b101 (true) and asking 0b010 gives 0b111 (false).
		if ((this.attributes | attributes) == this.attributes) {
			return true;
		}
		return false;
	}
	public bool HasAny(PersonAttributes attributes)
	{
		// True when at least one asked-for bit is set.
		if ((this.attributes & attributes) != 0) {
			return true;
		}
		return false;
	}

    public override void OnDrawGizmos()
    {
		Gizmos.DrawIcon(transform.position, "NPC.png");
        // Bounds are drawn only for a non-empty state name that this timeline actually has.
        if (HasState(currentState) && currentState!="" )
        {
            DrawBounds();
        }
        DrawActionGizmos();
    }
    void OnDrawGizmosSelected()
    {
        if (path != null)
        {
            path.Draw();
        }

    }
    UnityEngine.Object spriteManager = null;
    public void DrawBounds()
    {
        // The SpriteManager lookup is cached across gizmo redraws; the search runs again only
        // while none has been found.
        if (spriteManager == null)
        {
            spriteManager = FindObjectOfType(typeof(SpriteManager));
        }
        if (spriteManager != null)
        {
            foreach (SpriteManagerMesh mesh in ((SpriteManager)spriteManager).GetComponents(typeof(SpriteManagerMesh)))
            {
                if (mesh.spriteName == spriteName)
                {
                    if (mesh.mesh != null)
                    {
                        ArrayList renderers = Utilities.GetRenderers(mesh.mesh.gameObject);
                        if (renderers.Count > 0)
                        {
                            // Starts from the first renderer's bounds and grows them over all
                            // renderers. The box is drawn at the timeline's start position and
                            // direction.
                            Bounds bounds = ((Renderer)renderers[0]).bounds;

                            foreach (Renderer r in renderers)
                            {
                                bounds.Encapsulate(r.bounds);
                            }

                            Utilities.DrawWireCube(bounds, GetStartPosition(), GetStartDirection());
                        }
                        else
                        {
                            Debug.LogWarning("The mesh for " + spriteName + " doesn't contain any renderers");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("SpriteManagerMesh with name: " + spriteName + " found, but didn't have a mesh");
                    }
                    // Stops at the first mesh whose sprite name matches, whether or not it could
                    // be drawn.
                    return;
                }
            }
            Debug.LogWarning("No spriteManagerMesh with name: " + spriteName + " found");
        }
        else
        {
            Debug.LogWarning("SpriteManager not found");
        }
    }

    [ContextMenu("Debug to Console")]
    public void DebugToConsole()
    {
        Debug.Log(this);
        PrintActionQueue();
        if (path != null)
        {
            Debug.Log("NPC has path");
        }
    }
    
    [ContextMenu("Print Action Queue")]
    public void PrintActionQueue()
    {
        string result = "Action Queue:\n";
        foreach (Action action in actionQueue)
        {
            result += "\t[startTime: " + action.StartTime + "] " + action + "\n";
        }
        Debug.Log(result);
    }
    
    [ContextMenu("Snap To Ground")]
    public virtual void SnapToGround()
    {
        Vector3 pos = cachedTransform.position;
        float y = pos.y;
        pos.y = 0;
        RaycastHit hit;

        // Casts straight down from 100000 units above height zero, hitting only the ground layer
        // (shifting the layer index into a mask). If nothing is hit, the old height is kept.
        if (Physics.Raycast(pos + Vector3.up * 100000.0f, Vector3.down, out hit, float.PositiveInfinity, 1 << Utilities.groundLayer))
        {
            y = hit.point.y;
        }
        pos.y = y;
        cachedTransform.position = pos;
    }
    
    private void SnapAllToGround()
    {
        foreach (NPC npc in FindObjectsOfType(typeof(NPC)))
        {
            npc.SnapToGround();
        }
    }
    
    // Debug info
    public override string ToString()
    {
        return "NPC sprite: " + spriteName;
    }
    
    public void GetSubEditor(object o)
    {
        // Uses reflection to set the public field named editorType on the given object to the
        // NPCEditor type.
        o.GetType().GetField("editorType").SetValue(o, typeof(NPCEditor));
    }

    [ContextMenu("Convert to Conversation Agent")]
    public void ConvertToConversationAgent()
    {
        ConversationAgent convAgent = gameObject.AddComponent(typeof(ConversationAgent)) as ConversationAgent;
        convAgent.spriteName = this.spriteName;
        convAgent.walkSpeed = this.walkSpeed;
        convAgent.runSpeed = this.runSpeed;
        convAgent.pathScoreFactor = this.pathScoreFactor;
        convAgent.isCutsceneCritical = this.isCutsceneCritical;
        convAgent.drawInstantaneousComponents = this.drawInstantaneousComponents;
        // Clone copies each array shallowly: the new agent gets its own arrays, but they hold the
        // same state names and action components.
        convAgent._states = (string[])_states.Clone();
        convAgent._actionList0 = (MonoBehaviourExt[])_actionList0.Clone();
        convAgent._actionList1 = (MonoBehaviourExt[])_actionList1.Clone();
        convAgent._actionList2 = (MonoBehaviourExt[])_actionList2.Clone();
        convAgent._actionList3 = (MonoBehaviourExt[])_actionList3.Clone();
        convAgent._actionList4 = (MonoBehaviourExt[])_actionList4.Clone();
        convAgent._actionList5 = (MonoBehaviourExt[])_actionList5.Clone();
        convAgent._actionList6 = (MonoBehaviourExt[])_actionList6.Clone();
        convAgent._actionList7 = (MonoBehaviourExt[])_actionList7.Clone();
        convAgent._actionList8 = (MonoBehaviourExt[])_actionList8.Clone();
        convAgent._actionList9 = (MonoBehaviourExt[])_actionList9.Clone();
        convAgent._actionList10 = (MonoBehaviourExt[])_actionList10.Clone();
        convAgent._actionList11 = (MonoBehaviourExt[])_actionList11.Clone();
        convAgent._actionList12 = (MonoBehaviourExt[])_actionList12.Clone();
        convAgent._actionList13 = (MonoBehaviourExt[])_actionList13.Clone();
        convAgent._actionList14 = (MonoBehaviourExt[])_actionList14.Clone();
        convAgent._actionList15 = (MonoBehaviourExt[])_actionList15.Clone();
        convAgent._actionList16 = (MonoBehaviourExt[])_actionList16.Clone();
        convAgent._actionList17 = (MonoBehaviourExt[])_actionList17.Clone();
        convAgent._actionList18 = (MonoBehaviourExt[])_actionList18.Clone();
        convAgent._actionList19 = (MonoBehaviourExt[])_actionList19.Clone();
        // Removes this NPC at once, so only the new ConversationAgent is left on the game object.
        DestroyImmediate(this);
    }
}
