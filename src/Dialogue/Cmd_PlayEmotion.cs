using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language
namespace Dialogue {

#region NonStandardCommand
/// <summary> Play an emotion directly </summary>
/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
/// </remarks>
public class Cmd_EMOTION : IScriptCommand
{
	private string emotion;
	public Cmd_EMOTION(string a)
	{
		emotion = a;
	}
	
	public bool Run(Conversation state)
	{
		// Always returns true, so an emotion never ends the card's processing.
		state.PlayEmotion(emotion);
		
		return true;
	}
	
	
	public override string ToString()
	{
		return string.Format("EMOTION #{0} // EMOTION constant\n (Note: This message has been copied from the ANIMATION cmd and may not make any sence)", emotion);
	}
}

/// <summary>Plays emotion indrectly </summary>
/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
/// </remarks>
public class Cmd_EMOTION_var : IScriptCommand
{
	private string varName;
	public Cmd_EMOTION_var(string v)
	{
		varName = Utilities.FormatVarName(v);
	}
	
	public bool Run(Conversation state)
	{
		// Plays the emotion whose name the variable holds.
		if (state.variables[varName] is string)
			state.PlayEmotion(state.variables[varName] as string);
		else
			Debug.LogWarning(string.Format("No emotion name stored in variable '{0}'. Did you mean EMOTION #{0} instead?", varName));
		
		return true;
		
	}
	public override string ToString()
	{
		return string.Format("EMOTION {0} // EMOTION variable\n (Note: This message has been copied from the ANIMATION cmd and may not make any sence)", varName);
	}
}
#endregion
}
