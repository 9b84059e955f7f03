/*
 * Changes how an NPC looks, or whether it can talk, when the action starts, then leaves the queue.
 * Fading hides or restores its renderers, and the prop cases toggle renderers of named children or
 * move a prop to another locator. The talk cases set isAvailableForConversation.
 */
using UnityEngine;

[AddComponentMenu("Action/Visibility Control")]
public class VisibilityAction : Action
{
    public VisibilityActionType actionType = VisibilityActionType.FADE_IN;
    public string objectName = "";
    public string newLocator = "";

    /**
	 * Default constructor
	 */
	public VisibilityAction(){}

    public override void StartAction(NPC npc)
	{
        base.StartAction(npc);
        
		switch (actionType)
		{
			case VisibilityActionType.FADE_IN:
				// Re-enables only the renderers recorded by an earlier FADE_OUT and clears the
				// record, so renderers that were off before fading stay off; with an empty list
				// nothing changes.
				foreach(Renderer r in npc.deactivatedRenderes)
				{
					r.enabled = true;
				}
					
				npc.deactivatedRenderes.Clear();
				break;
			case VisibilityActionType.FADE_OUT:
				foreach(Renderer r in npc.GetComponentsInChildren(typeof(Renderer)))
				{
					// Only renderers that are still on are switched off and recorded, so a second
					// FADE_OUT in a row records nothing new.
					if(r.enabled == true)
					{
						r.enabled = false;
						npc.deactivatedRenderes.Add(r);
					}
				}
				break;
			case VisibilityActionType.SHOW_PROP:
				// Only direct children of the NPC are matched, and every child with that name is
				// affected.
				foreach(Transform child in npc.transform)
				{
					if(child.name == objectName)
					{
						foreach(Renderer rend in Utilities.GetRenderers(child.gameObject))
						{
							rend.enabled = true;
						}					
					}
				}
				break;
			case VisibilityActionType.HIDE_PROP:
			    foreach(Transform child in npc.transform)
			    {
			    	if(child.name == objectName)
			    	{
						foreach(Renderer rend in Utilities.GetRenderers(child.gameObject))
			    		{
			    			rend.enabled = false;
			    		}
					}
				}
				break;
			case VisibilityActionType.CHANGE_LOCATOR:
				bool found = false;
				// Unlike the prop cases, this searches the whole hierarchy and changes every
				// CharacterProp with the name; the warning fires only when none matched.
				foreach(CharacterProp c in npc.GetComponentsInChildren(typeof(CharacterProp)))
				{
					if(c.gameObject.name == objectName) 
					{
						found = true;
						c.ChangeLocator(newLocator, npc);
					}
				}
				if(!found)
				{
					Debug.LogWarning("The NPC " + npc.Name +  " doesn't have a prop named: " + objectName);
				}
				break;
			case VisibilityActionType.ENABLE_TALK:
				npc.isAvailableForConversation = true;
				break;
			case VisibilityActionType.DISABLE_TALK:
				npc.isAvailableForConversation = false;
				break;
			default:
				Debug.LogWarning("Unknows visibilityActionType: " + actionType, npc);
				break;
		}
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
	public override string GetLabel(bool adv)
    {
    	return adv ? actionType.ToString() + " " + (objectName != "" ? objectName : "self") : "Visibility";
    }
    
    public override string ToString()
	{
		return "VisibilityAction. ActionType: " + actionType;
	}
	
	/// <summary>
	/// Returns true if t itself or any ancestor has the given name, and false once a transform with
	/// no parent is reached.
	/// </summary>
	private bool HasParentCalled(Transform t , string objectName)
	{
		if(t.gameObject.name == objectName)
		{
			return true;
		}
		else
		{
			if(t.parent != null)
			{
				return HasParentCalled(t.parent, objectName);
			}
		}
		return false;
    }
}
