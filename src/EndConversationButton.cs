using UnityEngine;

public class EndConversationButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Hidden until a conversation starts. Any event other than talking hides it again.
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
		else
		{
			enabled = false;
			guiText.enabled = false;
		}
	}
}
