/*
 * Moves a car along a graph of RoadNode waypoints each frame. Its speed comes from a front and a
 * back CollisionSensor on child objects, and it steers toward the current target node.
 * SetTargetNode has to be called before the first Update, because Update reads targetNode
 * directly. Within distToTN of the target, the car picks a random outgoing edge. A node with no
 * edges removes the car and notifies the owning CarSpawnManager. If no waypoint is reached for
 * failsafeTime seconds while the car is off screen, it is dropped out of the scene and destroyed
 * on the following frame.
 */
using UnityEngine;

public class CarDriving : MonoBehaviour
{
	private float maxSpeed = 6.0f;
	private float maxReverseSpeed = -1.0f;
	/// <summary>
	/// Rates are fractions of maxSpeed per second: accelerating gains 6 × 0.3 = 1.8 units/s², so 0
	/// to 6 takes about 3.3 s. Braking loses 18 units/s², and reversing loses 0.18 units/s²,
	/// reaching -1 in about 5.6 s.
	/// </summary>
	private float accelerator = 0.3f;
	private float decelerator = 3.0f;
	private float reverserator = 0.03f;
	private RoadNode targetNode;
	private bool visible = false;
	private float currentSpeed = 0.0f;
	/// <summary>
	/// A target node counts as reached once the car is closer than this distance to it.
	/// </summary>
	static private float distToTN = 2.0f;
	float initialAngleToTarget;
	bool softTurn;
	bool turning;
	float timeAtLastWP;
	/// <summary>
	/// Seconds allowed between waypoints before Failsafe reports the car as stuck.
	/// </summary>
	float failsafeTime = 60f;
	CarSpawnManager spawnManager;
   
   public CarSpawnManager owner
   {
      get { return spawnManager; }
      set { spawnManager = value; }
   }

   private Transform _cachedTransform;
   /// <summary>
   /// Looks up the transform on first access and reuses it afterwards.
   /// </summary>
   public Transform cachedTransform { get { return _cachedTransform ? _cachedTransform : _cachedTransform = transform; } }
	
	void OnDrawGizmos() 
	{
		if(targetNode != null)
		{
			Gizmos.color = (!turning ? Color.white : Color.blue);
			Gizmos.DrawLine(cachedTransform.position, targetNode.cachedTransform.position);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		timeAtLastWP = Time.time;
		// The child sensor named "CarCollisionSensor" is treated as the front one when it comes
		// first; otherwise the order is swapped. At least two CollisionSensor children are
		// required.
		if(GetComponentsInChildren(typeof(CollisionSensor))[0].name == "CarCollisionSensor")
		{
         frontSensor = GetComponentsInChildren(typeof(CollisionSensor))[0] as CollisionSensor;
         backSensor = GetComponentsInChildren(typeof(CollisionSensor))[1] as CollisionSensor;
      }
      else
      {
         frontSensor = GetComponentsInChildren(typeof(CollisionSensor))[1] as CollisionSensor;
         backSensor = GetComponentsInChildren(typeof(CollisionSensor))[0] as CollisionSensor;
      }
		
		Component rendererComponent = GetComponentInChildren(typeof(Renderer));
		if(rendererComponent != null)
		{
			// Unity only sends visibility callbacks to the object that holds the renderer, so a
			// child renderer gets a VisibilityNotifier that relays them here.
			if(rendererComponent.gameObject != gameObject)
			{
				VisibilityNotifier n = rendererComponent.gameObject.AddComponent(typeof(VisibilityNotifier)) as VisibilityNotifier;
				n.becameVisible = OnBecameVisible;
				n.becameInvisible = OnBecameInvisible;
			}
		}
		else
		{
			Debug.LogWarning("No renderer found on car", this);
		}
	}
	
	CollisionSensor frontSensor;
   CollisionSensor backSensor;

	bool flagedForDestruction = false;
	void Update ()
	{
	   // Set by the failsafe one frame earlier, after the car was moved away.
	   if(flagedForDestruction)
	   {
         owner.CarDestroyed();
         
	      Destroy(gameObject);
	      return;
	   }
	   
	   if(Failsafe() && !visible)
      {
         // Drops the car to y = -100 and defers destruction to the next Update, which also
         // notifies the owner.
         Vector3 pos = cachedTransform.position;
			pos.y = -100f;
			cachedTransform.position = pos;
         flagedForDestruction = true;
         return;
      }
      
      float spd = 0f;
      
      // Front clear: accelerate, clamped at maxSpeed.
      if(!frontSensor.isActive)
      {
			if(currentSpeed < maxSpeed)
			{
				spd = currentSpeed + maxSpeed * accelerator * Time.deltaTime;
				currentSpeed = spd < maxSpeed ? spd : maxSpeed;
			}
		}
		else if(!backSensor.isActive)
		{
		   //backward sensor is not blocked
			if(currentSpeed > 0f)
			{
			   //slow down before changing direction
				spd = currentSpeed - maxSpeed * decelerator * Time.deltaTime;
				currentSpeed = spd > 0 ? spd : 0;
			}
			else if(currentSpeed > maxReverseSpeed && frontSensor.blockedByCar)
			{
			   //in front of the car is a car that is not moving (or going this way)
				spd = currentSpeed - maxSpeed * reverserator * Time.deltaTime;
				// Reverses only when the front is blocked by a car and the rear is clear, down to
				// maxReverseSpeed.
				currentSpeed = spd > maxReverseSpeed ? spd : maxReverseSpeed;
			}
			else if(currentSpeed != 0)
			{
				// Brakes toward zero from either direction. A sign flip (spd × currentSpeed ≤ 0)
				// snaps to 0 instead of overshooting. For example, at -0.1 with dt 0.02, spd =
				// 0.26, so the speed becomes 0.
				spd = currentSpeed + maxSpeed * decelerator * Time.deltaTime * (currentSpeed > 0 ? -1 : 1);
				currentSpeed = spd * currentSpeed > 0 ? spd : 0;
			}
		}
		else if(currentSpeed != 0)
		{
			// Both sensors blocked: brake to a stop.
			spd = currentSpeed + maxSpeed * decelerator * Time.deltaTime * (currentSpeed > 0 ? -1 : 1);
			currentSpeed = spd * currentSpeed > 0 ? spd : 0;
		}

		
		Vector3 d = targetNode.cachedTransform.position - cachedTransform.position;
		if(d.magnitude < distToTN)
		{
		   if(targetNode.GetNrOfEdges() == 0)
		   {
		      owner.CarDestroyed();
            Destroy(gameObject);
		      return;
		   }
		   
			// Records the new edge's soft-turn flag and its starting bearing; the waypoint timer
			// restarts.
			targetNode = targetNode.GetRandomEdge(out softTurn);
			timeAtLastWP = Time.time;
			initialAngleToTarget = FindAngleToTarget(targetNode.cachedTransform);
			turning = true;
		}

		if(turning)
		{
			// Recomputed every frame. Sharp turns rotate at twice this angle per second, so they
			// slow as the car lines up.
			float angleToTarget = FindAngleToTarget(targetNode.cachedTransform);
			
			if(Mathf.Abs(angleToTarget) < 5f)
			{
			   //close enough
				turning = false;
				cachedTransform.LookAt(targetNode.cachedTransform);
				// Keeps only yaw so the car stays level after LookAt.
				cachedTransform.eulerAngles = new Vector3(0, cachedTransform.eulerAngles.y, 0);
			}
			else if(softTurn)
			{
			   // A soft turn rotates at a fixed rate equal to the starting angle per second at
			   // full speed, scaled by the speed ratio. When reversing, the negative ratio times
			   // -1 keeps the same yaw direction.
			   cachedTransform.Rotate(Vector3.up * (initialAngleToTarget * Time.deltaTime * (currentSpeed / maxSpeed)) * (currentSpeed > 0 ? 1 : -1));
			}
			else
			{
			   //sharp turn so which side doesn't matter
				cachedTransform.Rotate(Vector3.up * (angleToTarget * 2 * Time.deltaTime * (currentSpeed / maxSpeed)) * (currentSpeed > 0 ? 1 : -1));
			}
		}
		
		// Moves along local forward; negative speed drives backward.
		cachedTransform.Translate(0, 0, currentSpeed * Time.deltaTime);
		
	}

    /// <summary>
    /// Returns a signed angle in degrees. A positive result (cross product y &gt; 0) means the
    /// target lies to the right, matching the positive yaw that Rotate applies.
    /// </summary>
    float FindAngleToTarget(Transform target)
    {
        float angle = 0.0f;
        angle = Vector3.AngleBetween(cachedTransform.TransformDirection(Vector3.forward), target.position - cachedTransform.position);

        angle *= Mathf.Rad2Deg;

        if (Vector3.Cross(cachedTransform.TransformDirection(Vector3.forward), target.position - cachedTransform.position).y < 0)
        {
            angle *= -1f;
        }

        return angle;
    }
	
	public void SetTargetNode(RoadNode node)
	{
		targetNode = node;
		// Faces the first target immediately, so the car starts aligned.
		cachedTransform.LookAt(targetNode.cachedTransform);
	}
	
	bool Failsafe()
	{
	   if(Time.time - timeAtLastWP > failsafeTime)
	   {
	      return true;
	   }
	   return false;
	}
	
	/// <summary>
	/// Called by Unity or by the child VisibilityNotifier; the failsafe only removes cars while
	/// this flag is false.
	/// </summary>
	public void OnBecameVisible()
	{
		visible = true;
	}

	public void OnBecameInvisible()
	{
		visible = false;
	}
}
