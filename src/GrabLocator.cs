/*
 * Makes a prop follow a named locator on a character. Attach searches the given hierarchy for the
 * transform named npcLocName, and LateUpdate copies that locator's position and rotation onto
 * attachmentPointProp after the frame's animation has been applied. Nothing moves until both
 * transforms are set.
 */
using UnityEngine;

internal class GrabLocator : MonoBehaviour {

	
	public Transform attachmentPointProp;
    private Transform attachmentPointCharacter;
    public string npcLocName = "R_Hand_Loc";	// name of the hand locator
    
	void LateUpdate()
	{

		if (attachmentPointProp != null && attachmentPointCharacter != null)
		{
			attachmentPointProp.position = attachmentPointCharacter.position;
			attachmentPointProp.rotation = attachmentPointCharacter.rotation;	
		}
		
	}

    /// <summary>
    /// Depth-first pre-order search: t itself is tested first, the first match wins, and null means
    /// no transform in the subtree has that name.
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

    public void Attach(Transform masterMover)
    {
        attachmentPointCharacter =  Find(masterMover,npcLocName);
        if(!attachmentPointCharacter)
        {
            // Names the parent in the error, or masterMover itself when it is a root, then
            // disables the component.
            Debug.LogError((masterMover.parent ? masterMover.parent : masterMover).gameObject.name + ": Unable to find locator" + npcLocName,this);    
            enabled = false;
        }
    }
    
}
