/*
 * Spawns a rigidbody prefab at a named locator on the NPC and pushes it with a randomised force,
 * optionally destroying it after lifetime seconds, then finishes at once.
 */
using UnityEngine;

[AddComponentMenu("Action/Create Physics Object Action")]
public class CreatePhysicsObjectAction : Action
{
    public Rigidbody objectPrefab;
    public string locator;
    public Vector3 startPositionOffset;
    public Vector3 direction;
    public Vector3 randomDirection;
    public float force;
    public float randomForce;
    public float lifetime = 0;

    public override void StartAction(NPC npc)
    {
        base.StartAction(npc);

        if (objectPrefab != null)
        {
            Transform locatorTransform = Utilities.FindTransformByName(npc.transform, locator);
            // If the locator is not found, startPositionOffset is used as a world position.
            Rigidbody objectInstance = Instantiate(objectPrefab, locatorTransform != null ? locatorTransform.position + startPositionOffset : startPositionOffset, Quaternion.identity) as Rigidbody;
            if (lifetime > 0)
                Destroy(objectInstance.gameObject, lifetime);

            // Each axis varies by up to plus or minus its randomDirection value and is added after
            // normalising, so it also changes how hard the object is pushed.
            Vector3 rndDir = new Vector3(randomDirection.x * Random.Range(-1f, 1f), randomDirection.y * Random.Range(-1f, 1f), randomDirection.z * Random.Range(-1f, 1f));
            // Example: force 10 and randomForce 2 give a scale between 8 and 12 on the combined
            // direction.
            objectInstance.AddForce((direction.normalized + rndDir) * (force + randomForce * Random.Range(-1f, 1f)));
        }
        else
            Debug.LogWarning("No object prefab supplied in CreatePhysicsObjectAction on " + npc.name);
    }

    public override bool Execute(NPC npc)
    {
        base.Execute(npc);
        return npc.PopQueue(this);
    }

    public override float GetExecutionTime(ref Vector3 position) { return 0.0f; }

    public override string GetLabel(bool adv)
    {
        return "Create Phycsics " + (adv && objectPrefab != null ? objectPrefab.name : "Object");
    }

    public override string ToString()
    {
        return "CreatePhysicsObjectAction: " + (objectPrefab != null ? objectPrefab.name : "null");
    }

    public override void DrawGizmo(ref Vector3 lastPoint, ref int stackNr)
    {
        // The preview starts from lastPoint when a locator is named and from the world origin
        // otherwise, and draws 5 units along direction; lastPoint is left unchanged.
        Vector3 startPos = (locator != "") ? lastPoint : new Vector3(0, 0, 0);
        DrawLine(startPos + startPositionOffset, startPos + startPositionOffset + direction.normalized * 5, Color.green, 0);        
    }
}
