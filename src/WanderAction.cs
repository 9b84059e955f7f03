using UnityEngine;

/// <summary>
/// Finds a random point and walks towards it and waits a while before repeating.
/// If spawnArea is set them these will be used to find the walking target
/// </summary>
[AddComponentMenu( "Action/Wander" )]
public class WanderAction : Action {
	public WanderAction() {

	}

	public override void StartAction( NPC npc ) {
		base.StartAction( npc );
	}
	
	public override bool Execute( NPC npc ) {
		base.Execute( npc );
		// Queues one walk to a random world-space point, then reports this step finished straight
		// away.
		npc.AddToQueue( new WalkAction( GetRandomPosition( npc )), true );
		return true;
	}

	Vector3 GetRandomPosition( NPC npc ) {
		if( npc.spawnArea != null ) {
			// Prefers a random outer node of the player's current node if it lies in the spawn
			// area. Otherwise any point of the spawn area is used.
			NavigationNode node = PersPlayer.get.currentNode.GetRandomOuterNode();
			if( node != null && npc.spawnArea.IsNodeInside( node) )
				return node.RandomPoint( );
			else
				return npc.spawnArea.RandomPoint( );
		} else
			return PathFinder.get.GetRandomPoint( );
	}

	/// <summary>
	/// Wander has no fixed length, so it adds no time.
	/// </summary>
	public override float GetExecutionTime( ref Vector3 position ) {
		return 0;
	}
	public override string GetLabel( bool adv ) {
		return "Wander";
	}
	public override string ToString( ) {
		return "WanderAction";
	}
}
