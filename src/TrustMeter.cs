/*
 * Shows a debug readout in this object's guiText: the global conversation variable g_temp, plus
 * the trust variable while talking. Start subscribes to ConversationEvent, whose event types set
 * isInConversation.
 */
using UnityEngine;

public class TrustMeter : MonoBehaviour {

	bool isInConversation;
	
	Font font;
	
	// Use this for initialization
	void Start () {
		ConversationManager.get.ConversationEvent += new ConversationEventHandler( OnConversationEvent );
	}

	void OnConversationEvent( object sender, ConversationEventArgs arg )
	{
		switch( arg.type )
		{
		case ConversationEventArgs.Type.talking:
		case ConversationEventArgs.Type.advanceTalk:
			isInConversation = true;
			break;
		case ConversationEventArgs.Type.playing:
		case ConversationEventArgs.Type.cutscene:
		// Event types not listed leave the flag unchanged.
		case ConversationEventArgs.Type.cancelled:
			isInConversation = false;
			break;
		}
	}
	void OnDoGUI(Event e)
	{
		Handles.font = font;
		string msg = "";
		
		float temp = 0;
		object tempVariable = ConversationManager.get.globalVariables["g_temp"];
		
		// A missing variable shows 0; a stored value must be a boxed float for the cast.
		if (tempVariable != null)
			temp = (float)tempVariable;
		else
			temp = 0.0f;
		
		msg = string.Format("Temp: {0}", temp);
		
		if (isInConversation)
		{
			float trust = 0;
			object trustVariable = ConversationManager.get.parser.variables[Utilities.FormatVarName("trust")];
			
			if (trustVariable != null)
				trust = (float)trustVariable;
			else
				trust = 0.0f;
				
			
			msg += string.Format("\nTillid: {0}", trust);
		}
		
		
		
		guiText.text = msg;
	}
	
}
