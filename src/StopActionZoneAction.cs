/*
 * Picks the Stop coroutine that matches the zone's sequence for this NPC, starts it by name on the
 * NPC and pops at once. Unlike the start action, it leaves isCutsceneCritical untouched.
 */
using UnityEngine;

public class StopActionZoneAction : Action
{
	public ActionZone az;
    
    /**
	 * Default constructor
	 */
	public StopActionZoneAction(){}
	
	/**
	 * Convenience constructor
	 */
	public StopActionZoneAction(ActionZone az)
	{
		this.az = az;
	}
    
    public override void StartAction(NPC npc)
	{
	    base.StartAction(npc);
	    
	    // az must be set: GetAction is called on it directly here, and again in the default branch
	    // for the error text.
	    switch(az.GetAction(npc))
	    {
	    	case ActionSequence.TALK:
				npc.StartCoroutine("StopZoneTalk", az);
				break;
			case ActionSequence.SMOKE:
				npc.StartCoroutine("StopZoneSmoke", az);
				break;
			case ActionSequence.IDLE:
				npc.StartCoroutine("StopZoneIdle", az);
				break;
			case ActionSequence.GIVE:
				npc.StartCoroutine("StopZoneGive", az);
				break;
			case ActionSequence.NONE:
				npc.StartCoroutine("StopZoneNone", az);
				break;
	    	default:
				Debug.LogError("Unhandeled action " + az.GetAction(npc) + " in StopActionZoneAction", npc);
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
		return "StopActionZoneAction: Zone: " + az;
	}
}
