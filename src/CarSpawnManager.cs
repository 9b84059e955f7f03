using UnityEngine;
using System.Collections;

[AddComponentMenu("Code Stuff/Car Manager")]
public class CarSpawnManager : MonoBehaviour {
	public CarDriving[] spawnPool;

	public int maxCars = 20;
	public float spawnTime = 3;
	
	private int pCurrentCars = 0;
	
	private RoadNode[]	spawnPoints;
	
	
	public int currentCars{
		get{
			return pCurrentCars;
		}
		set{
			if(value >= 0){
				pCurrentCars = value;
			}
			else{
				Debug.LogError("LOGICAL ERROR: The currentCars varible cannot be less than 0");
			}
		}
	}
	
	/// <summary>
	/// Road nodes and deactivators are initialised here in a fixed order before spawn nodes are
	/// gathered, because PopulateWorld needs their edges ready.
	/// </summary>
	void Start () {
		// ** HACK: make sure all road nodes has been initialized (awake doesn't happan in the proper sequence?)
		Object[] roadNodeDeactivatorArray = Object.FindObjectsOfType(typeof(RoadNodeDeactivator));
		Component[] roadNodeArray = GetComponentsInChildren(typeof(RoadNode));
		foreach(RoadNodeDeactivator rnd in roadNodeDeactivatorArray){
			rnd._Awake(roadNodeArray);
		}
		foreach(RoadNode r in roadNodeArray){
			r._Awake();
		}

		FindSpawnNodes();
		PopulateWorld();
	}
	
	/// <summary>
	/// At most one car is added per frame, and only when a randomly picked spawn node is free, its
	/// spawnTime cooldown has passed, and it is off screen.
	/// </summary>
	void Update () {
		if(currentCars < maxCars){
			if(spawnPoints.Length > 0){
				int spawnIdx = Random.Range(0,spawnPoints.Length);
				RoadNode r = spawnPoints[spawnIdx];
					
			
				if((Time.time - r.lastSpawn) > spawnTime){ // Spawn new cars on certain rythm
		
					// Layer 15 is the layer CreateCar gives to cars, so this checks only for other
					// cars within 1.5 m.
					if(Physics.OverlapSphere(r.transform.position,1.5f,1<<Utilities.carLayer).Length == 0){
						// If there's no other car, we can spawn!

						// only spawn cars that are outside the view of the player
						Vector2 screenPos = Camera.main.WorldToViewportPoint(r.transform.position);
						// Viewport coordinates outside 0..1 mean the node is outside the main
						// camera's view. A blocked or visible node waits for a later frame.
						if ((screenPos.x < 0.0f || screenPos.x > 1.0f) || 
							(screenPos.y < 0.0f || screenPos.y > 1.0f)) {
							SpawnNewCar(r);	
						
							r.lastSpawn = Time.time;
						}
					}
				}
			}else{
				// With no road nodes, things get awkward.
				Debug.LogWarning("There are no spawn points and we need more cars. I told you to make sure there was no black destruction nodes");
			}
		}
	}


	/// <summary>
	/// Counts the spawn nodes first to size the array, then fills it from the end, so the order is
	/// reversed from the child order.
	/// </summary>
	void FindSpawnNodes(){
		int tot = 0;
		Component[] roadNodeArray = GetComponentsInChildren(typeof(RoadNode));
		
		foreach(RoadNode r in roadNodeArray){
			if(r.spawnPoint){
				tot += 1;
			}
		}
		
		spawnPoints = new RoadNode[tot];
		if(tot == 0){
			Debug.LogWarning("The road graph contains no spawn nodes. If this is on purpose, you better make damn sure it has no black destruction nodes either");
		}
		
		foreach(RoadNode r in roadNodeArray){
			if(r.spawnPoint){
				spawnPoints[tot-1] = r;
				tot -= 1;	
			}
		}
	}

	
	/// <summary>
	/// Every car created here is counted. CarDestroyed must be called once per car so that
	/// currentCars matches the number of live cars.
	/// </summary>
	CarDriving CreateCar(RoadNode spawnPoint){
		int carIdx = Random.Range(0,spawnPool.Length);
		CarDriving car = spawnPool[carIdx];
		
		car = (CarDriving) Instantiate(car, spawnPoint.transform.position, spawnPoint.transform.rotation);
		car.transform.parent = transform;
		car.gameObject.layer = Utilities.carLayer;
		
		car.owner = this;
		currentCars += 1;
		
		return car;
	}
	
	
	public void SpawnNewCar(RoadNode spawnPoint){
		CarDriving car = CreateCar(spawnPoint);
		car.SetTargetNode(spawnPoint.GetRandomEdge());
	}
	
	public void CarDestroyed(){
		currentCars -= 1;	
	}
	
	/// <summary>
	/// Fills the road network at start, ignoring the camera. Each node is tried once, and nodes
	/// with no edges or with a car nearby are skipped.
	/// </summary>
	void PopulateWorld(){
		Component[] roadNodeArray = GetComponentsInChildren(typeof(RoadNode));
		
		ArrayList farEnough = new ArrayList(roadNodeArray);
		
		while(currentCars < maxCars && farEnough.Count > 0){
			RoadNode r = farEnough[Random.Range(0,farEnough.Count)] as RoadNode;
			// in order to spawn a car, the node needs to have nodes to go to
			// we also don't want to spawn cars within 1.5 meters of other cars.
			if(	r.GetNrOfEdges() != 0 && 
				Physics.OverlapSphere(r.transform.position,	1.5f, 1<<Utilities.carLayer).Length == 0){
				RoadNode goTo = r.GetRandomEdge();
				Vector3 pos = r.transform.position;
		
				CarDriving car = CreateCar(r);
				// The position is set again after the spawn, and the car is turned toward its
				// first target node instead of using the node's rotation.
				car.transform.position = pos;
				car.transform.LookAt(goTo.transform);
				car.SetTargetNode(goTo);
			}
			farEnough.Remove(r);
		}
	}
}
