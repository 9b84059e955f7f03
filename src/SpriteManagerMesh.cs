/*
 * Holds the look, animation set, props, path costs and speeds for one character type, and builds a
 * character from them. SpawnNPC and SpawnPC call SpawnMesh and SpawnProps on the target. SpawnMesh
 * copies clip collections from a SpriteManager on this object into the mesh's AnimationController,
 * parents the mesh and adds a kinematic Rigidbody. The SpriteManager reference is static and set
 * in Awake, so every instance shares the one found by the last Awake.
 */
using UnityEngine;

[AddComponentMenu("Code Stuff/Sprite Manager Mesh")]
public class SpriteManagerMesh : MonoBehaviour {
	public SpriteName spriteName = SpriteName.none;
	
	/// <summary>
	/// Packed as roads, sidewalks, alleys and back yards; the child defaults make alleys and back
	/// yards cheaper than sidewalks.
	/// </summary>
	private static WalkCostFactors defaultCostFactors = new WalkCostFactors(new Vector4(5, 1, 3, 3));
	private static WalkCostFactors defaultCostFactorsChild = new WalkCostFactors(new Vector4(5, 3, 1, 1));
	
	public WalkCostFactors costFactors = new WalkCostFactors();
	public WalkSpeed speed = new WalkSpeed();
	
	public Transform mesh;

	public bool includeAdultMaleAnimations;
	public bool includeAdultFemaleAnimations;
	public bool includeAdultAnimations;
	public bool includeSoldierAnimations;
	public bool includeChildAnimations;
	public bool includeFacialAnimations;
	public bool includeBigCarAnimations;
	public bool includeMediumCarAnimations;
	public bool includeSmallCarAnimations;
	public bool isSpecial;
	public bool usesSpecialMovement;

	public Material customMaterial;
	private static SpriteManager spriteManager;

	public CharacterProp[] CharacterProps;
	
	public Attributes attributes;
	
	void Awake(){
		spriteManager = (SpriteManager)GetComponent(typeof(SpriteManager));
	if(mesh==null)
			Debug.LogWarning("SpriteManagerMesh is missing a mesh. spriteName is: "+spriteName);
	}
	
	public void SpawnNPC(NPC npc){
		SpawnMesh(npc.transform);
		SpawnProps(npc);
		npc.pathScoreFactor = costFactors;
		npc.usesSpecialMovement = usesSpecialMovement;

		// Flags from the ten attribute slots are merged into one value for the NPC.
		npc.attributes = attributes.Collapse();
		npc.walkSpeed = speed.walking;
		npc.runSpeed = speed.running;
	}

	public void SpawnPC(PersPlayer pc){
		SpawnMesh(pc.transform);
		SpawnProps(pc);
	}
	
	public void SpawnProps(Component parent){
		foreach(CharacterProp prop in CharacterProps){
			// Empty slots are logged and skipped; each instance takes the prefab's name and is set
			// up before it is parented to the character.
			if(prop!=null){
				CharacterProp propInstance = Instantiate(prop) as CharacterProp;
				propInstance.name = prop.name;
				propInstance.Setup(parent);
				propInstance.transform.parent = parent.transform;
			} else {
				Debug.LogWarning (parent.name + " has en empty slot in it's prop array. Have you forgotten to drag the prefab into the array? If not, kindly reduce the array size. Thank you for your coorperation. Have a nice day");
			}
		}
	}
	
	public void SpawnMesh(Transform parent){
		Transform meshInstance;
		if(mesh){
		meshInstance = Instantiate(mesh) as Transform;
		} else {
			meshInstance = Instantiate(SpriteManager.get.defaultMesh) as Transform;
			Debug.LogWarning("No mesh found in SpriteManagerMesh (spriteName is: "+ spriteName + "), you probably forgot to drag it into the slot. Default mesh used instead.");
		}

		// The mesh takes the parent's layer and loses the "(Clone)" suffix that Instantiate adds.
		meshInstance.gameObject.layer = parent.gameObject.layer;
		meshInstance.name = meshInstance.name.Replace("(Clone)", "");
		
		AnimationController ac = meshInstance.GetComponentInChildren(typeof(AnimationController)) as AnimationController;

		// Without an AnimationController the method stops here, so the mesh is left unparented and
		// no Rigidbody is added.
		if(ac==null){
			Debug.LogError("AnimationController is null");
			return;
		}

		// Collections are added in this order, and clips whose name is already present are
		// skipped, so an earlier collection wins a name clash.
		if(includeAdultMaleAnimations)
			InsertAnimations(ac, spriteManager.adultMaleAnimations);
		if(includeAdultFemaleAnimations)
			InsertAnimations(ac, spriteManager.adultFemaleAnimations);
		if(includeAdultAnimations)
			InsertAnimations(ac, spriteManager.adultAnimations);
		if(includeSoldierAnimations)
			InsertAnimations(ac, spriteManager.soldierAnimations);
		if(includeChildAnimations)
			InsertAnimations(ac, spriteManager.childAnimations);

		if(includeFacialAnimations){
			// Facial clips are bound to the child named Face_Neck under the controller.
			Transform headRoot = ac.transform.Find("Face_Neck");
			InsertAnimations(ac, spriteManager.headAnimations, headRoot);
			InsertAnimations(ac, spriteManager.mouthAnimations, headRoot);
			InsertAnimations(ac, spriteManager.emotionAnimations, headRoot);
			InsertAnimations(ac, spriteManager.eyeAnimations, headRoot);
		}

		if(includeBigCarAnimations)
			InsertAnimations(ac, spriteManager.bigCarAnimations);
		if(includeMediumCarAnimations)
			InsertAnimations(ac, spriteManager.mediumCarAnimations);
		if(includeSmallCarAnimations)
			InsertAnimations(ac, spriteManager.smallCarAnimations);

		// The controller is initialised after all clips are added and before the mesh is moved
		// under the parent at zero offset.
		ac.Init();
		meshInstance.parent = parent;
		meshInstance.localPosition = Vector3.zero;
		meshInstance.localRotation = Quaternion.identity;
		Renderer r = (Renderer)meshInstance.GetComponentInChildren( typeof(Renderer) );
		if(r==null)
			Debug.LogError("Could not find a renderer component in mesh.", this);
		if(customMaterial!=null && r!=null)
			r.material = customMaterial;
		// The parent gets a Rigidbody that ignores gravity and, being kinematic, physics forces.
		Rigidbody rb = parent.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
		rb.useGravity = false;
		rb.isKinematic = true;
	}

	private void InsertAnimations(AnimationController ac, AnimationCollection c, Transform headRoot){
		// Marks the controller as having facial clips even when the collection is empty.
		ac.hasFacialAnimations = true;
		foreach(AnimationClip a in c.animations)
			if(a!=null && !ac.HasAnimation(a.name))
				ac.AddFacialClip( new AUXAnimationState(c.weight, c.wrapMode, c.speed, c.normalizedTime, (int)c.layer, a, c.blendMode, headRoot));
	}
	
	private void InsertAnimations(AnimationController ac, AnimationCollection c){
		foreach(AnimationClip a in c.animations)
			if(a!=null && !ac.HasAnimation(a.name))
				ac.AddClip( new AUXAnimationState(c.weight, c.wrapMode, c.speed, c.normalizedTime, (int)c.layer, a, c.blendMode) );
	}

	[ContextMenu("Reset Cost Factors")]
	public void ResetCostFactors(){
		// Children get the child defaults; Copy keeps the shared static defaults from being edited
		// through this instance.
		if( (attributes.Collapse() & PersonAttributes.CHILD) == PersonAttributes.CHILD){
			costFactors = defaultCostFactorsChild.Copy();
		} else {
			costFactors = defaultCostFactors.Copy();
		}
	}

	[ContextMenu("Reset All Cost Factors")]
	void ResetAllCostFactors(){
		foreach(SpriteManagerMesh smm in GetComponents(typeof(SpriteManagerMesh))){
			smm.ResetCostFactors();
		}
	}

	[ContextMenu("Duplicate Sprite")]
	void AddSprite(){
		// Adds another component of this type by name and copies settings onto it. costFactors and
		// speed are assigned by reference, so both components share those objects. spriteName,
		// attributes, props and usesSpecialMovement are not copied.
		SpriteManagerMesh smm = (SpriteManagerMesh)gameObject.AddComponent(this.GetType().ToString()); 
		smm.mesh = mesh;
		smm.includeAdultMaleAnimations = includeAdultMaleAnimations;
		smm.includeAdultFemaleAnimations = includeAdultFemaleAnimations;
		smm.includeAdultAnimations = includeAdultAnimations;
		smm.includeSoldierAnimations = includeSoldierAnimations;
		smm.includeChildAnimations = includeChildAnimations;
		smm.includeFacialAnimations = includeFacialAnimations;
		smm.includeBigCarAnimations = includeBigCarAnimations;
		smm.includeMediumCarAnimations = includeMediumCarAnimations;
		smm.includeSmallCarAnimations = includeSmallCarAnimations;
		smm.isSpecial = isSpecial;
		smm.costFactors = costFactors;
		smm.customMaterial = customMaterial;
		smm.speed = speed;
	}
}

[System.Serializable]
public class WalkCostFactors {
    public float roads = 5;
	public float sidewalks = 1;
	public float alleys = 3;
	public float backYards = 3;

	public WalkCostFactors() {	}
	/// <summary>
	/// Vector components map x to roads, y to sidewalks, z to alleys and w to back yards; the
	/// implicit conversions below use the same order.
	/// </summary>
	public WalkCostFactors(Vector4 v) {
		roads = v.x;
		sidewalks = v.y;
		alleys = v.z;
		backYards = v.w;
	}
	
	public WalkCostFactors Copy(){
		Vector4 v = new Vector4(roads, sidewalks, alleys, backYards);
		return new WalkCostFactors(v);
	}

	public static implicit operator Vector4(WalkCostFactors f){
		Vector4 v = new Vector4(f.roads, f.sidewalks, f.alleys, f.backYards);
		return v;
	}

	public static implicit operator WalkCostFactors(Vector4 v){
		return new WalkCostFactors(v);
	}

}

[System.Serializable]
public class WalkSpeed{
	public float walking = 1.5f;
	public float running = 4.5f;
}

[System.Serializable]
public class Attributes{
	public PersonAttributes attribute1;
	public PersonAttributes attribute2;
	public PersonAttributes attribute3;
	public PersonAttributes attribute4;
	public PersonAttributes attribute5;
	public PersonAttributes attribute6;
	public PersonAttributes attribute7;
	public PersonAttributes attribute8;
	public PersonAttributes attribute9;
	public PersonAttributes attribute10;

	public PersonAttributes Collapse(){
		// ORs the ten slots into one flag set: CHILD in one slot with the rest left at zero gives
		// CHILD.
		return attribute1 | attribute2 | attribute3 | attribute4 | attribute5 | attribute6 | attribute7 | attribute8 | attribute9 | attribute10;
	}
}
