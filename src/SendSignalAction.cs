/*
 * Fires a mission event named signal through MissionManager as soon as the action starts, then
 * leaves the queue straight away.
 */
using UnityEngine;

[AddComponentMenu("Action/Send Signal")]
public class SendSignalAction : Action
{
    public string signal = "Signal";
    private string lastSignal = "";
    
    /**
	 * Default constructor
	 */
	public SendSignalAction(){}
	
	/**
	 * Convenience constructor
	 */
	public SendSignalAction(string signal)
	{
		this.signal = signal;
	}
	
    public override void StartAction(NPC npc)
	{
        base.StartAction(npc);
        
	    MissionManager.get.FireMissionEvent(signal);
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
    public override float GetExecutionTime(ref Vector3 position)
	{
		// lastSignal starts empty, so the first preview with a non-empty signal calls SetAllDirty
		// once, and so does any later preview after signal changes. Repeated calls with the same
		// value only return zero.
		if(lastSignal != signal)
		{
			lastSignal = signal;
			MonoBehaviourExt.SetAllDirty();
		}
		
		return 0;
    }
    
	public override string GetLabel(bool adv)
    {
    	return "Send " + (adv ? "\"" + signal + "\"" : "Signal");
    }
    
    public override string ToString()
	{
		return "SendSignalAction: " + signal;
	}
}
