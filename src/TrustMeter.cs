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
		case ConversationEventArgs.Type.cancelled:
			isInConversation = false;
			break;
		}
	}
	/// <summary>
	/// Shows the global temperature and, during a conversation, the trust value; a missing variable
	/// shows as 0.
	/// </summary>
	void OnDoGUI(Event e)
	{
		Handles.font = font;
		string msg = "";
		
		float temp = 0;
		object tempPreO = ConversationManager.get.globalVariables["g_temp"];
		
		if (tempPreO != null)
			temp = (float)tempPreO;
		else
			temp = 0.0f;
		
		msg = string.Format("Temp: {0}", temp);
		
		if (isInConversation)
		{
			float trust = 0;
			object trustPreO = ConversationManager.get.parser.variables[Utilities.FormatVarName("trust")];
			
			if (trustPreO != null)
				trust = (float)trustPreO;
			else
				trust = 0.0f;
				
			
			msg += string.Format("\nTillid: {0}", trust);
		}
		
		
		
		guiText.text = msg;
	}
	
}
