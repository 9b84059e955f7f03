/*
 * Pairs a dialogue script with a condition string; the serializable AUX form holds both as fields,
 * and ToConversationPart copies them into a plain ConversationPart.
 */
using UnityEngine;

[System.Serializable]
public class AUXConversationPart
{
	public Script conversationScript;
	public string onlyActiveWhen;
	public ConversationPart ToConversationPart()
	{
		// Each call builds a new part, so reassigning this object's fields later does not change
		// parts already returned.
		return new ConversationPart(conversationScript, onlyActiveWhen);
	}
}

public class ConversationPart
{
	
	public Script conversationScript;
	public string onlyActiveWhen;
	public ConversationPart(Script conversationScript, string onlyActiveWhen)
	{
		this.conversationScript = conversationScript;
		this.onlyActiveWhen = onlyActiveWhen;
	}
	
}
