using UnityEngine;
using System;

[AddComponentMenu("Action/Manipulate Player")]
public class ManipulatePlayerAction : Action
{
	/// <summary>
	/// The type of player manipulation performed.
	/// </summary>
	public PlayerManipulationType actionType;
	
	/// <summary>
	/// The target point of the action.
	/// </summary>
	public Vector3 point;
	
	/// <summary>
	/// If the player runs to the target point.
	/// </summary>
	public bool run;
	
	/// <summary>
	/// Apply a new rotation to the player?
	/// </summary>
	public bool applyRotation;
	
	/// <summary>
	/// The new point the players looks at
	/// </summary>
	public Vector3 facePoint;
	
	/// <summary>
	/// New male texture
	/// </summary>
	public Texture newTextureMale;
	
	/// <summary>
	/// New female texture
	/// </summary>
	public Texture newTextureFemale;
	
	/// <summary>
	/// Object tag holding texture y'all
	/// </summary>
	public TextureTag objectTag;
	
	/// <summary>
	/// Starts the action on the NPC.
	/// </summary>
	/// <param name="npc">The NPC executing this action.</param>
	public override void StartAction(NPC npc)
	{
		base.StartAction(npc);
		
		switch(actionType)
		{
		case PlayerManipulationType.TELEPORT:
			// Order matters: move, snap to ground, reset state, then re-resolve the path node from
			// the snapped position.
			PersPlayer.get.transform.position = point;
			PersPlayer.get.SnapToGround();
			PersPlayer.get.SetState(PlayerState.IDLE);
			PersPlayer.get.currentNode = PathFinder.get.GetNodeFromPosition(PersPlayer.get.transform.position);
			// Clears existing NPCs and repopulates around the new location.
			NPC.MassPseudoKill();
			NPCManager.get.PopulateWorld(0.5f);
			break;
		case PlayerManipulationType.WALK_TO:
			if (run) { PersPlayer.get.SetState(PlayerState.RUN); }
			else { PersPlayer.get.SetState(PlayerState.WALK); }
			PersPlayer.get.SetTarget(point);
			break;
		case PlayerManipulationType.DEACTIVATE:
			PersPlayer.get.Disabled = true;
			break;
		case PlayerManipulationType.ACTIVATE:
			PersPlayer.get.Disabled = false;
			break;
		case PlayerManipulationType.SHOW:
			PersPlayer.get.isVisible = true;
			// The visibility flag is set at once, while the actual show or hide is queued as an
			// ObjectAction on this NPC.
			npc.AddToQueue(new ObjectAction(ObjectActionType.SHOW, PersPlayer.get.gameObject), true);
			break;
		case PlayerManipulationType.HIDE:
			PersPlayer.get.isVisible = false;
			npc.AddToQueue(new ObjectAction(ObjectActionType.HIDE, PersPlayer.get.gameObject), true);
			break;
		case PlayerManipulationType.CHANGE_TEXTURE:
			GameObject playerBody = Utilities.GetObjectByTag(PersPlayer.get.gameObject, objectTag.ToString());
			if (playerBody != null)
			{
				ChangePlayerTexture(playerBody);
			}
			else
			{
				Debug.LogWarning("No object with tag: " + objectTag + " found in the hierachy on " + PersPlayer.get.name);
			}
			//Also change textures of the standin copies of the player
			foreach (NPC standIn in NPCManager.get.GetNPCs())
			{
				if (standIn.spriteName == SpriteName.playerStandIn)
				{
					playerBody = Utilities.GetObjectByTag(standIn.gameObject, objectTag.ToString());
					if (playerBody != null)
					{
						ChangePlayerTexture(playerBody);
					}
				}
			}
			break;
		case PlayerManipulationType.NOTHING:
			break;
		default:
			Debug.LogWarning("Unknown PlayerManipulationType: " + actionType, npc);
			break;
		}
		
		// Runs after every manipulation type, so rotation can be combined with, for example, a
		// teleport.
		if (applyRotation)
		{
			PersPlayer.get.transform.LookAt(facePoint);
			// Keeps only the yaw so the player stays upright.
			PersPlayer.get.transform.eulerAngles = new Vector3(0f,PersPlayer.get.transform.eulerAngles.y,0f);
		}
	}
	
	private void ChangePlayerTexture(GameObject go)
	{
		Renderer rndr = go.GetComponent(typeof(Renderer)) as Renderer;
		if (rndr != null)
		{
			// Picks the male texture only when the global variable is exactly 1; any other value
			// uses the female one. A missing key or non-float value will throw.
			if ((float)ConversationManager.get.globalVariables[Utilities.FormatVarName("g_maleAvatar")] == 1) 
			{rndr.material.mainTexture = newTextureMale;}
			else
			{rndr.material.mainTexture = newTextureFemale;}
		}
		else
		{
			Debug.LogWarning(go.name + " doesn't have a material component attached");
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
		// The point is shown for TELEPORT and WALK_TO.
		return !adv ? "Manipulate Player" : (actionType.ToString() + " player" + (actionType == PlayerManipulationType.TELEPORT || actionType == PlayerManipulationType.WALK_TO ? " " + point : ""));
	}
	
	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="PlayerManipulationType"/>.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current <see cref="PlayerManipulationType"/>.</returns>
	public override string ToString()
	{
		return "PlayerManipulationType: " + actionType;
	}
	
	/// <summary>
	/// Render additional gizmos.
	/// </summary>
	/// <param name="lastPoint">Last point where the NPC was.</param>
	public override void DrawGizmo (ref Vector3 lastPoint, ref int stackNr)
	{
		switch(actionType)
		{
		case PlayerManipulationType.TELEPORT:
			DrawSphere(lastPoint+new Vector3(0.1f,0.1f,0.1f), Color.grey, 0.15f, stackNr);
			DrawSphere(lastPoint+new Vector3(-0.1f,-0.1f,-0.1f), Color.grey, 0.15f, stackNr);		
			DrawLine(lastPoint+new Vector3(0.1f,0.1f,0.1f), lastPoint+new Vector3(-0.1f,-0.1f+(stackNr/2f),-0.1f), Color.grey, stackNr+1);
			
			DrawSphere(point, Color.yellow, 0.3f, 0);
			break;
		case PlayerManipulationType.WALK_TO:
			DrawSphere(lastPoint+new Vector3(0.1f,0.1f,0.1f), Color.white, 0.15f, stackNr);
			DrawSphere(lastPoint+new Vector3(-0.1f,-0.1f,-0.1f), Color.white, 0.15f, stackNr);
			DrawLine(lastPoint+new Vector3(0.1f,0.1f,0.1f), lastPoint+new Vector3(-0.1f,-0.1f+(stackNr/2f),-0.1f), Color.white, stackNr+1);
			
			DrawSphere(point, Color.white, 0.3f, 0);
			break;
		case PlayerManipulationType.DEACTIVATE:
			DrawSphere(lastPoint+new Vector3(0.1f,0.1f,0.1f), Color.red, 0.15f, stackNr);
			DrawSphere(lastPoint+new Vector3(-0.1f,-0.1f,-0.1f), Color.red, 0.15f, stackNr);
			break;
		case PlayerManipulationType.ACTIVATE:
			DrawSphere(lastPoint+new Vector3(0.1f,0.1f,0.1f), Color.green, 0.15f, stackNr);
			DrawSphere(lastPoint+new Vector3(-0.1f,-0.1f,-0.1f), Color.green, 0.15f, stackNr);
			break;
		case PlayerManipulationType.HIDE:
			DrawWireSphere(lastPoint+new Vector3(0.1f,0.1f,0.1f), Color.white, 0.15f, stackNr);
			DrawWireSphere(lastPoint+new Vector3(-0.1f,-0.1f,-0.1f), Color.white, 0.15f, stackNr);
			break;
		case PlayerManipulationType.SHOW:
			DrawWireSphere(lastPoint+new Vector3(0.1f,0.1f,0.1f), Color.white, 0.15f, stackNr);
			DrawWireSphere(lastPoint+new Vector3(-0.1f,-0.1f,-0.1f), Color.white, 0.15f, stackNr);
			break;
		case PlayerManipulationType.CHANGE_TEXTURE:
			break;
		case PlayerManipulationType.NOTHING:
			break;
		default:
			Debug.LogWarning("Unknown PlayerManipulationType: " + actionType);
			break;
		}
		
		if (applyRotation)
		{
			DrawSphere(facePoint, Color.white, 0.3f, 0);
			DrawSphere(facePoint, Color.black, 0.15f, 0);
		}
		
		// Increments the stack counter so gizmos drawn later at the same point are offset.
		stackNr++;
	}
}
