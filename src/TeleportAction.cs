/*
 * Moves the NPC instantly to newPosition mapped through the NPC's TransformPoint and sets an
 * absolute rotation. GetExecutionTime and DrawGizmo report the same arrival point.
 */
using UnityEngine;

[AddComponentMenu("Action/Teleport")]
public class TeleportAction : Action
{
    public Vector3 newPosition;
    public Vector3 newRotation = new Vector3(0,0,0);

    public override void StartAction(NPC npc)
    {
        base.StartAction(npc);
        
        npc.transform.position = npc.TransformPoint(newPosition);
        
        // Each Euler angle must lie between 0 and 360 inclusive. (0,90,0) is applied, but
        // (0,-90,0) only logs a warning, and the position change above still takes effect.
        if(newRotation.x <= 360 && newRotation.y <= 360 && newRotation.z <= 360
        && newRotation.x >= 0 && newRotation.y >= 0 && newRotation.z >= 0)
        {
       		npc.transform.eulerAngles = newRotation;
       	}
       	else
       	{
       		Debug.LogWarning("Absolute angle must be between 0 and 360. Vector: " + newRotation, npc);
       	}
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
    public override float GetExecutionTime(ref Vector3 position)
	{
		// The preview position is the arrival point, transformed as StartAction and DrawGizmo do.
		position = owner.TransformPoint(newPosition);
		return 0;
    }
    
	public override string GetLabel(bool adv)
    {
    	return "Teleport" + (adv ? " to " + newPosition : "");
    }
    
    public override string ToString()
	{
		return "TeleportAction. Position: " + newPosition + ", rotation: " + newRotation;
	}

    /// <summary>
    /// Three nested spheres mark the departure and the arrival, joined by a grey line. lastPoint is
    /// moved to the arrival point, and stackNr is set to 0 for the arrival spheres and left at 1,
    /// so the following action's gizmo starts from there.
    /// </summary>
    public override void DrawGizmo(ref Vector3 lastPoint, ref int stackNr)
	{      
        DrawSphere(lastPoint, Color.white, 0.1f, stackNr, 0.8f);
        DrawSphere(lastPoint, Color.white, 0.2f, stackNr, 0.4f);
        DrawSphere(lastPoint, Color.white, 0.3f, stackNr, 0.15f);
        
		DrawLine(lastPoint, owner.TransformPoint(newPosition), Color.grey, stackNr + 1, 0.2f);
		lastPoint = owner.TransformPoint(newPosition);
		stackNr = 0;
		
        DrawSphere(owner.TransformPoint(newPosition), Color.white, 0.1f, stackNr, 0.8f);
        DrawSphere(owner.TransformPoint(newPosition), Color.white, 0.2f, stackNr, 0.4f);
        DrawSphere(owner.TransformPoint(newPosition), Color.white, 0.3f, stackNr, 0.15f);
        
		stackNr = 1;
    }
}
