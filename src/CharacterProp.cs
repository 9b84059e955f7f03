/*
 * Keeps a prop attached to a named locator inside an NPC's animated hierarchy. Setup, or later
 * ChangeLocator, takes the NPC's AnimationController object and searches its hierarchy for the
 * transform named npcLocName. LateUpdate then copies that locator's position and rotation onto the
 * prop every frame. A missing locator logs an error and disables the component, and ChangeLocator
 * re-enables it once a new name is found.
 */
using UnityEngine;

[AddComponentMenu("Character/Character Prop")]
public class CharacterProp: MonoBehaviour
{

	private Transform attachmentPointCharacter;
	public string npcLocName = "R_Hand_Loc";
	public bool startActive = true;

	/// <summary>
	/// Filled on first read of cachedTransform, so later frames reuse the stored reference.
	/// </summary>
	private Transform _cachedTransform;
	public Transform cachedTransform {
		get {
			if (_cachedTransform)
				return _cachedTransform;
			
			_cachedTransform = transform;
			return _cachedTransform;
		}
	}

	void LateUpdate()
	{
		if (attachmentPointCharacter != null)
		{
			cachedTransform.position = attachmentPointCharacter.position;
			cachedTransform.rotation = attachmentPointCharacter.rotation;	
		}
	}

	/// <summary>
	/// Depth-first pre-order search that tests t itself before its children and returns the first
	/// match, or null when no transform in the subtree has that name.
	/// </summary>
	Transform Find(Transform t, string n)
	{

		if (t.gameObject.name == n)
		{
			return t;
		}
		
		foreach(Transform child in t)
		{
			Transform found = Find(child, n);
			if (found)
				return found;
		}
		
		return null;
	}


	public void Setup(Component npc)
	{
		Transform masterMover = npc.GetComponentInChildren(typeof(AnimationController)).transform;
		attachmentPointCharacter =  Find(masterMover,npcLocName);
		if(!attachmentPointCharacter)
		{
			Debug.LogError(masterMover.parent.gameObject.name + ": Unable to find locator" + npcLocName,this);	
			enabled = false;
		}

		// With startActive off, every renderer on the prop and its children is hidden, but the
		// prop still follows the locator.
		if (!startActive) {
			Component[] renderers = GetComponentsInChildren(typeof(Renderer));
			for (var i=0; i<renderers.Length; i++) {
				Renderer renderer = renderers[i] as Renderer;
				renderer.enabled = false;
			}
		}
	}

	public void ChangeLocator(string newLocator, Component npc)
	{
		this.npcLocName = newLocator;

		Transform masterMover = npc.GetComponentInChildren(typeof(AnimationController)).transform;
		attachmentPointCharacter =  Find(masterMover,npcLocName);
		if(!attachmentPointCharacter){
			Debug.LogError(masterMover.parent.gameObject.name + ": Unable to find locator" + npcLocName,this);	
			enabled = false;
		} else {
			enabled = true;
		}
	}
	
}
