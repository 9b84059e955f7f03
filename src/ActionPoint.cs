using UnityEngine;

/// <summary>
/// Runtime state of one slot in an ActionZone, built from an AUXActionPoint.
/// </summary>
public class ActionPoint {
	public Vector3 position;									// Local position
	public float rotation;
	
	public ActionSequence action;								// Action one may or shall do at this point
	public float averageTime;									// Average time one is assigned to
	public int priority;										// NPCs that are assigned to zone go to the lower priority (0 bad 3 good...)
	public float probability;									// Probability of an npc finding anything for this point
	/// <summary>
	/// Set together with npc when an NPC is assigned and cleared together in ActionZone.Leaving.
	/// </summary>
	public bool occupied;										// If the point is occupied
	public NPC npc;												// The NPC on this point
	public PersonAttributes requirements;						// Requirements an NPC need to navigate to this point
	public PersonAttributes restrictions;						// Requirements an NPC may not have to navigate to this point
	
	public override string ToString()
	{
		return string.Format("position: {0}, rotation: {1}, action: {2}, averageTime: {3}, priority: {4}, probability: {5}, occupied: {6}, npc: {7}, requirements: {8}, restrictions: {9}", position, rotation, action, averageTime, priority, probability, occupied, npc, requirements, restrictions);
	}
}
