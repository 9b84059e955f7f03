using UnityEngine;
using System.Collections;

/// <summary>
/// The box is forced to a trigger in Awake so NPCs walking in raise OnTriggerEnter.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ActionZone : MonoBehaviour {
	/// <summary>
	/// If false, the whole group stops once every point is filled and the zone takes no newcomers
	/// until all have left.
	/// </summary>
	public bool disbandIndividually;							// Determines whether this zone should disband individually or as a whole
	
	ActionPoint[] actionPoints;									// An array of construted action points
	/// <summary>
	/// Set by the first NPC leaving a group zone, cleared when the zone empties.
	/// </summary>
	bool disbanding = false;									// If NPCs are currently disbanding
	
	
	void Awake()
	{
		// Construction actionPoints
		Component[] chairs = GetComponents( typeof( AUXActionPoint ) );
		// Points are built once; AUXActionPoint components added later are ignored at runtime.
		actionPoints = new ActionPoint[chairs.Length];
		for( int i = 0; i < chairs.Length; i++)
		{
			actionPoints[i] = ((AUXActionPoint)chairs[i]).GetActionPoint();
		}
		
		// Set the trigger property in collider to true
		BoxCollider coll = GetComponent( typeof( BoxCollider ) ) as BoxCollider;
		coll.isTrigger = true;
	}
	
	void OnTriggerEnter( Collider other )
	{
		NPC other_npc = other.GetComponent( typeof( NPC ) ) as NPC;
	
		// If NPC trigger
		if( other_npc != null
			&& other_npc.randomWalker			// that are under the control of the game and are free
			&& other_npc.currentZone == null	// that are not already assigned to a zone...
			&& !disbanding						// ...assign them to an available slot
			)
		{
			// Find suitable points
			System.Collections.ArrayList possiblePoints = GetPossiblePoints( other_npc );
			
			if( possiblePoints.Count > 0 )
			{
				// Pick a random free point out of those points (might fail)
				ActionPoint point = possiblePoints[Random.Range( 0, possiblePoints.Count )] as ActionPoint;
				
				// A failed roll leaves the NPC unassigned; it gets another try only when it enters
				// the trigger again.
				if( Random.value < point.probability )
				{
					point.occupied = true;
					point.npc = other_npc;
					
					// Set the zone on the npc
					other_npc.ClearQueue();
					other_npc.currentZone = this;
					
					// Append navigational instructions
					other_npc.AddToQueue( new WalkAction( this.transform.position + point.position ) );
					// Same sin/cos mapping as the gizmo, so rotation 0 faces +Z.
					other_npc.AddToQueue( new FacePointAction( new Vector3( Mathf.Sin( point.rotation ), 0, Mathf.Cos( point.rotation ) ) ) );
					other_npc.AddToQueue( new StartActionZoneAction( this ) );

					// In the case where the npc should disband individually we don't need the zone to stop all actions
					if( disbandIndividually )
						other_npc.AddToQueue( new StopActionZoneAction( this ) );
					else
					{
						// Let all NPCs stop with a action point disableing them
						if( !RoomForMore() )
							other_npc.AddToQueue( new StopAllActionZoneAction( this ) );
					}
				}
			}
			
		}
	}
	
	ArrayList GetPossiblePoints( NPC npc )
	{
		ArrayList possiblePoints = new ArrayList();
		
		// Start with a high number
		int found = 1000000;
		foreach( ActionPoint point in actionPoints )
		{
			// Jump over the occupied points and those the npc does not fit
			if( !point.occupied && npc.HasAll( point.requirements ) && !npc.HasAny( point.restrictions ) )
			{
				// Lower numbers win
				if( point.priority < found )
				{
					// Clear any points found so far
					possiblePoints.Clear();
					found = point.priority;
					possiblePoints.Add( point );
				}
				else if( point.priority == found )
					possiblePoints.Add( point );
			}
		}
		// Return the free points with the lowest priority number
		return possiblePoints;
	}
	
	bool RoomForMore()
	{
		// If any actionPoint is free then there is room for mores
		for( int i = 0; i < actionPoints.Length; i++)
		{
			if( !actionPoints[i].occupied )
				return true;
		}
		
		return false;
	}
	
	bool Empty()
	{
		for( int i = 0; i < actionPoints.Length; i++)
		{
			if( actionPoints[i].occupied )
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Acts only when the zone is full, where every point has an npc set.
	/// </summary>
	public void DisbandAll()
	{
		if( !RoomForMore() )
		{
			foreach( ActionPoint point in actionPoints )
			{
				point.npc.AddToQueue( new StopActionZoneAction( this ) );
			}
		}
	}
	
	public float GetAverageTime( NPC npc )
	{
		foreach( ActionPoint point in actionPoints )
		{
			if( point.npc == npc )
				return point.averageTime;
		}
		
		Debug.LogError( "NPC: " + npc.name + " not found in zone: " + this );
		return 0.0f;
	}
	
	public ActionSequence GetAction( NPC npc )
	{
		foreach( ActionPoint point in actionPoints )
		{
			if( point.npc == npc )
				return point.action;
		}
		
		Debug.LogError( "NPC: " + npc.name + " not found in zone: " + this );
		// Fallback when the NPC holds no point here; the error is logged too.
		return ActionSequence.TALK;
	}
	
	public void Leaving( NPC npc )
	{
		// In group zones this blocks new arrivals until the last NPC has left.
		disbanding = !disbandIndividually;
		
		foreach( ActionPoint point in actionPoints )
		{
			if( point.npc == npc )
			{
				npc.isCutsceneCritical = false;
				npc.currentZone = null;
				point.occupied = false;
				point.npc = null;
				
				if( Empty() )
				{
					disbanding = false;
				}
				
				return;
			}
		}
		
		Debug.LogError( "NPC: " + npc.name + " not found in zone: " + this );
	}
	
	public void KillAll()
	{
		foreach( ActionPoint point in actionPoints )
		{
			NPC npc = point.npc;
			if( npc != null ) {
				// Leaving is called first so the point is released before the NPC is removed.
				Leaving( npc );
				npc.PseudoKill();
			}
		}
	}
	
	public void OnDrawGizmosSelected() {
		Color old = Gizmos.color;
		Gizmos.color = Color.yellow;
		
		
		foreach( AUXActionPoint point in GetComponents( typeof( AUXActionPoint ) ) )
		{
			// Draw action point indicator
			Gizmos.color = new Color(1, 1, 0, 1);
			// Inner marker at the point; the fainter 0.85 sphere shows its area and the line its
			// facing.
			Gizmos.DrawSphere( transform.position + point.position, 0.1f );
			
			Gizmos.color = new Color(1, 1, 0, 0.3f);
			Gizmos.DrawSphere( transform.position + point.position, 0.85f );
			
			Vector3 direction = new Vector3( Mathf.Sin( point.rotation ), 0, Mathf.Cos( point.rotation ) );
			Gizmos.color = Color.black;
			Gizmos.DrawLine( transform.position + point.position, transform.position + point.position + direction * 0.85f);
		}
		
		Gizmos.color = old;
	}
	
	
	[ContextMenu("AddPoint")]
	void AddPoint() {
		gameObject.AddComponent( typeof( AUXActionPoint ) );
	}
}
