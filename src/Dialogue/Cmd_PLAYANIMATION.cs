using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region NonStandardCommands
	/// <summary> Play an animation directly </summary>
	/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
	/// </remarks>
	public class Cmd_ANIMATE : IScriptCommand
	{
		private string animation;
		public Cmd_ANIMATE(string a)
		{
			animation = a;
		}
		
		public bool Run(Conversation state)
		{
			// The name is passed through as a literal; the variable form reads it from a script
			// variable instead.
			state.PlayAnimation(animation);
			
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("ANIMATE #{0} // ANIMATE constant\n", animation);
		}
	}
	
	/// <summary>Plays animation indrectly </summary>
	/// <remarks> Not present in the standard Dialogue dialect, so only included for use by the build-in conversation script.
	/// </remarks>
	public class Cmd_ANIMATE_var : IScriptCommand
	{
		private string varName;
		public Cmd_ANIMATE_var(string v)
		{
			varName = Utilities.FormatVarName(v);
		}
		
		public bool Run(Conversation state)
		{
			// Determine if the variable contains a string
			if (state.variables[varName] is string)
			{
				state.PlayAnimation(state.variables[varName] as string);
			}
			else
				Debug.LogWarning(string.Format("No animation name stored in variable '{0}'. Did you mean ANIMATE #{0} instead?", varName));
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("ANIMATE {0} // ANIMATE variable\n", varName);
		}
	}
	#endregion
}
