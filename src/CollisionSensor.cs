/*
 * A trigger volume that counts overlapping cars, NPCs and players, leaving out its parent's own
 * collider. isActive reports any counted obstacle, and blockedByCar reports a car among them.
 * Enter and exit apply identical tests, so the counts return to zero when every counted object has
 * left.
 */
using UnityEngine;

public class CollisionSensor : MonoBehaviour {

	int nrOfObstacles = 0;
	int nrOfCarsInObstacles = 0;
	
	public bool isActive
	{
		get{
			if (nrOfObstacles>0)
				return true;
			return false;
		}
	}
	
	public bool blockedByCar
	{
		get{
			if (nrOfCarsInObstacles>0)
				return true;
			return false;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent(typeof(CarDriving)) != null ||
		    other.GetComponent(typeof(NPC)) != null || 
		    other.GetComponent(typeof(PersPlayer)) != null )
		{
			// The parent's collider is skipped so that the object carrying the sensor is never
			// counted as its own obstacle.
			if (transform.parent.GetComponent(typeof(Collider)) != other)
			{		
 
				nrOfObstacles ++;
				
				if (other.GetComponent(typeof(CarDriving)) != null)
				{
					nrOfCarsInObstacles++;
				}
			}	
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.GetComponent(typeof(CarDriving)) != null ||
		    other.GetComponent(typeof(NPC)) != null || 
		    other.GetComponent(typeof(PersPlayer)) != null )
		{
			if (transform.parent.GetComponent(typeof(Collider)) != other)
			{
				nrOfObstacles--;
				
				if (other.GetComponent(typeof(CarDriving)) != null)
				{
					nrOfCarsInObstacles--;
				}	
			}
		}
	}
	
	/// <summary>
	/// Draws the trigger's world bounds as a solid box when the object is selected in the editor.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		Bounds b = collider.bounds;
		Gizmos.DrawCube(b.center, collider.bounds.size);
	}
}
