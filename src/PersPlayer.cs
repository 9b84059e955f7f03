/*
 * Controls the one player character. It finds itself through a lazily looked-up singleton, spawns
 * a sprite chosen by gender in Start, and caches the animation controller, sounds and child
 * renderers there. SetTarget builds a navigation path to a point or to an NPC's chat spot, and
 * Update advances the character along it. When the path finishes, SetState switches to IDLE, or to
 * TALK if an NPC was the target. SetState changes animation, footstep sounds, speed and the note
 * props together. Start must run before SetState, because SetState uses the controller and sounds
 * that Start sets.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Character/Player")]
public class PersPlayer : MonoBehaviour {

    public SpriteName femaleSpriteName = SpriteName.femalePlayer;
    public SpriteName maleSpriteName = SpriteName.malePlayer;
	
	public float kWalkSpeed = 2f;
	public float kRunSpeed = 3f;
	
	private static PersPlayer instance;
    private WalkCostFactors walkScoreFactor;
    /// <summary>
    /// Starts at zero. SpawnSprite overwrites this field and walkScoreFactor with the spawned
    /// sprite's cost factors when the sprite is found.
    /// </summary>
    private WalkCostFactors runScoreFactor = (WalkCostFactors)Vector4.zero;
	private AnimationController animationController;
	private Vector3 targetPosition;
    private ConversationAgent targetNpc;
    private NavigationPath path;
    private float currentSpeed = 0f;

    [System.NonSerialized]
    public bool abortConversation = true;
	
	[HideInInspector]
	public string walkAnimation = "Walk";
	[HideInInspector]
	public string runAnimation = "Run_Fast";
	[HideInInspector]
	public string idleAnimation = "Idle2";
	[HideInInspector]
	public string talkAnimation = "TakeNotesIdle";
	[HideInInspector]
	public string takeQuoteAnimation = "TakeNotes";
	private AudioSource walkSound;
	private AudioSource runSound;
	
	public NavigationNode currentNode;
	
	/// <summary>
	/// Awake normally sets instance. This lookup only runs when the property is read before Awake,
	/// or after instance is lost, and it logs an error if the scene has no player.
	/// </summary>
	public static PersPlayer get{
		get{
			if (instance==null){
				instance = (PersPlayer) GameObject.FindObjectOfType(typeof(PersPlayer));
				if (instance == null){
					Debug.LogError("Could not locate a PersPlayer object. You have to have exactly one player in the scene.");
				}
			}
			return instance;
		}
	}
	
	public float speed{
		get {return currentSpeed;}
	}
	
	public AnimationController AnimationController{
		get {return animationController;}
	}

    private PlayerState state = PlayerState.IDLE;
    private Renderer noteBlock;
    private Renderer notePen;
    private Renderer largestRenderer;
	
    private bool disabled = false;
    public bool Disabled{
        get {return disabled;}
        set{
            disabled = value;
            if (value) SetState(PlayerState.IDLE);
        }
    }
    
    public string firstname = "";
    public string lastname = "";
    public bool male = true;
	public float level = 0;
	public float israeliAlignment = 0;
	public float palestinianAlignment = 0;

    private Transform _cachedTransform;
    /// <summary>
    /// Falls back to the live transform until Awake has cached it.
    /// </summary>
    public Transform cachedTransform{
        get {
            if (_cachedTransform) return _cachedTransform;
            return transform;
        }
    }
	
	void Awake(){
		instance = this;
		_cachedTransform = transform;
        
        // A box 2 units tall, centred 1 unit up, spans from the character's origin at y 0 up to y
        // 2.
        BoxCollider bc = gameObject.AddComponent("BoxCollider") as BoxCollider;
        bc.center = new Vector3(0f, 1f, 0f);
        bc.size   = new Vector3(0.8f, 2f, 0.8f);
        
	}
	
    private bool start = true;
	void Start () {
		// With a mission loader the gender comes from the current profile. Without one, the
		// inspector's level and alignment values are copied into the conversation globals instead.
		if (MissionLoader.get!=null) male = MissionLoader.get.currentProfile.male;
		else {
			ConversationManager.get.globalVariables["g_player_level"] = level;
			ConversationManager.get.globalVariables["g_israeli_alignment"] = israeliAlignment;
			ConversationManager.get.globalVariables["g_palestinian_alignment"] = palestinianAlignment;
		}
		// Runs before the child lookups below, so anything it adds under this object is included
		// in them.
		SpawnSprite();
		animationController = GetComponentInChildren(typeof(AnimationController)) as AnimationController;
        currentNode = PathFinder.get.GetNodeFromPosition(cachedTransform.position);
		
        // Matches by exact object name. If several renderers share a name, the last one found
        // wins.
        foreach (Renderer renderer in GetComponentsInChildren(typeof(Renderer))){
            if (renderer.name=="NoteBlock") noteBlock = renderer;
            if (renderer.name=="Pen")    notePen   = renderer;
        }
        
        // Keeps the renderer whose bounds have the longest diagonal, compared as squared sizes. On
        // a tie the earlier renderer stays, and IsVisible and isVisible use the result.
        foreach (Renderer renderer in GetComponentsInChildren(typeof(Renderer))){
            if (largestRenderer){
                if (renderer.bounds.size.sqrMagnitude > largestRenderer.bounds.size.sqrMagnitude)
                    largestRenderer = renderer;
            } else {
                largestRenderer = renderer;
            }
        }
        
		// The male and female avatar flags are always written as a 1/0 pair, so exactly one of
		// them is set.
		if (male){
			firstname = "Diwan";
			lastname  = "Massoud";
			ConversationManager.get.globalVariables[Utilities.FormatVarName("g_maleAvatar")] = 1.0f;
			ConversationManager.get.globalVariables[Utilities.FormatVarName("g_femaleAvatar")] = 0.0f;
		}else {
			firstname = "Hannah";
			lastname  = "Weissman";
			ConversationManager.get.globalVariables[Utilities.FormatVarName("g_maleAvatar")] = 0.0f;
			ConversationManager.get.globalVariables[Utilities.FormatVarName("g_femaleAvatar")] = 1.0f;
		}
        
        PersCamera persCamera = Camera.main.GetComponent(typeof(PersCamera)) as PersCamera;
        persCamera.FollowObject(gameObject);
        
        walkSound = SoundManager.get.GetSound("PlayerWalk", gameObject);
        runSound = SoundManager.get.GetSound("PlayerRun", gameObject);
        
		// Needs animationController, walkSound and runSound, which are all assigned above.
		SetState(PlayerState.IDLE);
	}
	
	void Update(){
        #region Start
        // Runs once, on the first Update after Start: it starts the idle animation, loads dialog
        // scripts and fires the mission start event.
        if (start){
            start = false;
            animationController.Play("Idle2");
            
            LocalizationManager.get.LoadDialogScripts();
            MissionManager.get.FireMissionEvent("s_MissionStart");
        }
        #endregion Start
        // UpdatePosition moves the transform at currentSpeed. When it returns true the move ends,
        // and the state becomes TALK if an NPC was targeted, otherwise IDLE. Both of those states
        // clear path.
        if (path!=null && path.UpdatePosition(cachedTransform, currentSpeed)){
            SetState(targetNpc==null?PlayerState.IDLE:PlayerState.TALK);
        }
	}
    
    /// <summary>
    /// Null-checked form. The isVisible property below assumes Start found at least one renderer.
    /// </summary>
    public bool IsVisible(){ return largestRenderer && largestRenderer.enabled; }
    public bool isVisible{
        get {return largestRenderer.enabled;}
        set {largestRenderer.enabled = value;}
    }
    
    /// <summary>
    /// Searches for the bone on every read, under the AnimationController's transform. It logs an
    /// error and returns null when the controller or the bone is missing.
    /// </summary>
    public Transform chest{
        get {
            Component controller = GetComponentInChildren(typeof(AnimationController));
            Transform masterMover = controller ? controller.transform : null;
            if (masterMover==null){
                Debug.LogError("Could not find a master mover in: "+(male?maleSpriteName:femaleSpriteName), this);
                return null;
            }
            Transform chest = masterMover.Find("Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3");
            if (chest==null){
                Debug.LogError("Could not find the 'Spine_3' bone in: "+(male?maleSpriteName:femaleSpriteName), this);
            }
            
            return chest;
        }
    }
    
	/// <summary>
	/// Each animation is blended in only if it is not already playing, so repeated calls don't
	/// restart it. The state is recorded last, after all side effects.
	/// </summary>
	public void SetState(PlayerState state){
		switch(state){
		case PlayerState.WALK:
			if (!animationController.IsPlaying(walkAnimation)){
				animationController.Blend(walkAnimation, 0.2f, true);
                walkSound.Play();
                runSound.Stop();
            }
			currentSpeed = kWalkSpeed;
			break;
		case PlayerState.RUN:
			if (!animationController.IsPlaying(runAnimation)){
				animationController.Blend(runAnimation, 0.2f, true);
                walkSound.Stop();
                runSound.Play();
			}
			currentSpeed = kRunSpeed;
			break;
        // Clears path, so Update stops moving the player. currentSpeed keeps its last value, which
        // the point overload of SetTarget uses to choose run or walk cost factors.
        case PlayerState.IDLE:
            if (!animationController.IsPlaying(idleAnimation)){
                animationController.Blend(idleAnimation, 0.2f, true);
            }
            walkSound.Stop();
            runSound.Stop();
            path = null;
            
            HideQuoteProps();
            break;
        // Needs targetNpc to be set. The player is snapped to the chat spot and turned to face the
        // NPC, with the look target's height flattened so the character only turns around the
        // vertical axis.
        case PlayerState.TALK:
            if (!animationController.IsPlaying(talkAnimation)){
                animationController.Play(talkAnimation, true);
            }
            path = null;
            walkSound.Stop();
            runSound.Stop();
			
            ShowQuoteProps();
			
            cachedTransform.position = targetNpc.chatSpot;
            Vector3 target = targetNpc.position;
            target.y = cachedTransform.position.y;
            cachedTransform.LookAt(target);
            
			ConversationManager.get.EnterConversation(targetNpc);
			
            break;
		}
		this.state = state;
	}
    
	/// <summary>
	/// If no sprite matches the name, the error is logged and both cost factors keep their previous
	/// values.
	/// </summary>
	private void SpawnSprite(){
		SpriteManagerMesh prefab = SpriteManager.get.GetSprite(male?maleSpriteName:femaleSpriteName);
		if (prefab==null){
			Debug.LogError(string.Format("Could not find a character sprite named {0}", male?maleSpriteName:femaleSpriteName), this);
		}else {
			prefab.SpawnPC(this);
            walkScoreFactor = prefab.costFactors;
            runScoreFactor  = prefab.costFactors;
		}
	}
	
	/// <summary>
	/// Clears any NPC target, so finishing this path leads to IDLE. The method sets no state or
	/// speed itself, and movement uses whatever currentSpeed was last set.
	/// </summary>
	public void SetTarget(Vector3 target){
        targetPosition = target;
        targetNpc = null;
        // A target within 0.1 units counts as already reached.
        if (Vector3.Distance(targetPosition, cachedTransform.position)<0.1f){
            SetState(PlayerState.IDLE);
            return;
        }
        // A target with no navigation node there leaves the player idle instead of pathing.
        if (PathFinder.get.GetNodeFromPosition(target, true)!=null){
            // Run cost factors are used only when the current speed equals kRunSpeed exactly;
            // otherwise the walk factors apply.
            path = PathFinder.get.FindPath(cachedTransform.position, targetPosition, (Vector4)(currentSpeed==kRunSpeed?runScoreFactor:walkScoreFactor));
            path.PostProcess(this);
        } else {
            // Walking to a position probably means the player clicked on something the player 
            // couldn't walk on.
            SetState(PlayerState.IDLE);
        }
    }
	
    /// <summary>
    /// Returns true when the player is already at the chat spot and TALK has been entered.
    /// Otherwise it starts a path with zero cost factors and returns false, and Update enters TALK
    /// when that path ends.
    /// </summary>
    public bool SetTarget(ConversationAgent npc){
        targetPosition = npc.chatSpot;
        targetNpc = npc;
        if (Vector3.Distance(targetPosition, cachedTransform.position)<0.1f){
            SetState(PlayerState.TALK);
            return true;
        }
        path = PathFinder.get.FindPath(cachedTransform.position, targetPosition, Vector4.zero);
        path.PostProcess(this);
        return false;
    }
    
    /// <summary>
    /// Coroutine that repeats while the talk loop is playing: it blends in the note-taking
    /// animation over 0.4 s, waits that clip's length, then restarts the talk loop. It ends at the
    /// first check where the talk animation is not playing.
    /// </summary>
    public IEnumerator PlayTakeQuote(){
        while (AnimationController.IsPlaying(talkAnimation)){
            animationController.Blend(takeQuoteAnimation, 0.4f);
            yield return new WaitForSeconds(animationController.currentLength);
            animationController.Play(talkAnimation, true);
        }
    }
    
    public void ShowQuoteProps(){
        if (noteBlock) noteBlock.enabled = true;
        if (notePen)   notePen.enabled = true;
    }
    
    public void HideQuoteProps(){
        if (noteBlock) noteBlock.enabled = false;
        if (notePen)   notePen.enabled   = false;
    }
    
    void OnDrawGizmos(){
        Gizmos.DrawIcon(transform.position, "Player.png");
    }
    
    /// <summary>
    /// The current node is drawn in black, its inner spawn nodes in red and its outer spawn nodes
    /// in green.
    /// </summary>
    void OnDrawGizmosSelected(){
        if (path!=null) path.Draw();
        if (Application.isPlaying && currentNode!=null){
            currentNode.Draw(0.9f, Color.black);
            foreach (NavigationNode node in currentNode.GetInnerSpawnNodes()){
                node.Draw(0.9f, Color.red);
            }
            foreach (NavigationNode node in currentNode.GetOuterSpawnNodes()){
                node.Draw(0.9f, Color.green);
            }
        }
    }
    
    /// <summary>
    /// Returns false only if the player is already talking. Otherwise the player ends in TALK,
    /// either through SetTarget or through the SetState call that follows it.
    /// </summary>
    public bool TryToStartConversation(ConversationAgent npc){
        if (state!=PlayerState.TALK){
            if (!SetTarget(npc)){
                SetState(PlayerState.TALK);
            }
            return true;  
        }
        return false;
    }
    
    public bool IsTalking(){
        if (state==PlayerState.TALK) return true;
        return false;
    }
	
	/// <summary>
	/// Casts straight down from 1000 units above, hitting only the ground layer. If nothing is hit,
	/// the position is written back unchanged.
	/// </summary>
	public void SnapToGround(){
        Vector3 pos = transform.position;
        RaycastHit raycastHit;
        if (Physics.Raycast(pos+Vector3.up*1000.0f, Vector3.down, out raycastHit, float.PositiveInfinity, 1 << Utilities.groundLayer)){
            pos.y = raycastHit.point.y;
        }
        transform.position = pos;
	}
}
