using UnityEngine;
using System.Collections;

/// <summary>
/// An Action for exploding the objects and NPCs in a radius.
/// </summary>
[AddComponentMenu("Action/Explosion")]
public class ExplosionAction : Action
{
	/// <summary>
	/// All the objects to explode with this actions.
	/// </summary>
	private Object[] explosionObjects;

	/// <summary>
	/// The force pushed to the objects.
	/// </summary>
	public float force = 20f;

	/// <summary>
	/// The radius of the explosion effect.
	/// </summary>
	public float radius = 25f;

	/// <summary>
	/// The position of the action.
	/// </summary>
	public Vector3 position = Vector3.zero;

	/// <summary>
	/// The upwards modifier of the explosion force.
	/// </summary>
	public float upwardsModifier = 2f;
	
	/// <summary>
	/// Destroy the explodes objects after n seconds.
	/// </summary>
	public float destroyObjectsIn = -1;
	
	/// <summary>
	/// Enables the non kinematic rigidbodies in the explosion radius.
	/// </summary>
	public bool wakeLatentRigidBodies;
	
	/// <summary>
	/// Keyed by object but never read; ExplodeObjectsDelayed replaces it with an
	/// empty table on each explosion.
	/// </summary>
	private Hashtable objectToColliders;
	
	private void Start()
	{
		// The ExplosionObject list is captured once, two seconds after Start, or by an explosion
		// that comes before; objects spawned later are never exploded.
		Invoke("FindExplosionObjects", 2);
	}

	/// <summary>
	/// Starts the action on the NPC.
	/// </summary>
	/// <param name="npc">The NPC executing this action.</param>
	public override void StartAction(NPC npc)
	{
		base.StartAction(npc);
		StartCoroutine("ExplodeObjectsDelayed");
		
		
		
		// Iterates over a clone because Emancipate and Destroy may change the manager's list
		// during the loop.
		foreach(NPC n in (NPCManager.get.GetNPCs().Clone() as System.Collections.ArrayList) )
		{
			// Compares squared distances to avoid a square root; radius 25 means any NPC within
			// 625 squared units is hit.
			if ((n.cachedTransform.position - position).sqrMagnitude <= (radius*radius) )
			{
				Component[] rbs = n.GetComponentsInChildren(typeof(Rigidbody));
				// NPCs with two or fewer rigidbodies are left untouched, so only characters rigged
				// with body parts are thrown.
				if (rbs.Length > 2)
				{
					n.AnimationController.StopAll();
					n.enabled = false;
					// -1 is the "never destroy" sentinel that OnValidate enforces for any negative
					// value.
					if (destroyObjectsIn != -1)
					{
						Destroy(n.gameObject, destroyObjectsIn);
					}
					n.Emancipate();
					Rigidbody mainRb = null;
					bool pushed = false;
					
					
					
					foreach(Rigidbody rb in rbs)
					{
						if (rb.gameObject != n.gameObject)
						{
							if (wakeLatentRigidBodies) { rb.isKinematic = false; }
							// Each body part has a 50% chance of being pushed; mainRb tracks the
							// last part so at least one part always receives force.
							if (Random.value < 0.5f)
							{
								StartCoroutine("AddForce", rb);
								pushed = true;
							}
							mainRb = rb;
						}
						//disable the NPC's own collider
						else
						{
							// The rigidbody on the NPC root is deactivated along with its whole
							// GameObject rather than pushed.
							rb.gameObject.active = false;
						}
					}
					
					if (mainRb != null && !pushed)
					{
						StartCoroutine("AddForce", mainRb);
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds the force to the physics object.
	/// </summary>
	private IEnumerator AddForce(Rigidbody rb)
	{
		// Waits one frame so kinematic changes and deactivations made this frame take effect
		// before the impulse.
		yield return 0;
		rb.AddExplosionForce(force, position, radius, upwardsModifier, ForceMode.Impulse);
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
		return "Explosion";
	}

	public override string ToString ()
	{
		return "ExplosionAction";
	}

	/// <summary>
	/// Render additional gizmos.
	/// </summary>
	/// <param name="lastPoint">Last point where the NPC was.</param>
	public override void DrawGizmo (ref Vector3 lastPoint, ref int stackNr)
	{
		//draw position
		DrawSphere(position, new Color(255, 0, 0), radius/25f, 0, 1f);
		//radius
		DrawSphere(position, new Color(255, 0, 0), radius, 0, 0.1f);
	}

	private void OnValidate()
	{
		if (force < 0) { force = 0; }
		if (radius < 0) { radius = 0; }
		// Collapses any negative delay to -1 so the "!= -1" checks treat it as "do not destroy".
		if (destroyObjectsIn < 0) { destroyObjectsIn = -1; }
	}

	private IEnumerator ExplodeObjectsDelayed()
	{
		// Delayed one frame so the NPC loop in StartAction finishes before props are pushed.
		yield return 0;
		objectToColliders = new Hashtable();
		if (explosionObjects == null)
			FindExplosionObjects();
		// The foreach cast assumes every entry is an ExplosionObject, which holds because
		// FindObjectsOfType was given that type.
		foreach(ExplosionObject go in explosionObjects)
		{
			Component[] rbs = go.GetComponentsInChildren(typeof(Rigidbody));
			Rigidbody mainRb = null;
			bool pushed = false;
			if (destroyObjectsIn != -1)
			{
				Destroy(go.gameObject, destroyObjectsIn);
			}
			// Unlike NPCs, props have every rigidbody considered, including one on the root
			// object.
			foreach(Rigidbody rb in rbs)
			{
				if (wakeLatentRigidBodies) { rb.isKinematic = false; }
				if (Random.value < 0.5f)
				{
					StartCoroutine("AddForce", rb);
					pushed = true;
				}
				mainRb = rb;
			}
			
			if (mainRb != null && !pushed)
			{
				StartCoroutine("AddForce", mainRb);
			}
		}
	}
	
	private void FindExplosionObjects()
	{
		explosionObjects = FindObjectsOfType(typeof(ExplosionObject));
	}
}
