/*
 * An animation action that, in Done, turns the NPC left or right by degrees; any other direction
 * leaves the NPC as it is.
 */
using UnityEngine;

[AddComponentMenu("Action/Turn")]
public class TurnAction : AnimationAction
{
    public int degrees = 90;
    public TurnDirection turnDirection = TurnDirection.RIGHT;
    
    /**
	 * Default constructor
	 */
	public TurnAction(){}
	
	public override void Done(NPC npc)
	{
		switch(turnDirection)
		{
			case TurnDirection.RIGHT:
				npc.TurnRight(degrees);
				break;
			case TurnDirection.LEFT:
				npc.TurnLeft(degrees);
				break;
			default:
				break;
		}
	}
	
	public override string GetLabel(bool adv)
    {
    	// Gives "Turning RIGHT 90" in advanced mode, otherwise just "Turn".
    	return "Turn" + (adv ? "ing " + turnDirection.ToString() + " " + degrees : "");
    }
    
    public override string ToString()
	{
		return "TurnAction. Degrees: " + degrees + base.ToString();
	}
}
