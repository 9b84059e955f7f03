using UnityEngine;

[AddComponentMenu( "Mission Building/Action Point" )]
[RequireComponent( typeof( ActionZone ) )]
public class AUXActionPoint : MonoBehaviour {
	/// <summary>
	/// Offset from the zone's transform position, not rotated with it.
	/// </summary>
	public Vector3 position;				// Local position
	/// <summary>
	/// Facing angle in radians around Y; 0 faces +Z.
	/// </summary>
	public float rotation;

	public ActionSequence action;				// Action one may or shall do at this point
	/// <summary>
	/// ActionZone fills the lowest number first, so 0 is chosen before 3.
	/// </summary>
	public int priority;						// NPC that are assigned to zone go to the lower priority (0 bad 3 good...)
	public float averageTime = 10.0f;			// Average time one is assigned to
	/// <summary>
	/// Chance, from 0 to 1, that an NPC picked for this point actually takes it.
	/// </summary>
	public float probability = 0.25f;			// Probability of an npc finding anything for this point
	public Attributes requirements = new Attributes(); // Requirements an NPC need to navigate to this point
	public Attributes restrictions = new Attributes(); // Requirements an NPC may not have to navigate to this point
	
	/// <summary>
	/// Builds the runtime copy; it always starts unoccupied and with attributes collapsed.
	/// </summary>
	public ActionPoint GetActionPoint()
	{
		ActionPoint point = new ActionPoint();
		point.position = position;
		point.rotation = rotation;
		point.action = action;
		point.averageTime = averageTime;
		point.priority = priority;
		point.probability = probability;
		point.occupied = false;
		point.npc = null;
		point.requirements = requirements.Collapse();
		point.restrictions = restrictions.Collapse();
		return point;
	}
	
	[ContextMenu("Duplicate Point")]
	void DuplicatePoint()
	{
		AUXActionPoint point = gameObject.AddComponent( typeof( AUXActionPoint ) ) as AUXActionPoint;
		point.position = position;
		point.rotation = rotation;
		point.action = action;
		point.averageTime = averageTime;
		point.priority = priority;
		point.probability = probability;
		// The new point's own Attributes get the values, so editing one point leaves the other as it is.
		foreach( System.Reflection.FieldInfo f in typeof( Attributes ).GetFields() ) {
			f.SetValue( point.requirements, f.GetValue( requirements ) );
			f.SetValue( point.restrictions, f.GetValue( restrictions ) );
		}
	}
}
