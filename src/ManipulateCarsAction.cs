using UnityEngine;

/// <summary>
/// An action for manipulating cars.
/// </summary>
[AddComponentMenu("Action/Manipulate Cars")]
public class ManipulateCarsAction : Action
{
	/// <summary>
	/// The manipulation type.
	/// </summary>
	public ManipulateCarsActionType actionType = ManipulateCarsActionType.HIDE;

	/// <summary>
	/// Starts the action on the NPC.
	/// </summary>
	/// <param name="npc">The NPC executing this action.</param>
	public override void StartAction(NPC npc)
	{
		base.StartAction(npc);
		switch (actionType)
		{
			case ManipulateCarsActionType.SHOW:
				// Affects every CarDriving in the scene, not just cars near the NPC.
				foreach(CarDriving cd in FindObjectsOfType(typeof(CarDriving)))
				{
					foreach(Renderer r in cd.GetComponentsInChildren(typeof(Renderer)))
					{
						r.enabled = true;
					}
					// Disabling the CarDriving component as well as its renderers stops hidden
					// cars from driving while invisible.
					cd.enabled = true;
				}
				break;
			case ManipulateCarsActionType.HIDE:
				foreach(CarDriving cd in FindObjectsOfType(typeof(CarDriving)))
				{
					foreach(Renderer r in cd.GetComponentsInChildren(typeof(Renderer)))
					{
						r.enabled = false;
					}
					cd.enabled = false;
				}
				break;
			default:
				Debug.LogWarning("Unknows ManipulateCarsActionType: " + actionType, npc);
				break;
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
		return !adv ? "Manipulate Cars" : (actionType.ToString() + " cars");
	}

	public override string ToString()
	{
		return "ManipulateCarsAction. ActionType: " + actionType;
	}
}
