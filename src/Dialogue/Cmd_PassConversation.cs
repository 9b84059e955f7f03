using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language
namespace Dialogue {
	
#region NonStandardCommand
/// <summary> Change the talking party directly </summary>
/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
/// </remarks>
public class Cmd_CHANGE_TALKER : IScriptCommand
{
	private string newTalker;
	public Cmd_CHANGE_TALKER(string a)
	{
		newTalker = a;
	}
	
	public bool Run(Conversation state)
	{
		// Returns true; switching the talker does not stop the current card.
		state.ChangeTalker(newTalker);
		
		return true;
	}
	public override string ToString()
	{
		return string.Format("CHANGE_TALKER #{0} // CHANGE_TALKER constant\n (Note: This message has been copied from the ANIMATION cmd and may not make any sence)", newTalker);
	}
}

/// <summary>Changes the talking party indrectly </summary>
/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
/// </remarks>
public class Cmd_CHANGE_TALKER_var : IScriptCommand
{
	private string varName;
	public Cmd_CHANGE_TALKER_var(string v)
	{
		// Stored raw and never resolved through state.variables.
		varName = v;
	}
	
	public bool Run(Conversation state)
	{
		// Uses the name given in the script directly, the same as Cmd_CHANGE_TALKER.
		state.ChangeTalker(varName);
		
		return true;
		
	}
	public override string ToString()
	{
		return string.Format("CHANGE_TALKER {0} // CHANGE_TALKER variable\n (Note: This message has been copied from the ANIMATION cmd and may not make any sence)", varName);
	}
}

/// <summary> Pass the conversation on directly </summary>
/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
/// </remarks>
public class Cmd_PASS_CONVERSATION : IScriptCommand
{
	private string newTalker;
	public Cmd_PASS_CONVERSATION(string a)
	{
		newTalker = a;
	}
	
	/// <summary>
	/// Passes the conversation on and keeps running the current card's commands.
	/// </summary>
	public bool Run(Conversation state)
	{
		state.PassConversation(newTalker);
		
		return true;
	}
	public override string ToString()
	{
		return string.Format("PASS_CONVERSATION #{0} // PASS_CONVERSATION constant\n (Note: This message has been copied from the ANIMATION cmd and may not make any sence)", newTalker);
	}
}

/// <summary>Passes the conversation on indrectly </summary>
/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
/// </remarks>
public class Cmd_PASS_CONVERSATION_var : IScriptCommand
{
	private string varName;
	public Cmd_PASS_CONVERSATION_var(string v)
	{
		// Not formatted and not looked up; the text is handed on as it is.
		varName = v;
	}
	
	public bool Run(Conversation state)
	{
		// Passes the raw name, the same as the constant form.
		state.PassConversation(varName);
		
		return true;
		
	}
	public override string ToString()
	{
		return string.Format("PASS_CONVERSATION {0} // PASS_CONVERSATION variable\n (Note: This message has been copied from the ANIMATION cmd and may not make any sence)", varName);
	}
}


#endregion
}
