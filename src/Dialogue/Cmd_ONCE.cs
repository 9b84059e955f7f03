using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region Conditional
	/// <summary>
	/// Command wrapper for checking if the given variable exists. If so, the command is not executed but the next one run.
	/// </summary>
	public class Cmd_ONCE : IScriptCommand
	{
		private IScriptCommand command;
		private string varName;
		public Cmd_ONCE(IScriptCommand c, string v)
		{
			command = c;
			varName = Utilities.FormatVarName(v);
		}
		
		/// <summary>
		/// Runs the wrapped command only when the marker is missing or a float 0, then sets it to
		/// 1. A marker holding a non-float value always blocks.
		/// </summary>
		public bool Run(Conversation state)
		{
			//check the existence of the variable
			if (!state.variables.Contains(varName) || (state.variables[varName] is float && (float)state.variables[varName] == 0))
			{
				// Marked before running, so the command counts as done even if it jumps away or
				// fails.
				state.AssignVariable(varName, 1);
				return command.Run(state);
			}
			return true; // already run once -- execute next command
		}
		
		public override string ToString()
		{
			return string.Format("{0}\t\t\tONCE {1}\n", command, varName);
		}
	}
	#endregion
	#region IfCommands
	/// <summary>
	/// Command for conditional execution.
	/// </summary>
	public class Cmd_IF : IScriptCommand
	{
		private IScriptCommand command;
		private IScriptCommand predicate;
		public Cmd_IF(IScriptCommand c, IScriptCommand p)
		{
			command = c;
			predicate = p;
		}
		
		public Cmd_IF(IScriptCommand c)
		{
			command = c;
			predicate = null;
		}
		
		public bool Run(Conversation state)
		{
			// Without a predicate the command always runs. A false predicate skips the command but
			// lets the card go on.
			if ( predicate != null && !(predicate.Run(state)) )
				return true;
			else // predicate was true, so run command
				return command.Run(state);
		}
		
		public override string ToString()
		{
			// A null predicate, as after the one-argument constructor, shows as nothing.
			return string.Format("{0}\t\tIF {1}", command.ToString(), predicate);
		}
	}
	#endregion
}
