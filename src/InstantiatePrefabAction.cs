using UnityEngine;

/// <summary>
/// An Action for showing a prefab in the scene
/// </summary>
[AddComponentMenu("Action/Instantiate Prefab")]
public class InstantiatePrefabAction : Action
{
	public GameObject prefab;
	public Vector3 position;
	
	/// <summary>
	/// Starts the action on the NPC.
	/// </summary>
	/// <param name="npc">The NPC executing this action.</param>
	public override void StartAction(NPC npc)
	{
		base.StartAction(npc);
		if (prefab != null)
		{
			// Spawned at the world position with no rotation and not parented to the NPC; nothing
			// here destroys it.
			Instantiate(prefab, position, Quaternion.identity);
		}
	}
	
	/// <summary>
	/// Executes the action.
	/// </summary>
	/// <remarks>Is executed several times a second until the action's time is over.</remarks>
	/// <param name="npc">The NPC executing this action.</param>
	public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		return npc.PopQueue(this);
	}
	
	/// <summary>
	/// Gets the label for the action to be displayed in the ActionsList.
	/// </summary>
	/// <param name="adv">If true, outputs an advanced label.</param>
	public override string GetLabel(bool adv)
	{
		// Shows the prefab name only in the advanced label and falls back to " Prefab" when no
		// prefab is set.
		return "Instantiate" + (!adv || prefab == null ? " Prefab" : (prefab.name));
	}
	
	public override string ToString ()
	{
		return "InstantiatePrefabAction: Prefab: " + (prefab != null ? prefab.name : "Null" );
	}
}
