/*
 * Marks the NPC as cutscene-critical and asks the zone which sequence applies to this NPC. It then
 * starts the matching coroutine on the NPC by name and leaves the queue at once while that
 * coroutine runs on its own.
 */
using UnityEngine;

public class StartActionZoneAction : Action
{
	public ActionZone az;
    
    /**
	 * Default constructor
	 */
	public StartActionZoneAction(){}
	
	/**
	 * Convenience constructor
	 */
	public StartActionZoneAction(ActionZone az)
	{
		this.az = az;
	}
    
    public override void StartAction(NPC npc)
	{
	    base.StartAction(npc);
	    
	    npc.isCutsceneCritical = true;
	    	    
	    // Each coroutine is looked up by its string name on the NPC, so renaming those methods
	    // breaks the link without a compile error. An unknown sequence only logs an error.
	    switch(az.GetAction(npc))
	    {
	    	case ActionSequence.TALK:
				npc.StartCoroutine("StartZoneTalk", az);
				break;
			case ActionSequence.SMOKE:
				npc.StartCoroutine("StartZoneSmoke", az);
				break;
			case ActionSequence.IDLE:
				npc.StartCoroutine("StartZoneIdle", az);
				break;
			case ActionSequence.GIVE:
				npc.StartCoroutine("StartZoneGive", az);
				break;
			case ActionSequence.NONE:
				npc.StartCoroutine("StartZoneNone", az);
				break;
	    	default:
				Debug.LogError("Unhandeled action " + az.GetAction(npc) + " in StartActionZoneAction", this);
				break;
	    }
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
    public override string ToString()
	{
		return "StartActionZoneAction: Zone: " + az;
	}
}
