/*
 * Fires a mission signal, starts an NPC conversation, or both, when the player's collider enters
 * or leaves this box trigger, depending on triggerType. Each entry or exit runs FireSignal and
 * FireNPC, which read the named global variable, apply the condition and the one-shot rule, and
 * report whether their action should happen. Start must run before these checks so that the
 * variable name carries the g_ prefix. In the editor, drawing the gizmo also snaps the trigger to
 * the ground.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Mission Building/Area Trigger")]
[RequireComponent (typeof (BoxCollider))]
public class AreaTrigger : MonoBehaviour {
    public AREA_TRIGGER_TYPE triggerType = AREA_TRIGGER_TYPE.ENTER;
    
    // Fields for NPC events
    public ConversationAgent npc;
    public AREA_TRIGGER_CONDITION condition = AREA_TRIGGER_CONDITION.NONE;
    
    // Fields for signal events
    public string signal = "";
    
    // Common fields
    public bool oneShot = true;
    public string variable = "";
    private bool bVariable; // caches the above
    
    private bool fired;
    
    private void OnTriggerEnter(Collider other) {
        // Only a collider carrying a PersPlayer component counts; other objects crossing the box
        // are ignored.
        if(triggerType == AREA_TRIGGER_TYPE.ENTER && other.GetComponent(typeof(PersPlayer)) != null) {
            // Both the NPC and the signal may fire on the same event, so both are checked before
            // fired is set.
            bool fireSignal = FireSignal();
            if(FireNPC()) {
                fired = true;
                npc.InitiateConversation(); // Or whatever is needed to start the conversation
            }
            if(fireSignal) {
                fired = true;
                MissionManager.get.FireMissionEvent(signal);
            }
        }
    }
    
    private void OnTriggerExit(Collider other) {
        // Mirrors OnTriggerEnter for EXIT triggers; fired is one shared flag, so with oneShot true
        // the trigger fires only once in total.
        if(triggerType == AREA_TRIGGER_TYPE.EXIT && other.GetComponent(typeof(PersPlayer)) != null) {
            bool fireSignal = FireSignal();
            if(FireNPC()) {
                fired = true;
                npc.InitiateConversation(); // Or whatever is needed to start the conversation
            }
            if(fireSignal) {
                fired = true;
                MissionManager.get.FireMissionEvent(signal);
            }
        }
    }
    
    /// <summary>
    /// Returns true when the condition holds, the trigger has not fired or may repeat, and npc has
    /// a dialogue; the caller then starts the conversation and sets fired.
    /// </summary>
    private bool FireNPC() {
        // Check against international variable
        foreach(DictionaryEntry globalVariable in ConversationManager.get.globalVariables) {
            // bVariable keeps its value from earlier calls when no global key matches; any nonzero
            // value counts as true. Each value must be a boxed float or the cast throws.
            if((string)globalVariable.Key == variable.ToLower())
                bVariable = ((float)globalVariable.Value) == 0 ? false : true;
        }
        // && binds tighter than ||, so this passes for NONE, for IF when the variable is true, or
        // for IF_NOT when it is false.
        if(condition == AREA_TRIGGER_CONDITION.NONE ||
            condition == AREA_TRIGGER_CONDITION.IF && bVariable ||
            condition == AREA_TRIGGER_CONDITION.IF_NOT && bVariable == false) {
            if(fired == false || oneShot == false) {
                if(npc != null) {
                    if(npc.dialogue != null)
                        return true;
                    else
                        Debug.LogWarning("NPC: " + npc.name + " has no valid conversations");
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Uses the same gate as FireNPC, but passes only when signal is non-empty.
    /// </summary>
    private bool FireSignal() {
        // Check against international variable
        foreach(DictionaryEntry globalVariable in ConversationManager.get.globalVariables) {
            if((string)globalVariable.Key == variable.ToLower())
                bVariable = ((float)globalVariable.Value) == 0 ? false : true;
        }
        if(condition == AREA_TRIGGER_CONDITION.NONE ||
            condition == AREA_TRIGGER_CONDITION.IF && bVariable ||
            condition == AREA_TRIGGER_CONDITION.IF_NOT && bVariable == false) {
            if(fired == false || oneShot == false) {
                if(signal != "") {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Turns "Door" into "g_door"; a name that already starts with g_ is left as is, and the
    /// lookups lowercase it anyway.
    /// </summary>
    public void Start() {
        // Add the prefix to the variable to match the namingconventions
        if(variable != "" && !variable.StartsWith("g_"))
            variable = "g_" + variable.ToLower();
    }
    
    // For developers - to easily locate and scale the trigger
    private void OnDrawGizmos() {
        // Get the collider size
        BoxCollider c = GetComponent(typeof(BoxCollider)) as BoxCollider;
        if(c) {
            Color myColor = Gizmos.color;
            Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.4f);
            Vector3 selectionSize = c.size;
            selectionSize.x = c.size.x;
            Vector3 scale = Vector3.one;
            // Uses the transform's position and rotation with unit scale, so the cube shows the
            // collider's size without the object's scale.
            Matrix4x4 cubeTransform = Matrix4x4.TRS(transform.position, transform.rotation,  scale);
            Gizmos.matrix = cubeTransform;
            Gizmos.DrawCube(Vector3.zero, selectionSize);
            Gizmos.color = myColor;
        }
        // This runs on every gizmo draw, so the trigger stays on the ground while it is moved in
        // the editor.
        SnapToGround();
    }
    
    [ContextMenu("Snap To Ground")]
    public virtual void SnapToGround() {
        Vector3 pos = transform.position;
        float groundY = pos.y;
        pos.y = 0;
        RaycastHit hit;
        // Casts down from 100 units above height zero against the ground layer only. At (5, 7, 3),
        // a hit at y 2 moves the trigger to (5, 2, 3); no hit leaves y at 7.
        if(Physics.Raycast(pos + Vector3.up * 100, Vector3.down, out hit, Mathf.Infinity, 1 << Utilities.groundLayer)) {
            groundY = hit.point.y;
        }
        pos.y = groundY;
        transform.position = pos;
    }
}
