/*
 * Accelerates the NPC from rest toward destination, reaching its target speed as it covers the
 * distance, and finishes once that speed is reached.
 */
using UnityEngine;

[AddComponentMenu("Action/Car Accelerate")]
public class CarAccelerationAction : Action
{
    public Vector3 destination;
    public float speed;

    float currentSpeed;
    float acceleration;

    Vector3 lastDestination = new Vector3(0, 0, 0);
    Vector3 lastPosition;
    float lastSpeed = 0;
    float lastExecutionTime = 0;

    override public void StartAction(NPC npc)
    {
        base.StartAction(npc);
        speed = speed != 0 ? speed : npc.walkSpeed;
        currentSpeed = 0;
        float distance = (npc.transform.position - destination).magnitude;
        // Starting at 0 and rising evenly to speed, the average speed is speed/2: a distance of 10
        // at speed 4 gives a time of 5 and an acceleration of 0.8 per second.
        float time = distance / (speed / 2);
        acceleration = speed / time;

        npc.LookAt(destination);
    }

    override public bool Execute(NPC npc)
    {
        base.Execute(npc);
        currentSpeed += Mathf.Min(acceleration * Time.deltaTime, speed);
        npc.transform.Translate(Vector3.forward * currentSpeed * Time.deltaTime);
        // The short-circuit && calls PopQueue only once currentSpeed has reached speed.
        return (currentSpeed >= speed && npc.PopQueue(this));
    }

    public override float GetExecutionTime(ref Vector3 position)
    {
        // Recomputes only when destination, start position or speed differ from the last call; a
        // speed of 0 uses the owner's walkSpeed.
        if (lastDestination != destination || lastPosition != position || lastSpeed != speed)
        {
            lastDestination = destination;
            lastPosition = position;
            lastSpeed = speed != 0 ? speed : ((NPC)owner).walkSpeed;

            float distance = (position - destination).magnitude;
            lastExecutionTime = distance / (lastSpeed / 2);
        }

        // Moves the planning position to destination, so the next action's estimate starts where
        // this one ends.
        position = destination;
        return lastExecutionTime;        
    }  

    public override string GetLabel(bool adv)
    {
        return "Accelerate";
    }

    public override string ToString()
    {
        return "CarAccelerationAction";
    }  

    public override void DrawGizmo(ref Vector3 lastPoint, ref int stackNr)
    {
        DrawLine(lastPoint, destination, Color.red, 0);
        lastPoint = destination;
        stackNr = 0;
    }
}
