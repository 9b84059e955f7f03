/*
 * Clicking the object toggles talk: it enters a conversation with npc when none is running, and
 * otherwise exits the running one.
 */
using UnityEngine;

public class ClickToTalk : MonoBehaviour {

	public ConversationAgent npc = null;
	void OnMouseUp(){
		if (ConversationManager.get.isRunning == false)
		{
			ConversationManager.get.EnterConversation(npc);
		}
		else
		{
			ConversationManager.get.ExitConversation();
		}
	}
}
