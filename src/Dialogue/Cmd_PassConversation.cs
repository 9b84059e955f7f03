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
		varName = Utilities.FormatVarName(v);
	}
	
	public bool Run(Conversation state)
	{
		// Uses the talker name that the variable holds.
		if (state.variables[varName] is string)
			state.ChangeTalker(state.variables[varName] as string);
		else
			Debug.LogWarning(string.Format("No talker name stored in variable '{0}'. Did you mean CHANGE_TALKER #{0} instead?", varName));
		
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
		varName = Utilities.FormatVarName(v);
	}
	
	public bool Run(Conversation state)
	{
		// Passes the conversation to the talker name that the variable holds.
		if (state.variables[varName] is string)
			state.PassConversation(state.variables[varName] as string);
		else
			Debug.LogWarning(string.Format("No talker name stored in variable '{0}'. Did you mean PASS_CONVERSATION #{0} instead?", varName));
		
		return true;
		
	}
	public override string ToString()
	{
		return string.Format("PASS_CONVERSATION {0} // PASS_CONVERSATION variable\n (Note: This message has been copied from the ANIMATION cmd and may not make any sence)", varName);
	}
}


#endregion
}
