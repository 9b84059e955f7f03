/*
 * Chooses which conversation script an NPC offers by testing each configured part's activation
 * variable against ConversationManager's global variables, then tags the game object
 * "Conversation" or "Untagged" to match. Awake collects the parts from the ten inspector slots.
 * Start registers the agent with NPCManager, subscribes to conversation events and runs the first
 * check, and every later event repeats that check. Emancipate undoes the registration and the
 * subscription.
 */
using UnityEngine;
using System.Collections;
using Dialogue;

[AddComponentMenu("Character/NPC (ConversationAgent)")]
public class ConversationAgent : NPC {

  public Alignment alignment;

  private static Color kLowLightNametagColor;
  private static Color kHighLightNametagColor;

  public bool isGrinding;

  private Script m_dialogue;

  /// <summary>
  /// Returns the conversation script of the last part whose activation variable is set,
  /// otherwise the first part that has no activation condition.
  /// </summary>
  public Script dialogue {
    // Parts are scanned in list order. A part with no condition is taken only if nothing has been
    // chosen yet, while a conditional part whose lowercased variable equals 1 overrides any
    // earlier pick. For example, with parts A (no condition), B ("g_met") and C ("g_quest"): both
    // variables at 1 gives C, only g_met gives B, and neither gives A.
    get {
      if (conversations.Count == 0) {
        return null;
      }
      Script returnConvo = null;

      foreach (ConversationPart part in conversations) {
        if (part.onlyActiveWhen == "" && returnConvo == null) {
          returnConvo = part.conversationScript;
        } else {
          foreach (DictionaryEntry de in ConversationManager.get.globalVariables) {
            if ((string)de.Key == part.onlyActiveWhen.ToLower() && (float)de.Value == 1f) {
              returnConvo = part.conversationScript;
              break;
            }
          }
        }
      }
      return returnConvo;
    }
    set {
      m_dialogue = value;
    }
  }
  private bool m_DialogueActive = true;

  /// <summary>
  ///  True when this agent currently has an active conversation.
  /// </summary>
  public bool dialogueActive {
    get {
      return m_DialogueActive;
    }
  }

  /// <summary>
  /// Use this for the postion you floor to turn and face for animations.
  /// </summary>
  public Vector3 chatSpot {
    get {
      Vector3 p = chest.position;
      // Scaling forward by (0, 0, 1.2) gives a local offset 1.2 units ahead of the chest, which is
      // then turned into world space.
      Vector3 dir = chest.TransformDirection(Vector3.Scale(Vector3.forward, new Vector3(0f, 0f, 1.2f)));
      p = p + dir;
      p.y = 0f;

      RaycastHit hitInfo;
      // The ray starts 10000 units above the flattened point and only hits layer 8 (mask 256). On
      // a miss the height stays 0.
      if (Physics.Raycast(p + (Vector3.up * 10000f), Vector3.down, out hitInfo, Mathf.Infinity, 256)) {
        p.y = hitInfo.point.y;
      }
      return p;
    }
  }

  public Transform chest {
    get {
      // The chest is found at a fixed bone path under the transform of the child
      // AnimationController. If that bone is missing, an error is logged and null is returned.
      Transform masterMover = this.GetComponentInChildren(typeof(AnimationController)).transform;
      if (masterMover == null) {
        Debug.LogError("Could not find a master mover in: " + spriteName, this);
      }

      Transform t = masterMover.Find("Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3");
      if (t == null) {
        Debug.LogError("Could not find the 'Spine_3' bone in: " + spriteName, this);
      }
      return t;
    }
  }

  public Vector3 position {
    get {
      return this.transform.position;
    }
  }

  public ArrayList conversations = new ArrayList();

  public int cameraAngleFlags = 0xFFFF;

  public float xScale = 1f;

  public string npcName = "<Unnamed>";

  public AUXConversationPart conversationPartI;
  public AUXConversationPart conversationPartII;
  public AUXConversationPart conversationPartIII;
  public AUXConversationPart conversationPartIV;
  public AUXConversationPart conversationPartV;
  public AUXConversationPart conversationPartVI;
  public AUXConversationPart conversationPartVII;
  public AUXConversationPart conversationPartVIII;
  public AUXConversationPart conversationPartIX;
  public AUXConversationPart conversationPartX;

  private ConversationEventHandler eventHandler;

  public override void Awake() {
    base.Awake();
    BuildConversationArray(); // needs to be in Awake to work properly!
  }

  public override void Start() {
    base.Start();
    NPCManager.get.CACreated(this);

    // The handler is kept in a field so Emancipate can unsubscribe it. The direct CheckActive call
    // sets the tag without waiting for the first event.
    eventHandler = new ConversationEventHandler(OnConversationEvent);
    ConversationManager.get.ConversationEvent += eventHandler;
    CheckActive(ConversationManager.get.globalVariables);
    SnapToGround();
  }

  #region Conversation parts

  /// Collects the assigned conversation parts and prefixes their activation variables with "g_".
  public void BuildConversationArray() {
    conversations.Clear();
    if (conversationPartI.conversationScript != null) {
      conversations.Add(conversationPartI.ToConversationPart());
    }
    if (conversationPartII.conversationScript != null) {
      conversations.Add(conversationPartII.ToConversationPart());
    }
    if (conversationPartIII.conversationScript != null) {
      conversations.Add(conversationPartIII.ToConversationPart());
    }
    if (conversationPartIV.conversationScript != null) {
      conversations.Add(conversationPartIV.ToConversationPart());
    }
    if (conversationPartV.conversationScript != null) {
      conversations.Add(conversationPartV.ToConversationPart());
    }
    if (conversationPartVI.conversationScript != null) {
      conversations.Add(conversationPartVI.ToConversationPart());
    }
    if (conversationPartVII.conversationScript != null) {
      conversations.Add(conversationPartVII.ToConversationPart());
    }
    if (conversationPartVIII.conversationScript != null) {
      conversations.Add(conversationPartVIII.ToConversationPart());
    }
    if (conversationPartIX.conversationScript != null) {
      conversations.Add(conversationPartIX.ToConversationPart());
    }
    if (conversationPartX.conversationScript != null) {
      conversations.Add(conversationPartX.ToConversationPart());
    }

    // Conditions are turned into global names, so "met" becomes "g_met" and "g_met" is left as it
    // is. Null or empty conditions stay unconditional.
    foreach (ConversationPart part in conversations) {
      if (part.onlyActiveWhen != null && part.onlyActiveWhen != "" && !part.onlyActiveWhen.StartsWith("g_")) {
        part.onlyActiveWhen = "g_" + part.onlyActiveWhen;
      }
    }
  }
  /// <summary>
  /// Parts added here skip the "g_" prefixing, so their condition must already name the global
  /// variable. The tag is refreshed at once.
  /// </summary>
  public void AddConversation(ConversationPart cp) {
    conversations.Add(cp);
    CheckActive(ConversationManager.get.globalVariables);
  }

  public void OnConversationEvent(object sender, ConversationEventArgs arg) {
    ConversationManager cm = sender as ConversationManager;
    if (cm == null) {
      return;
    }

    CheckActive(cm.globalVariables);
  }

  #endregion
  #region Conversation and Missions status checking

  /// <summary>
  /// Handles all checks as well at UpdateActiveStatus()
  /// </summary>
  private void CheckActive(Hashtable vars) {
    if (dialogue != null) {
      m_DialogueActive = true;
    } else {
      m_DialogueActive = false;
    }
    UpdateActiveStatus();
  }

  /// <summary>
  /// Handles the status tags for the player
  /// </summary>
  private void UpdateActiveStatus() {
    // Only these two tags are ever set, so any other tag on this object is overwritten at each
    // check.
    if (m_DialogueActive) {
      gameObject.tag = "Conversation";
    } else {
      gameObject.tag = "Untagged";
    }
  }
  #endregion
  public override void SnapToGround() {
    base.SnapToGround();
    // The sprite check runs only when the name has changed since the last check. Because the
    // tracker starts at averageMan, an agent still set to averageMan is not checked.
    if (m_editorLastSpriteName != spriteName) {
      VerifySpriteName();
      m_editorLastSpriteName = spriteName;
    }
  }

  void VerifySpriteName() {
    // Returns early if any sprite manager in the scene already uses this name; otherwise it
    // gathers the non-negative names that do exist.
    Hashtable availableNames = new Hashtable();
    foreach (SpriteManagerMesh spriteManager in FindObjectsOfType(typeof(SpriteManagerMesh))) {
      if (spriteManager.spriteName == spriteName) {
        return;
      }
      if (spriteManager.spriteName >= 0) {
        availableNames[spriteManager.spriteName] = spriteManager.spriteName;
      }
    }

    // Steps down to the nearest lower name that exists. With the name at 7 and managers offering 3
    // and 5, it tries 6 and stops at 5. If nothing lower exists, it stops at 0.
    int nextHighest = (int)spriteName - 1;
    while (!availableNames.Contains((SpriteName)nextHighest)) {
      if (nextHighest <= 0) {
        break;
      }
      nextHighest--;
    }

    Debug.LogError(string.Format("There is no sprite named {0}. Using {1} instead. Please check the sprite manager to see which are available.", spriteName, ((SpriteName)nextHighest)), this);
    spriteName = (SpriteName)nextHighest;

  }

  SpriteName m_editorLastSpriteName = SpriteName.averageMan;

  /// <summary>
  /// Debug usage for when people get demomed.
  /// </summary>
  [ContextMenu("Fix Layers")]
  void FixLayers() {
    // Reapplies the tag on every agent in the scene from its stored active flag, without
    // recomputing that flag.
    foreach (ConversationAgent ca in FindObjectsOfType(typeof(ConversationAgent))) {
      ca.UpdateActiveStatus();
    }
  }

  public void InitiateConversation() {
    this.AddToQueue(new TalkToPlayerAction(), true);
  }

  /// <summary>
  /// Reads the global "g_&lt;object name&gt;_trust" variable through Utilities.FormatVarName. A
  /// missing variable counts as 0.
  /// </summary>
  public int GetTrust() {
    object obj = ConversationManager.get.globalVariables[
      Utilities.FormatVarName("g_" + this.name + "_trust")];
    if (obj != null) {
      // The stored value is unboxed as a float, then truncated, so 3.7 becomes 3 and -2.5 becomes
      // -2.
      return (int)(float)obj;
    }
    return 0;
  }

  #region INoticesEmancipation interface implementation
  public override void Emancipate() {
    base.Emancipate();
    NPCManager.get.CADestroyed(this);
    ConversationManager.get.ConversationEvent -= eventHandler;
  }
  #endregion
}
