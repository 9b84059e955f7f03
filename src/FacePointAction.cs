using UnityEngine;

/// <summary>
/// An Action for setting the NPC's facing.
/// </summary>
[AddComponentMenu("Action/Face Point")]
public class FacePointAction : Action
{
	/// <summary>
	/// The point to face.
	/// </summary>
	public Vector3 point;
	
	/// <summary>
	/// Look at the Player.
	/// </summary>
	/// <remarks>If this is true, the point won't take affect.</remarks>
	public bool LookAtPlayer;

	public FacePointAction()
	{
		// The parameterless constructor defaults to facing the player; the point constructor
		// leaves LookAtPlayer false.
		LookAtPlayer = true;
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="FacePointAction"/> class.
	/// </summary>
	/// <param name="point">The point to face.</param>
	public FacePointAction(Vector3 point)
	{
		this.point = point;
	}

	/// <summary>
	/// Starts the action on the NPC.
	/// </summary>
	/// <param name="npc">The NPC executing this action.</param>
	public override void StartAction(NPC npc)
	{
		base.StartAction(npc);

		//face the point
		if (LookAtPlayer)
		{
			npc.transform.LookAt(PersPlayer.get.transform.position);
		}
		else
		{
			// point is a direction relative to the NPC, not a world position; (0,0,1) faces world
			// forward from wherever the NPC stands.
			npc.transform.LookAt(npc.transform.position + point);
		}
		// Keeps only the yaw so the NPC stays upright when the target is above or below it.
		npc.transform.eulerAngles = new Vector3(0f,npc.transform.eulerAngles.y,0f);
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
		return "Face " + (LookAtPlayer ? "Player" : "point");
	}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="FacePointAction"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="FacePointAction"/>.</returns>
	public override string ToString()
	{
		return "FaceAction. Point: " + point + ", LookAtPlayer: " + LookAtPlayer;
	}

	/// <summary>
	/// Render additional gizmos.
	/// </summary>
	/// <param name="lastPoint">Last point where the NPC was.</param>
	public override void DrawGizmo (ref Vector3 lastPoint, ref int stackNr)
	{
		if (!LookAtPlayer)
		{
			// Draws the facing direction as a 3-unit line from the previous path point, matching
			// point's use as a direction.
			DrawLine(lastPoint, lastPoint+point.normalized*3, Color.magenta, 0);
		}
	}
}
