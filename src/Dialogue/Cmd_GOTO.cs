using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region Main commands
	/// <summary>
	/// Command for directly invoking a label with GOTO
	/// </summary>
	public class Cmd_GOTO : IScriptCommand
	{
		public string target;
		public Cmd_GOTO(string t)
		{
			target = t;
		}
		
		public bool Run(Conversation state)
		{
			state.next = target;
			return false; // abort processing this card
		}
		
		public override string ToString()
		{
			return string.Format("GOTO #{0} // direct GOTO\n", target);
		}
	}
	
	/// <summary>
	/// Command for indirectly invoking a label with GOTO
	/// </summary>
	public class Cmd_GOTO_var : IScriptCommand
	{
		public string varName;
		public Cmd_GOTO_var(string t)
		{
			varName = Utilities.FormatVarName(t);
		}
		
		public bool Run(Conversation state)
		{
			// Handle the case of a string
			if ( state.variables[varName] is string && (string)state.variables[varName] != "" )
			{
				state.next = (string)state.variables[varName];
				return false; // abort processing this card
			}
			else // Is a float
			if ( state.variables[varName] is float )
			{
				// A float is used as a label by its text form, e.g. 3.0f becomes "3".
				state.next = state.variables[varName].ToString();
				return false; // abort processing this card
			}
			else
			{
				Debug.LogWarning(string.Format("\"{0}\" does not contain a card name.", varName));
				// True lets the card continue with its next command instead of jumping.
				return true; // if it gets here, we couldn't find the card -- execute next command
			}
		}
		
		public override string ToString()
		{
			return string.Format("GOTO {0} // indirect GOTO\n", varName);
		}
	}
	#endregion
}
