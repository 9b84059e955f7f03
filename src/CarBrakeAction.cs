/*
 * Brakes the NPC from its speed to a stop at destination with constant deceleration, finishing
 * once the speed drops to 0 or below.
 */
using UnityEngine;

[AddComponentMenu("Action/Car Brake")]
public class CarBrakeAction : Action
{
    public Vector3 destination;
    public float speed;

    float currentSpeed;
    float deceleration;

    Vector3 lastDestination = new Vector3(0, 0, 0);
    Vector3 lastPosition;
    float lastSpeed = 0;
    float lastExecutionTime = 0;

    override public void StartAction(NPC npc)
    {
        base.StartAction(npc);
        // A speed of 0 means the NPC's walkSpeed.
        currentSpeed = speed != 0 ? speed : npc.walkSpeed;
        float distance = (npc.transform.position - destination).magnitude;
        float time = distance / (currentSpeed / 2);
        // The same timing as acceleration in reverse: a distance of 10 at speed 4 averages 2 per
        // second, so time is 5 and deceleration is 0.8 per second.
        deceleration = currentSpeed / time;

        npc.LookAt(destination);
    }

    override public bool Execute(NPC npc)
    {
        base.Execute(npc);
        // Moves before slowing, so the first frame still travels at the full starting speed.
        npc.transform.Translate(Vector3.forward * currentSpeed * Time.deltaTime);
        currentSpeed -= deceleration * Time.deltaTime;
        return (currentSpeed <= 0 && npc.PopQueue(this));
    }

    public override float GetExecutionTime(ref Vector3 position)
    {
        if (lastDestination != destination || lastPosition != position || lastSpeed != speed)
        {
            lastDestination = destination;
            lastPosition = position;
            lastSpeed = speed != 0 ? speed : ((NPC)owner).walkSpeed;

            float distance = (position - destination).magnitude;
            lastExecutionTime = distance / (lastSpeed / 2);
        }

        // Hands destination on as the start position for the next action's estimate.
        position = destination;
        return lastExecutionTime;        
    }  

    public override string GetLabel(bool adv)
    {
        return "Brake";
    }

    public override string ToString()
    {
        return "CarBrakeAction";
    }

    public override void DrawGizmo(ref Vector3 lastPoint, ref int stackNr)
    {
        DrawLine(lastPoint, destination, Color.red, 0);
        lastPoint = destination;
        stackNr = 0;
    }    
}
