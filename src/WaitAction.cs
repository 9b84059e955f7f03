/*
 * Holds the queue for time seconds by making it the minActionTime; a time of -1 waits
 * indefinitely.
 */
using UnityEngine;

[AddComponentMenu("Action/Wait")]
public class WaitAction : Action
{
    public float time = -1;
    private float lastTime = 0;

    public WaitAction() 
        : base() 
    { 
    }

    public WaitAction(float time)
        : base()
    {
        this.time = time;
    }

    public override void StartAction(NPC npc)
    {
        base.StartAction(npc);
        minActionTime = time;
    }

    public override bool Execute(NPC npc)
    {
        base.Execute(npc);
        // With minActionTime at -1 the short-circuit skips PopQueue, so the action never finishes
        // on its own.
        return (minActionTime != -1 && npc.PopQueue(this));
    }

    public override float GetExecutionTime(ref Vector3 position)
    {
        // SetAllDirty runs only when time differs from the value seen on the previous call; a time
        // of -1 adds nothing to the estimate.
        if (time != lastTime)
        {
            lastTime = time;
            SetAllDirty();
        }

        return time != -1 ? time : 0.0f;
    }

    public override string GetLabel(bool adv)
    {
        return "Wait" + (time == -1 && !adv ? " indefinitely" : "") + (adv ? " " + time.ToString("0.##") + "s" : "");
    }

    public override string ToString()
    {
        return "WaitAction: Wait time: " + time;
    }
}
