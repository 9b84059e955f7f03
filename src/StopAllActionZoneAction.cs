/*
 * Tells the assigned zone to disband via DisbandAll when the action starts, then leaves the queue
 * in the same step; az must be assigned.
 */
using UnityEngine;

public class StopAllActionZoneAction : Action
{
	public ActionZone az;
    
    /**
	 * Default constructor
	 */
	public StopAllActionZoneAction(){}
	
	/**
	 * Convenience constructor
	 */
	public StopAllActionZoneAction(ActionZone az)
	{
		this.az = az;
	}
    
    public override void StartAction(NPC npc)
	{
	    base.StartAction(npc);
	    
	    az.DisbandAll();
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
    public override string ToString()
	{
		return "StopAllActionZoneAction: az: " + az;
	}
}
