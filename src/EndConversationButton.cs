using UnityEngine;

public class EndConversationButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Hidden until a conversation starts. Any event other than talking, or advancing the talk,
		// hides it again.
		ConversationManager.get.ConversationEvent += HandleConversationEvent;
		
		enabled = false;
		guiText.enabled = false;
	}
	
	void OnMouseDown()
	{
		ConversationManager.get.ExitConversation();
	}
	
	void HandleConversationEvent (object sender, ConversationEventArgs e)
	{
		if (e.type == ConversationEventArgs.Type.talking)
		{
		 	enabled = true;
			guiText.enabled = true;
		}
		else if (e.type != ConversationEventArgs.Type.advanceTalk)
		{
			enabled = false;
			guiText.enabled = false;
		}
	}
}
