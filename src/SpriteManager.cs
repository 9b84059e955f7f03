/*
 * Keeps the scene's sprite meshes and twelve animation clip collections, and answers lookups on
 * them, also in edit mode. Awake copies the collection fields into a fixed-order array and scans
 * the child SpriteManagerMesh components. Those not marked special form the pool for random picks,
 * and those with a spriteName go into a name table. GetSprite resolves names, GetRandomSprite
 * draws from the pool (optionally filtered by attribute bits), and the animation lookups search
 * the collections in array order.
 */
using UnityEngine;

[AddComponentMenu ("Code Stuff/Sprite Manager")]
[ExecuteInEditMode]
public class SpriteManager : MonoBehaviourExt
{
	public Transform defaultMesh;
	
	public AnimationCollection	adultMaleAnimations;
	public AnimationCollection	adultFemaleAnimations;
	public AnimationCollection	adultAnimations;
	public AnimationCollection	soldierAnimations;
	public AnimationCollection	childAnimations;
	public AnimationCollection	headAnimations;
	public AnimationCollection	mouthAnimations;
	public AnimationCollection	emotionAnimations;
	public AnimationCollection	eyeAnimations;
	public AnimationCollection	bigCarAnimations;
	public AnimationCollection	mediumCarAnimations;
	public AnimationCollection	smallCarAnimations;
	
	private AnimationCollection[] 	animationCollections;
	
	/// <summary>
	/// Assigned by Awake, so it holds whichever manager woke last.
	/// </summary>
	public static SpriteManager get;
	
	private SpriteManagerMesh[] walkerSprites;
	
	private System.Collections.Hashtable namedSprites;
	
	public string searchString = "";
	
	private static SpriteManager auxSpriteManager;
	public static SpriteManager auxGet {
	get {
			if (auxSpriteManager == null) {
				auxSpriteManager = FindObjectOfType(typeof(SpriteManager)) as SpriteManager;
				// Awake is called by hand, so the array and tables are filled before the manager
				// is returned.
				auxSpriteManager.Awake();
			}

			return auxSpriteManager;
		}
	}
		
	void Awake () 
	{
		get = this; // Hook to get!
		
		// This order sets lookup priority: when two collections hold a clip with the same name,
		// the lower index wins.
		animationCollections = new AnimationCollection[12];
		animationCollections[0] = adultMaleAnimations;
		animationCollections[1] = adultFemaleAnimations;
		animationCollections[2] = adultAnimations;
		animationCollections[3] = soldierAnimations;
		animationCollections[4] = childAnimations;
		animationCollections[5] = headAnimations;
		animationCollections[6] = mouthAnimations;
		animationCollections[7] = emotionAnimations;
		animationCollections[8] = eyeAnimations;
		animationCollections[9] = bigCarAnimations;
		animationCollections[10] = mediumCarAnimations;
		animationCollections[11] = smallCarAnimations;
		
		System.Collections.ArrayList tempCollections = new System.Collections.ArrayList();
		namedSprites = new System.Collections.Hashtable();

        foreach (SpriteManagerMesh tempSprite in GetComponentsInChildren(typeof(SpriteManagerMesh)))
	    {	
			if(!tempSprite.isSpecial)
			{
				tempCollections.Add(tempSprite);
			}
			if(tempSprite.spriteName != SpriteName.none)
			{
				// With duplicate spriteNames, the last component scanned wins.
				namedSprites[tempSprite.spriteName] = tempSprite;
			}
	    }
		
		walkerSprites = new SpriteManagerMesh[tempCollections.Count];
		tempCollections.CopyTo(walkerSprites,0);
	}
	
	
	public SpriteManagerMesh GetSprite(SpriteName name)
	{
		// playerStandIn becomes malePlayer or femalePlayer, read from the mission profile when a
		// MissionLoader exists and from PersPlayer otherwise.
		if(name == SpriteName.playerStandIn)
		{
			bool male = MissionLoader.get != null ? 
					(MissionLoader.get.currentProfile.male) :
					(PersPlayer.get.male);
					
			name= male ? SpriteName.malePlayer : SpriteName.femalePlayer;
		}
		
		SpriteManagerMesh foundSprite = namedSprites[name] as SpriteManagerMesh;
		
		if(foundSprite == null)
		{
			// Logs the problem and returns null instead of throwing.
			Debug.LogError("SpriteName " + name + " not found. Perhaps there is a spriteManagerMesh, whose name haven't been selected, attached.");
		}
		
		return foundSprite;
	}
	
	public SpriteManagerMesh GetRandomSprite() 
	{
		// Random.Range with int bounds excludes the upper bound, so every pool index can come up.
		return walkerSprites[Random.Range(0,walkerSprites.Length)];
	}
	
	public SpriteManagerMesh GetRandomSprite(PersonAttributes requirement) 
	{
		System.Collections.ArrayList spritesOk = new System.Collections.ArrayList();
		
		foreach(SpriteManagerMesh sprite in walkerSprites)
		{	
			// A sprite passes when the value from attributes.Collapse() contains every bit of
			// requirement. With requirement bits 0101, a sprite with 0111 passes and one with 0110
			// fails. A requirement of 0 lets every pooled sprite through.
			if(((int)sprite.attributes.Collapse() & (int)requirement) == (int)requirement)
			{
				spritesOk.Add(sprite);
			}
		}
		
		if(spritesOk.Count > 0)
		{
			return (spritesOk[Random.Range(0,spritesOk.Count)] as SpriteManagerMesh);
		}
		
		Debug.LogError("No sprite fulfilled the requirement " + requirement);
		
		return null;
	}
	
	public bool HasAnimation(string animationName)
	{
		foreach(AnimationCollection currentCollection in animationCollections)
		{	
			if(HasAnimationInArray(animationName, currentCollection.animations))
			{
				return true;
			}
		}
		
		return false;
	}
	
	bool HasAnimationInArray(string animationName, AnimationClip[] animationArray)
	{
		foreach(AnimationClip animation in animationArray)
		{
			if(animation != null && animation.name == animationName)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public AnimationClip GetAnimationClip(string animationName)
	{
		foreach(AnimationCollection currentCollection in animationCollections)
		{
			if(HasAnimationInArray(animationName, currentCollection.animations))
			{
				// Presence is checked first, and the clip is then fetched from that same
				// collection.
				return GetAnimationInArray(animationName, currentCollection.animations);
			}
		}
		
		return null;
	}
	
	AnimationClip GetAnimationInArray(string animationName, AnimationClip[] animationArray)
	{
		foreach(AnimationClip animation in animationArray)
		{
			if(animation != null && animation.name == animationName)
			{
				return animation;
			}
		}
		
		return null;
	}
	
	[ContextMenu ("Add Sprite")]
	private void AddSprite()
	{
		SpriteManagerMesh temp = gameObject.AddComponent("SpriteManagerMesh") as SpriteManagerMesh;
		// Reset is sent so the new component can set its defaults; DontRequireReceiver keeps this
		// quiet if nothing handles the message.
		temp.SendMessage("Reset", null, SendMessageOptions.DontRequireReceiver);
	}
	
	[ContextMenu ("FindString")]
	private void Search()
	{
		bool stringFound = false;
		string result = "";
		// Unlike Awake, this looks only at components on this object, not at its children. The
		// match is a case-insensitive substring test, and each hit reports its index against the
		// last index.
		Component[] sprites= GetComponents(typeof(SpriteManagerMesh));
		for (int i = 0; i<sprites.Length; i++)
		{
			SpriteManagerMesh sprite = sprites[i] as SpriteManagerMesh;
			if(sprite.spriteName.ToString().ToLower().IndexOf(searchString.ToLower()) != -1)
			{
				stringFound = true;
				result += searchString + " found on component " + i + " of " +(sprites.Length-1) + " (" + sprite.spriteName.ToString() + ")\n"; 
			}
		}
		if(stringFound)
		{
			Debug.Log(result);
		}
		else {
			Debug.Log(searchString + " not found");
		}
	}
}

/// <summary>
/// Serializable, so each collection is edited inline in the inspector; it holds the clips plus
/// playback settings shared by them.
/// </summary>
[System.Serializable]
public class AnimationCollection
{
	public AnimationClip[] animations;
	public LAYER layer;
	public AnimationBlendMode blendMode;
	public float weight = 1f;
	public WrapMode wrapMode = WrapMode.ClampForever;
	public float speed = 1f;
	public float normalizedTime = 0f;
}
