/*
 * Turns the NPC toward the player or a chosen object each time Execute runs, and relies on
 * WaitForSignalAction to decide when the action ends.
 */
using UnityEngine;

[AddComponentMenu("Action/Aim")]
public class AimAction : WaitForSignalAction
{
    public bool lookAtPlayer = false;
    public GameObject lookAtObject = null;

    public AimAction()
        : base() { }

    public override bool Execute(NPC npc)
    {
        // base.Execute only starts the action on its first call and returns false, so the action
        // ends when Signal pops it from the queue.
        bool b = base.Execute(npc);

        if (lookAtPlayer)
            npc.transform.LookAt(PersPlayer.get.transform.position);
        else if (lookAtObject != null)
            npc.transform.LookAt(lookAtObject.transform.position);

        // Keeps only the yaw, so the NPC stays upright when LookAt aims it at a higher or lower
        // target.
        npc.transform.eulerAngles = new Vector3(0, npc.transform.eulerAngles.y, 0);
        return b;
    }

    public override string GetLabel(bool adv)
    {
        return "Aim" + (adv ? " at " + ((lookAtPlayer ? "Player" : (lookAtObject != null ? lookAtObject.name : "null"))) + " until \"" + signal + "\"" : "");
    }

    public override string ToString()
    {
        return "AimAction: " + signal + " lookAtPlayer" + lookAtPlayer;
    }
}
