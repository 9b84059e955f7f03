/*
 * Tries in Execute to start a conversation between the NPC and the player; StartAction adds
 * nothing to the base call.
 */
using UnityEngine;

[AddComponentMenu("Action/Talk To Player")]
public class TalkToPlayerAction : Action
{
    /**
	 * Default constructor
	 */
	public TalkToPlayerAction(){}
	
    public override void StartAction(NPC npc)
	{
        base.StartAction(npc);
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);

		// False is returned, and PopQueue is not called, unless the NPC is a ConversationAgent and
		// TryToStartConversation succeeds. An NPC of any other type logs the warning on every
		// call.
		if(npc is ConversationAgent)
		{
			if(PersPlayer.get.TryToStartConversation(npc as ConversationAgent))
			{
				return npc.PopQueue(this);
			}
		}
		else
		{
			Debug.LogWarning("Only conversationAgents can initiate a conversation", npc);
		}
		
		return false;
    }
    
	public override string GetLabel(bool adv)
    {
    	return "Talk To Player";
    }
    
    public override string ToString()
	{
		return "TalkAction";
	}
}
